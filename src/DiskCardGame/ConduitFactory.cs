/*
 * A spawning conduit whose created card is always LeapBot.
 */
namespace DiskCardGame;

public class ConduitFactory : ConduitSpawn
{
	public override Ability Ability => Ability.ConduitFactory;

	protected override string GetSpawnCardId()
	{
		return "LeapBot";
	}
}
