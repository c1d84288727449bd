/*
 * A CreateCardsAdjacent ability that places Dam cards beside this card and has its own message for
 * when both sides are blocked.
 */
namespace DiskCardGame;

public class CreateDams : CreateCardsAdjacent
{
	public override Ability Ability => Ability.CreateDams;

	protected override string SpawnedCardId => "Dam";

	protected override string CannotSpawnDialogue => "Blocked on both sides. No Dams for your Beaver.";
}
