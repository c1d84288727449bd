/*
 * Hook-and-line interaction in the nature temple. With GBCBaitPhoto completed, the player may
 * place the bait, which plays the breach animation, disables this volume and saves hookedShark;
 * otherwise a no-bait message shows. Start restores the hooked pose from the save.
 */
using UnityEngine;
using System.Collections;
using DiskCardGame;

namespace GBC
{
	public class SharkRodVolume : PlayerCollisionVolume
	{
		[SerializeField] private Animator sharkAnim;

		private bool playingMessage = false;

		private void Start()
		{
			if (SaveData.Data.natureTemple.hookedShark)
			{
				SetCollisionEnabled(false);
				sharkAnim.Play("hooked", 0, 0f);
			}
		}

		public override void ManagedLateUpdate()
		{
			// The shark animator runs only while the saved nature temple room is "Pond".
			sharkAnim.enabled = SaveData.Data.natureTemple.roomId == "Pond";
		}

		protected override void OnPlayerInput()
		{
			// playingMessage stops repeated input from starting a second sequence over the first.
			if (!playingMessage)
			{
				StartCoroutine(InteractionSequence());
			}
		}

		private IEnumerator InteractionSequence()
		{
			Singleton<PlayerMovementController>.Instance.SetEnabled(false);
			playingMessage = true;
			if (StoryEventsData.EventCompleted(StoryEvent.GBCBaitPhoto))
			{
				// It starts at -1, so only choosing the first option, "Place it." at index 0,
				// hooks the shark.
				int textChoice = -1;
				yield return Singleton<TextBox>.Instance.ShowUntilInput("Place the photo of bait on the line?", TextBox.Style.Nature, null, TextBox.ScreenPosition.OppositeOfPlayer, 0f, true, false, new TextBox.Prompt("Place it.", "Don't place it.", (int choice) => { textChoice = choice; }), true, Emotion.Neutral);
				if (textChoice == 0)
				{
					SetCollisionEnabled(false);
					PlayBreachAnimation();
					SaveData.Data.natureTemple.hookedShark = true;
					SaveManager.SaveToFile(true);
				}
			}
			else
			{
				yield return Singleton<TextBox>.Instance.ShowUntilInput("A hook on a line. But you have no bait.", TextBox.Style.Nature, null, TextBox.ScreenPosition.OppositeOfPlayer, 0f, true, false, null, true, Emotion.Neutral);
			}
			playingMessage = false;
			Singleton<PlayerMovementController>.Instance.SetEnabled(true);
		}

		private void PlayBreachAnimation()
		{
			sharkAnim.SetTrigger("breach");
		}
	}
}
