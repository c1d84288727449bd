/*
 * Shows or hides an object once the save file records at least numRuns past runs.
 */
using UnityEngine;

namespace DiskCardGame
{
	public class ActiveAfterAmountOfRuns : ActiveIfCondition
	{
		[SerializeField]
		private int numRuns;

		protected override bool ConditionIsMet()
		{
			return SaveManager.SaveFile.pastRuns.Count >= numRuns;
		}
	}
}
