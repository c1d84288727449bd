/*
 * A CreateCardsAdjacent ability that places DausBell cards beside this card and has its own
 * message for when both sides are blocked.
 */
namespace DiskCardGame;

public class CreateBells : CreateCardsAdjacent
{
	public override Ability Ability => Ability.CreateBells;

	protected override string SpawnedCardId => "DausBell";

	protected override string CannotSpawnDialogue => "Blocked on both sides. No Chimes this time.";
}
