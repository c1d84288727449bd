/*
 * Plays the opening of a new run: a screen fade when the scene starts, then a scripted intro that
 * picks voice lines and dialogue from story progress and the last saved run. It also plays
 * optional film-roll and fish-hook scenes, shows the deck and waits for the player to leave the
 * deck view before handing control to the map state. RunIntroSequence is the main coroutine; the
 * GetIntroDialogueId and GetCardsDealtDialogueId helpers only choose dialogue keys, and FadeIn
 * only sets the screen color effect and the cursor. The run is marked as having finished its intro
 * only at the very end, which FadeIn reads the next time the scene starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public class RunIntroSequencer : ManagedBehaviour
{
	/// <summary>
	/// If a "flashSound" object survives from the previous scene, its audio is faded to silence
	/// over 2 s instead of being cut off, and then the screen fade-in starts.
	/// </summary>
	private void Start()
	{
		GameObject flashSound = GameObject.Find("flashSound");
		if (flashSound != null)
		{
			AudioController.Instance.FadeSourceVolume(flashSound.GetComponent<AudioSource>(), 0f, 2f);
		}
		FadeIn();
	}

	public IEnumerator RunIntroSequence()
	{
		// Map is hidden and the view is snapped to default at once, so nothing of the map shows
		// during the intro.
		Singleton<GameMap>.Instance.HideMapImmediate();
		Singleton<ViewManager>.Instance.SwitchToView(View.Default, immediate: true);
		// The first branch runs only when arriving from the vision scene and only once, because it
		// records its own story event. The second branch runs once the final-defeat event is set
		// and passes its own story event to the voice-over player.
		if (SceneLoader.PreviousSceneName == "Part1_Vision" && !StoryEventsData.EventCompleted(StoryEvent.LukeVOPart1Vision))
		{
			yield return new WaitForSeconds(0.25f);
			Singleton<VideoCameraRig>.Instance.PlayCameraAnim("refocus_medium");
			yield return new WaitForSeconds(0.25f);
			Singleton<VideoCameraRig>.Instance.VOPlayer.PlayVoiceOver("Woah.", "VO_woah");
			StoryEventsData.SetEventCompleted(StoryEvent.LukeVOPart1Vision);
		}
		else if (StoryEventsData.EventCompleted(StoryEvent.LeshyDefeated))
		{
			Singleton<VideoCameraRig>.Instance.VOPlayer.PlayVoiceOver("How is this game not over yet?", "VO_gamenotover", VoiceOverPlayer.VOCameraAnim.MediumRefocus, StoryEvent.LukeVONewRunAfterVictory);
		}
		yield return new WaitForSeconds(3f);
		yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent(GetIntroDialogueId());
		// Film-roll scene plays on every run after the film roll has been discovered; nothing here
		// marks it as done.
		if (StoryEventsData.EventCompleted(StoryEvent.FilmRollDiscovered))
		{
			yield return ShowFilmRollSequence();
		}
		// Fish hook is granted once: it needs the angler defeated and the unlock not yet recorded.
		// The consumable is added and the items refreshed before the dialogue, and the unlock is
		// recorded afterward.
		if (StoryEventsData.EventCompleted(StoryEvent.AnglerDefeated) && !StoryEventsData.EventCompleted(StoryEvent.FishHookUnlocked))
		{
			yield return new WaitForSeconds(0.25f);
			RunState.Run.consumables.Add("FishHook");
			Singleton<ItemsManager>.Instance.UpdateItems(animateIn: false);
			yield return new WaitForSeconds(1f);
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("UnlockFishHookItem");
			StoryEventsData.SetEventCompleted(StoryEvent.FishHookUnlocked);
		}
		Singleton<ViewManager>.Instance.SwitchToView(View.MapDeckReview);
		yield return new WaitForSeconds(0.25f);
		Singleton<DeckReviewSequencer>.Instance.SetDeckReviewShown(shown: true);
		yield return new WaitForSeconds(0.25f);
		yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent(GetCardsDealtDialogueId());
		bool gaveHint = false;
		float hintTimer = 0f;
		// The loop polls each frame until something else changes the view away from deck review.
		// Time.deltaTime adds up in hintTimer, and after more than 4 s the down-view button hint
		// is shown, only once because gaveHint then stops the timer.
		while (Singleton<ViewManager>.Instance.CurrentView == View.MapDeckReview)
		{
			if (!gaveHint)
			{
				hintTimer += Time.deltaTime;
				if (hintTimer > 4f)
				{
					Singleton<UIManager>.Instance.ShowDownViewButton();
					gaveHint = true;
				}
			}
			yield return new WaitForEndOfFrame();
		}
		// The controls hint is cleared only if it was shown.
		if (gaveHint)
		{
			Singleton<UIManager>.Instance.SetControlsHintShown(shown: false);
		}
		Singleton<ViewManager>.Instance.SwitchToView(View.MapDefault, false, true);
		Singleton<DeckReviewSequencer>.Instance.SetDeckReviewShown(shown: false);
		yield return new WaitForSeconds(0.75f);
		// Flag is set just before the map starts, so FadeIn picks the black fade on any later
		// scene start in this run.
		RunState.Run.runIntroCompleted = true;
		AudioController.Instance.SetLoopAndPlay("gametable_ambience");
		Singleton<GameFlowManager>.Instance.StartGameStateDirect(GameState.Map);
	}

	/// <summary>
	/// Shows the film roll from under the table: switches view, spawns a first-person animation,
	/// plays two dialogue events, and destroys the spawned object only after the second one
	/// finishes.
	/// </summary>
	private IEnumerator ShowFilmRollSequence()
	{
		yield return new WaitForSeconds(0.2f);
		Singleton<ViewManager>.Instance.SwitchToView(View.PeekUnderTable);
		yield return new WaitForSeconds(0.2f);
		GameObject spawnedOb = Singleton<FirstPersonController>.Instance.AnimController.SpawnFirstPersonAnimation("IntroShowFilmRollAnim");
		yield return new WaitForSeconds(2.4f);
		yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("RunIntroFilmRoll1");
		yield return new WaitForSeconds(0.2f);
		Singleton<ViewManager>.Instance.SwitchToView(View.Default);
		yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("RunIntroFilmRoll2");
		Object.Destroy(spawnedOb);
	}

	/// <summary>
	/// Intro key comes from the last run. A recorded cause of death wins, and its opponent type
	/// picks the key, with any unlisted type giving the default. Without one, a completed run gives
	/// the victory key. No last run also gives the default. Example: a last run lost to a totem
	/// returns "NewRunCauseTotem" even if that run is also flagged completed.
	/// </summary>
	private string GetIntroDialogueId()
	{
		if (SaveManager.SaveFile.LastRun != null)
		{
			RunState.CauseOfDeath causeOfDeath = SaveManager.SaveFile.LastRun.causeOfDeath;
			if (causeOfDeath != null)
			{
				switch (causeOfDeath.opponentType)
				{
				case Opponent.Type.Totem:
					return "NewRunCauseTotem";
				case Opponent.Type.ProspectorBoss:
					return "NewRunCauseProspector";
				case Opponent.Type.AnglerBoss:
					return "NewRunCauseAngler";
				case Opponent.Type.TrapperTraderBoss:
					return "NewRunCauseTrapperTrader";
				case Opponent.Type.LeshyBoss:
					return "NewRunCauseFinalBoss";
				default:
					return "NewRunDefault";
				}
			}
			if (SaveManager.SaveFile.LastRun.completed)
			{
				return "NewRunVictory";
			}
		}
		return "NewRunDefault";
	}

	/// <summary>
	/// Priority runs stinkbug, then talking wolf (both read from the last run's completed events),
	/// then a card named "CagedWolf" in the current deck, then the default. Example: a last run
	/// that found both special cards yields the stinkbug key.
	/// </summary>
	private string GetCardsDealtDialogueId()
	{
		if (SaveManager.SaveFile.LastRun != null && SaveManager.SaveFile.LastRun.storyEventsCompleted != null)
		{
			List<StoryEvent> storyEventsCompleted = SaveManager.SaveFile.LastRun.storyEventsCompleted;
			if (storyEventsCompleted.Contains(StoryEvent.StinkbugCardDiscovered))
			{
				return "NewRunDealtStinkbug";
			}
			if (storyEventsCompleted.Contains(StoryEvent.TalkingWolfCardDiscovered))
			{
				return "NewRunDealtWolf";
			}
		}
		if (RunState.DeckList.Exists((CardInfo x) => x.name == "CagedWolf"))
		{
			return "NewRunDealtCagedWolf";
		}
		return "NewRunDealtDeckDefault";
	}

	private void FadeIn()
	{
		// A near-white fade with 0.5 is used only when this run's intro has not yet played, the
		// basic tutorial is done and part 3 is not completed. Every other case gets a near-black
		// fade with 1.
		if (!RunState.Run.runIntroCompleted && StoryEventsData.EventCompleted(StoryEvent.BasicTutorialCompleted) && !StoryEventsData.EventCompleted(StoryEvent.Part3Completed))
		{
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetColor(GameColors.Instance.nearWhite);
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetAlpha(1f);
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(0f, 0.5f);
		}
		else
		{
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetColor(GameColors.Instance.nearBlack);
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetAlpha(1f);
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(0f, 1f);
		}
		Singleton<InteractionCursor>.Instance.SetHidden(hidden: true);
		// Cursor stays hidden until one second after the fade only once the tutorial is completed;
		// otherwise it remains hidden here.
		if (StoryEventsData.EventCompleted(StoryEvent.BasicTutorialCompleted))
		{
			CustomCoroutine.WaitThenExecute(1f, delegate
			{
				Singleton<InteractionCursor>.Instance.SetHidden(hidden: false);
			});
		}
	}
}
