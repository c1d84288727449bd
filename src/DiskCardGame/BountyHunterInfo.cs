/*
 * Holds a bounty hunter's face part indices, tier, dialogue slot and status, and builds the ids of
 * its intro and killed dialogue events.
 */
using UnityEngine;

namespace DiskCardGame
{
	public class BountyHunterInfo
	{
		public enum Status
		{
			Unmet,
			Killed,
			Escaped,
			Victorious
		}

		private const int NUM_SPRITES = 4;

		private const int NUM_DIALOGUES = 4;

		public int faceIndex;

		public int hatIndex;

		public int mouthIndex;

		public int eyesIndex;

		public int tier;

		public int dialogueIndex;

		public Status status;

		public void RandomizeIndices()
		{
			// Each index is drawn from 0 to 3, since Unity's integer Range excludes the upper
			// bound.
			faceIndex = Random.Range(0, 4);
			hatIndex = Random.Range(0, 4);
			mouthIndex = Random.Range(0, 4);
			eyesIndex = Random.Range(0, 4);
		}

		public string GetIntroDialogueId()
		{
			// For example, status Escaped with dialogueIndex 0 gives BountyHunterIntroEscaped1.
			return "BountyHunterIntro" + status.ToString() + GetDialogueIndex();
		}

		public string GetKilledDialogueId()
		{
			return "BountyHunterKilled" + GetDialogueIndex();
		}

		private int GetDialogueIndex()
		{
			return Mathf.Min(4, dialogueIndex + 1);
		}
	}
}
