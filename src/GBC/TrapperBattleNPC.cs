/*
 * Trapper battle NPC that turns its head before a fight and turns it back on defeat. The
 * trapperHeadTurned flag in the nature temple save keeps the pose across loads.
 */
using System.Collections;
using DiskCardGame;
using Sirenix.OdinInspector;
using UnityEngine;

namespace GBC
{
	public class TrapperBattleNPC : CardBattleNPC
	{
		[SerializeField, Title("Trapper")] private Animator headSwitchAnim;
		[SerializeField] private DialogueSpeaker traderSpeaker;

		private void Start()
		{
			if (SaveData.Data.natureTemple.trapperHeadTurned)
			{
				// Normalized time 1 jumps straight to the last frame of headswitch.
				headSwitchAnim.Play("headswitch", 0, 1f);
			}
		}

		protected override IEnumerator OnPreCombat()
		{
			if (!SaveData.Data.natureTemple.trapperHeadTurned)
			{
				yield return HeadSwitchSequence();
			}
		}

		private IEnumerator HeadSwitchSequence()
		{
			SaveData.Data.natureTemple.trapperHeadTurned = true;
			yield return Singleton<DialogueHandler>.Instance.PlayDialogueEvent("TraderNPCHeadswitch", TextBox.Style.Nature, traderSpeaker, null, TextBox.ScreenPosition.OppositeOfPlayer, true);
			Singleton<PlayerMovementController>.Instance.SetEnabled(false);
			this.headSwitchAnim.Play("headswitch", 0, 0f);
			yield return new WaitForSeconds(2f);
			yield break;
		}

		protected override IEnumerator OnNPCDefeated()
		{
			// Clearing the flag means the next battle replays the head switch sequence.
			SaveData.Data.natureTemple.trapperHeadTurned = false;
			this.headSwitchAnim.Play("headswitch_back", 0, 0f);
			yield return new WaitForSeconds(0.5f);
			yield break;
		}
	}
}
