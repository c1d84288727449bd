/*
 * Opponent whose blueprints load from the "Finale" subfolder.
 */
namespace DiskCardGame
{
	public class FinaleGrimoraOpponent : Opponent
	{
		protected override string BlueprintSubfolderName
		{
			get
			{
				return "Finale";
			}
		}
	}
}
