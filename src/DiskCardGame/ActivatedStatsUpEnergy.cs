/*
 * Gives the same +1/+1 activation as ActivatedStatsUp but costs 3 energy, with the inherited bone
 * cost set to zero.
 */
namespace DiskCardGame;

public class ActivatedStatsUpEnergy : ActivatedStatsUp
{
	public override Ability Ability => Ability.ActivatedStatsUpEnergy;

	protected override int BonesCost => 0;

	protected override int EnergyCost => 3;
}
