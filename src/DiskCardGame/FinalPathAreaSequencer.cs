/*
 * Plays one numbered final-path dialogue event once all four bosses are defeated. Bounty-hunter
 * variants are skipped unless a bounty hunter exists.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
	public class FinalPathAreaSequencer : HoloAreaSpecialSequencer
	{
		public override IEnumerator PreEnteredSequence()
		{
			// Runs only at exactly 4 defeated bosses. Any other count plays nothing.
			if (Part3SaveData.GetNumBossesDefeated() == 4)
			{
				// For example, dialogueIndex 2 gives "Part3FinalPath2".
				string text = "Part3FinalPath" + this.dialogueIndex;
				string[] filters = null;
				if (this.isBountyHunterDialogue)
				{
					// The first bounty hunter's name replacement is passed as the dialogue filter.
					// With none, the coroutine ends without dialogue.
					if (Part3SaveData.Data.bountyHunterMods.Count > 0)
					{
						filters = new string[]
						{
							Part3SaveData.Data.bountyHunterMods[0].nameReplacement
						};
					}
					else
					{
						yield break;
					}
				}
				// Plays only if not already played, so re-entering the area stays silent.
				if (!DialogueEventsData.EventIsPlayed(text))
				{
					yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent(text, TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, filters, null);
				}
			}
			yield break;
		}

		[SerializeField]
		private int dialogueIndex;

		[SerializeField]
		private bool isBountyHunterDialogue;
	}
}
