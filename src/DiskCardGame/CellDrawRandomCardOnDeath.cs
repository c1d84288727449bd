/*
 * A DrawRandomCardOnDeath variant that triggers only when the dying card's slot is inside a
 * conduit circuit.
 */
namespace DiskCardGame;

public class CellDrawRandomCardOnDeath : DrawRandomCardOnDeath
{
	public override Ability Ability => Ability.CellDrawRandomCardOnDeath;

	public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer)
	{
		return Singleton<ConduitCircuitManager>.Instance.SlotIsWithinCircuit(base.Card.Slot);
	}
}
