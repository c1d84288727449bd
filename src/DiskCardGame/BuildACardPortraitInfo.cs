/*
 * Holds the chosen sprite index for each portrait part.
 */
namespace DiskCardGame
{
	public class BuildACardPortraitInfo
	{
		public BuildACardPortraitInfo()
		{
		}

		public int[] spriteIndices;
	}
}
