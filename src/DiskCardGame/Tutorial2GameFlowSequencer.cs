/*
 * Controls the map-level flow of the second tutorial run. The first node starts at once until
 * BonesTutorialCompleted is set, and map nodes come from the "Tutorial2Nodes" asset. Before the
 * player marker is placed, it runs a one-time sequence to fetch the figurine or, on odd map rows,
 * a reminder that the player can get up. The standupReminderGiven flag links that reminder to
 * PostGameStateTransition, which gives a first-person prompt until the GetUpFromTableAnyTime
 * mechanic is learned. The candle and region hooks record progression.
 */
using System;
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
	public class Tutorial2GameFlowSequencer : SpecialGameFlowSequencer
	{
		public override bool StartFirstNodeImmediately
		{
			get
			{
				return !StoryEventsData.EventCompleted(StoryEvent.BonesTutorialCompleted);
			}
		}

		public override PredefinedNodes GetPredefinedMapNodes()
		{
			return LoadMapNodes("Tutorial2Nodes");
		}

		/// <summary>
		/// The figurine branch ends with yield break, so no stand-up hint is given in the same
		/// call. The event is marked only after the figurine is returned, destroyed and the closing
		/// line is dismissed.
		/// </summary>
		public override IEnumerator PrePlayerMarkerPlacedOnMap()
		{
			if (!StoryEventsData.EventCompleted(StoryEvent.FigurineFetched))
			{
				Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
				yield return new WaitForSeconds(3f);
				yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("Oh...", -0.65f, 0.4f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
				yield return new WaitForSeconds(1f);
				yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("I forgot your [c:bR]figurine[c:].", -0.65f, 0.4f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
				yield return new WaitForSeconds(0.5f);
				Singleton<TextDisplayer>.Instance.ShowMessage("Get up and fetch it for me.", Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null);
				yield return this.FetchHoldableSequence("It's beside the safe.", "The figurine is beside the safe.", "figurine", false);
				Singleton<TextDisplayer>.Instance.Clear();
				yield return new WaitForSeconds(0.2f);
				// Waits until the held item matches "figurine". Only then is the holdable
				// destroyed on the next lines, while the camera switches to MapDefault.
				yield return this.ReturnToTableSequence("", "Bring the figurine.", () => Singleton<FirstPersonController>.Instance.ItemHolder.HoldableNameMatches("figurine"), true);
				Singleton<TextDisplayer>.Instance.Clear();
				Singleton<ViewManager>.Instance.SwitchToView(View.MapDefault, false, true);
				Singleton<FirstPersonController>.Instance.ItemHolder.DestroyHoldable();
				yield return new WaitForSeconds(0.5f);
				yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("Let us continue.", -0.65f, 0.4f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
				StoryEventsData.SetEventCompleted(StoryEvent.FigurineFetched, false, true);
				Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
				yield break;
			}
			// The first hint plays only the dialogue and then sets the flag. On each later hint
			// the down-view button also appears once the state is Map, and the controls hint is
			// hidden when the state leaves Map.
			if (this.GiveStandUpHint())
			{
				yield return new WaitForSeconds(0.25f);
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TutorialGettingUpReminder", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
				if (this.standupReminderGiven)
				{
					CustomCoroutine.WaitOnConditionThenExecute(() => Singleton<GameFlowManager>.Instance.CurrentGameState == GameState.Map, delegate()
					{
						Singleton<UIManager>.Instance.ShowDownViewButton();
						CustomCoroutine.WaitOnConditionThenExecute(() => Singleton<GameFlowManager>.Instance.CurrentGameState != GameState.Map, delegate()
						{
							Singleton<UIManager>.Instance.SetControlsHintShown(false, true);
						}, null);
					}, null);
				}
				this.standupReminderGiven = true;
			}
			yield break;
		}

		/// <summary>
		/// Runs on entering first person after at least one reminder, while the mechanic is
		/// unlearned. Movement and looking are locked for the dialogue, then the mechanic is marked
		/// learned, which also stops GiveStandUpHint from returning true.
		/// </summary>
		public override IEnumerator PostGameStateTransition(GameState gameState)
		{
			if (gameState == GameState.FirstPerson3D && this.standupReminderGiven && !ProgressionData.LearnedMechanic(MechanicsConcept.GetUpFromTableAnyTime))
			{
				Singleton<FirstPersonController>.Instance.MoveLocked = (Singleton<FirstPersonController>.Instance.LookLocked = true);
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TutorialGettingUpReminder2", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Interrupt, null, null);
				Singleton<FirstPersonController>.Instance.MoveLocked = (Singleton<FirstPersonController>.Instance.LookLocked = false);
				ProgressionData.SetMechanicLearned(MechanicsConcept.GetUpFromTableAnyTime);
			}
			yield break;
		}

		public override IEnumerator CandleBlownOut()
		{
			// Progress is recorded only when the candle blows out with zero lives left.
			if (RunState.Run.playerLives == 0)
			{
				StoryEventsData.SetEventCompleted(StoryEvent.TutorialRun2Completed, false, true);
				ProgressionData.SetMechanicLearned(MechanicsConcept.AdvancedCards);
			}
			yield break;
		}

		public override IEnumerator RegionCompleted()
		{
			// Only for a region tier above 1.
			if (RunState.CurrentRegionTier > 1)
			{
				ProgressionData.SetMechanicLearned(MechanicsConcept.AdvancedCards);
			}
			yield break;
		}

		/// <summary>
		/// True only while the mechanic is unlearned and the row is odd. Rows 1, 3 and 5 give a
		/// hint; rows 0, 2 and 4 do not.
		/// </summary>
		private bool GiveStandUpHint()
		{
			return !ProgressionData.LearnedMechanic(MechanicsConcept.GetUpFromTableAnyTime) && Singleton<MapNodeManager>.Instance.CurrentGridY > 0 && Singleton<MapNodeManager>.Instance.CurrentGridY % 2 == 1;
		}

		/// <summary>
		/// Set after the first stand-up hint and never reset.
		/// </summary>
		private bool standupReminderGiven;
	}
}
