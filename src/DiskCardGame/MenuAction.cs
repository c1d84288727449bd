/*
 * Menu action values numbered 0 (NewGame) to 8 (Credits), with no count entry.
 */
namespace DiskCardGame
{
	public enum MenuAction
	{
		NewGame,
		Continue,
		Options,
		Library,
		ReturnToStartMenu,
		EditDeck,
		Quit,
		Concede,
		Credits
	}
}
