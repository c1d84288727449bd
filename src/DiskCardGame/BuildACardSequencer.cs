/*
 * Runs the build-a-card event as one coroutine, in order: the player recycles a card through steps
 * inherited from RecycleCardSequencer, then designs a new card on the build screen. The screen
 * starts from the recycled card's value and hands back a BuildACardInfo through a callback, which
 * the coroutine polls for. The card is then scanned, added to the Part 3 deck, shown to the player
 * and sent off the board before the game returns to the map. The Part3BuildACard mechanic flag
 * controls the tutorial lines and the first-time extras. That flag is set only after its last
 * check, so one run either gets all of the first-time branches or none of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pixelplacement;

namespace DiskCardGame
{
	public class BuildACardSequencer : RecycleCardSequencer
	{
		public IEnumerator BuildACardSequence()
		{
			// The screen is kept inactive through the intro and the recycle machine setup, and is
			// only brought in by Enter once recycling can begin.
			this.screen.gameObject.SetActive(false);
			yield return new WaitForSeconds(0.25f);
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("BuildACardIntro", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
			yield return this.InitializeRecycleMachine();
			yield return new WaitForSeconds(0.25f);
			this.screen.Enter();
			yield return new WaitForSeconds(1f);
			yield return this.SelectAndRecycleCard();
			yield return new WaitForSeconds(0.5f);
			Singleton<ViewManager>.Instance.SwitchToView(View.BuildACardScreen, false, true);
			this.recycleMachine.Plugin();
			yield return new WaitForSeconds(0.1f);
			AudioController.Instance.PlaySound3D("modmachine_disk_eject", MixerGroup.TableObjectsSFX, this.screen.transform.position, 1f, 0f, null, null, null, null, false);
			this.screen.Shake();
			if (!ProgressionData.LearnedMechanic(MechanicsConcept.Part3BuildACard))
			{
				yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("Alright, genius. Go for it.", -2.5f, 0.5f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
				yield return new WaitForSeconds(0.1f);
			}
			// The callback fills in this captured local, and the WaitUntil below polls it every
			// frame. While it is null the player is still building, and if the callback never
			// fires the coroutine waits forever.
			BuildACardInfo buildCardInfo = null;
			this.screen.Initialize(this.selectedCardValue, delegate(BuildACardInfo info)
			{
				buildCardInfo = info;
			});
			if (!ProgressionData.LearnedMechanic(MechanicsConcept.Part3BuildACard))
			{
				yield return new WaitForSeconds(1f);
				Singleton<TextDisplayer>.Instance.ShowMessage("Spend [c:bR]SP[c:] on stats and sigils. You get more SP for a higher energy cost.", Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null);
				yield return new WaitForSeconds(2.5f);
				// This call does not block. It clears the SP tip once the screen reports it has
				// moved past the abilities stage, while the coroutine goes on to wait for the
				// finished card.
				CustomCoroutine.WaitOnConditionThenExecute(() => this.screen.PastAbilitiesStage, delegate()
				{
					Singleton<TextDisplayer>.Instance.Clear();
				});
			}
			yield return new WaitUntil(() => buildCardInfo != null);
			yield return new WaitForSeconds(0.25f);
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
			yield return new WaitForSeconds(0.25f);
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("BuildACardComplete", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, new string[]
			{
				buildCardInfo.GetName()
			}, null);
			yield return new WaitForSeconds(0.1f);
			AudioController.Instance.PlaySound3D("modmachine_disk_eject", MixerGroup.TableObjectsSFX, this.screen.transform.position, 1f, 0f, null, null, null, null, false);
			this.recycleMachine.Unplug();
			this.screen.Shake();
			yield return new WaitForSeconds(0.25f);
			this.screen.Exit();
			yield return new WaitForSeconds(0.2f);
			yield return this.CleanupRecycleMachine();
			yield return new WaitForSeconds(0.25f);
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("BuildACardScan", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
			Singleton<ViewManager>.Instance.SwitchToView(View.FactoryScanner, false, false);
			AudioController.Instance.PlaySound3D("build_a_card_scanner", MixerGroup.TableObjectsSFX, base.transform.position, 1f, 0f, null, null, null, null, false);
			yield return new WaitForSeconds(1f);
			FactoryManager.Instance.Scanner.ShowLightOn(true, false);
			// Random.value lies in [0, 1], so the camera refocus plays on about 40% of scans.
			if (UnityEngine.Random.value > 0.6f)
			{
				Singleton<VideoCameraRig>.Instance.PlayCameraAnim("refocus_quick");
			}
			yield return new WaitForSeconds(1f);
			FactoryManager.Instance.Scanner.ShowLightOn(false, true);
			yield return new WaitForSeconds(1f);
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
			yield return new WaitForSeconds(1f);
			// The built card is converted once, and the same CardInfo goes into the deck, onto the
			// scanner screen's match check and onto the displayed card.
			CardInfo newCardInfo = buildCardInfo.ToCardInfo();
			Part3SaveData.Data.deck.AddCard(newCardInfo);
			Singleton<FactoryScannerScreen>.Instance.UpdateScreen();
			Singleton<FactoryScannerScreen>.Instance.CheckBuildACardMatch(buildCardInfo);
			GameObject newSelectableCardObj = UnityEngine.Object.Instantiate<GameObject>(this.selectableCardPrefab);
			SelectableCard card = newSelectableCardObj.GetComponent<SelectableCard>();
			card.Initialize(newCardInfo, null, null, false, null);
			card.SetEnabled(false);
			card.SetInteractionEnabled(false);
			// The display card starts well above the table at y = 10 and tweens down to the
			// examine marker over 0.25 s.
			card.transform.position = new Vector3(-1f, 10f, 0f);
			Tween.Position(card.transform, this.cardExamineMarker.position, 0.25f, 0f, Tween.EaseOut, Tween.LoopType.None, null, null, true);
			Tween.Rotation(card.transform, this.cardExamineMarker.rotation, 0.25f, 0f, Tween.EaseOut, Tween.LoopType.None, null, null, true);
			// On a first run the new card's name is queued in riggedDraws and the mechanic is
			// marked learned. Later runs play the OP-card voice line.
			if (!ProgressionData.LearnedMechanic(MechanicsConcept.Part3BuildACard))
			{
				Part3SaveData.Data.riggedDraws.Add(newCardInfo.name);
				ProgressionData.SetMechanicLearned(MechanicsConcept.Part3BuildACard);
			}
			else
			{
				VoiceOverPlayer.Instance.PlayVoiceOver("This card is OP!", "VO_cardisop", VoiceOverPlayer.VOCameraAnim.MediumRefocus, StoryEvent.LukeVOOPCard);
			}
			StoryEventsData.SetEventCompleted(StoryEvent.FactoryConveyorBeltMoved, false, true);
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("BuildACardPrinted", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
			card.ExitBoard(0.25f, Vector3.zero);
			yield return new WaitForSeconds(0.25f);
			// The null check lets the sequence finish without a GameFlowManager. Without one, no
			// map transition happens.
			if (Singleton<GameFlowManager>.Instance != null)
			{
				Singleton<GameFlowManager>.Instance.TransitionToGameState(GameState.Map, null);
			}
			yield break;
		}

		/// <summary>
		/// This prefab must carry a SelectableCard component, because GetComponent's result is used
		/// without a check.
		/// </summary>
		[SerializeField]
		private GameObject selectableCardPrefab;

		[SerializeField]
		private BuildACardScreen screen;

		/// <summary>
		/// The pose the newly printed card is tweened to for display.
		/// </summary>
		[SerializeField]
		private Transform cardExamineMarker;
	}
}
