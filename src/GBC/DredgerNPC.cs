/*
 * After a battle, freezes player movement, plays the DredgerVictory2 dialogue, asks the dredging
 * machine to queue its special bot, then restores movement.
 */
using System.Collections;
using DiskCardGame;
using UnityEngine;

namespace GBC
{
	public class DredgerNPC : ManagedBehaviour
	{
		[SerializeField] private DialogueSpeaker speaker;
		[SerializeField] private DredgingMachine dredgingMachine;

		public void DoPostBattleSequence()
		{
			StartCoroutine(PostBattleSequence());
		}

		private IEnumerator PostBattleSequence()
		{
			// delay for a frame
			yield return new WaitForEndOfFrame();

			Singleton<PlayerMovementController>.Instance.SetEnabled(false);
			yield return Singleton<DialogueHandler>.Instance.PlayDialogueEvent("DredgerVictory2", TextBox.Style.Tech, speaker, null, TextBox.ScreenPosition.OppositeOfPlayer, true);
			// This only sets a flag; the bot appears when a later Drop cycle reaches its spawn.
			dredgingMachine.SpawnSpecialBot();
			Singleton<PlayerMovementController>.Instance.SetEnabled(true);
			yield break;
		}
	}
}
