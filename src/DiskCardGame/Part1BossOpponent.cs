/*
 * Shared behaviour for the Part 1 boss opponents, run as Unity coroutines, covering the intro, the
 * boss's lives shown on a skull prop, and the defeat and phase-change sequences. IntroSequence
 * first burns the player down to one life, then spawns the skull and turns on the subclass's scene
 * effects. When the boss loses a life, LifeLostSequence blows out a skull candle. If no lives
 * remain, the skull exits and BossDefeatedSequence tears down scenery, effects and behaviours and
 * then restores the player's lives. Subclasses hook in through SetSceneEffectsShown,
 * StartNewPhaseSequence and InstantiateBossBehaviour, which tracks every added behaviour in one
 * list so they can all be cleaned up together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;

namespace DiskCardGame;

public abstract class Part1BossOpponent : Part1Opponent
{
	/// <summary>
	/// Resource folder that the scenery ids passed to SpawnScenery are relative to.
	/// </summary>
	public const string TABLE_EFFECTS_PATH = "Prefabs/Environment/TableEffects/";

	/// <summary>
	/// Holds the latest SpawnScenery instance. DestroyScenery only destroys the object this points
	/// to, so old scenery is destroyed before new scenery is spawned, as the Trapper phase change
	/// does.
	/// </summary>
	protected GameObject sceneryObject;

	/// <summary>
	/// Every component added through InstantiateBossBehaviour. Entries may already be destroyed by
	/// the time of cleanup, which is why CleanUpBossBehaviours checks for null.
	/// </summary>
	private readonly List<BossBehaviour> bossBehaviours = new List<BossBehaviour>();

	/// <summary>
	/// Assigned in IntroSequence. LifeLostSequence and OutroSequence use it without a null check,
	/// so they rely on the intro having run.
	/// </summary>
	protected BossSkull bossSkull;

	/// <summary>
	/// With two lives, NumLives is 1 after the first loss, so PostResetScalesSequence starts a new
	/// phase. It is 0 after the second loss, which LifeLostSequence treats as defeat.
	/// </summary>
	public override int StartingLives => 2;

	/// <summary>
	/// Line shown by DefeatedPlayerSequence when this boss beats the player.
	/// </summary>
	protected abstract string DefeatedPlayerDialogue { get; }

	/// <summary>
	/// The player's extra lives are burned before the camera turns to the skull. The skull is
	/// parented to this opponent's transform, and scene effects are switched on only once the skull
	/// exists.
	/// </summary>
	public override IEnumerator IntroSequence(EncounterData encounter)
	{
		RunState.CurrentMapRegion.FadeOutAmbientAudio();
		yield return ReducePlayerLivesSequence();
		yield return new WaitForSeconds(0.25f);
		Singleton<ViewManager>.Instance.SwitchToView(View.BossSkull, immediate: false, lockAfter: true);
		yield return new WaitForSeconds(0.5f);
		GameObject skullObj = UnityEngine.Object.Instantiate(ResourceBank.Get<GameObject>("Prefabs/CardBattle/BossSkull"), base.transform);
		bossSkull = skullObj.GetComponent<BossSkull>();
		yield return new WaitForSeconds(0.166f);
		SetSceneEffectsShown(shown: true);
	}

	public override IEnumerator LifeLostSequence()
	{
		// Input stays disabled for the whole sequence, including the full defeat sequence when no
		// lives remain. It is re-enabled together with the view unlock at the end.
		Singleton<InteractionCursor>.Instance.InteractionDisabled = true;
		yield return new WaitForSeconds(0.25f);
		Singleton<ViewManager>.Instance.SwitchToView(View.BossSkull, immediate: false, lockAfter: true);
		yield return new WaitForSeconds(1f);
		// Passes the current NumLives so the skull can pick which candle to put out.
		bossSkull.BlowOutCandle(NumLives);
		// The boss-lives explanation plays once per save, because the mechanic is marked learned
		// right after the dialogue.
		if (!ProgressionData.LearnedMechanic(MechanicsConcept.BossMultipleLives))
		{
			yield return new WaitForSeconds(0.5f);
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TutorialBossBattleBossLives");
			ProgressionData.SetMechanicLearned(MechanicsConcept.BossMultipleLives);
		}
		yield return new WaitForSeconds(0.25f);
		// At zero lives the skull plays its exit before the defeat sequence, which is why
		// OutroSequence skips the skull on a defeat.
		if (NumLives == 0)
		{
			yield return new WaitForSeconds(0.25f);
			Singleton<ViewManager>.Instance.SwitchToView(View.BossSkull, immediate: false, lockAfter: true);
			yield return new WaitForSeconds(0.5f);
			bossSkull.PlayExitAnimation();
			yield return new WaitForSeconds(1.2f);
			yield return BossDefeatedSequence();
		}
		Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
		Singleton<InteractionCursor>.Instance.InteractionDisabled = false;
	}

	/// <summary>
	/// Only a fight the boss did not lose needs the simple skull exit here; on a loss the skull
	/// already left in LifeLostSequence.
	/// </summary>
	public override IEnumerator OutroSequence(bool wasDefeated)
	{
		if (!wasDefeated)
		{
			bossSkull.ExitSimple();
			yield return new WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// Behaviours begin cleaning up at once, and Leshy's held objects are cleared after a
	/// one-second pause.
	/// </summary>
	public override IEnumerator DefeatedPlayerSequence()
	{
		Singleton<TextDisplayer>.Instance.ShowMessage(DefeatedPlayerDialogue);
		CleanUpBossBehaviours();
		yield return new WaitForSeconds(1f);
		LeshyAnimationController.Instance.ClearHeldObjects();
	}

	public override IEnumerator PostResetScalesSequence()
	{
		// A new phase runs only while the boss still has lives left. Hand play is locked for the
		// phase's duration. The null checks let the phase run even when no PlayerHand exists.
		if (NumLives > 0)
		{
			if (Singleton<PlayerHand>.Instance != null)
			{
				Singleton<PlayerHand>.Instance.PlayingLocked = true;
			}
			yield return StartNewPhaseSequence();
			if (Singleton<PlayerHand>.Instance != null)
			{
				Singleton<PlayerHand>.Instance.PlayingLocked = false;
			}
		}
	}

	/// <summary>
	/// Boss fights never offer the player a surrender.
	/// </summary>
	protected override bool CanOfferSurrender()
	{
		return false;
	}

	/// <summary>
	/// Close-up on the boss with the skull sound. The view is left unlocked, so the caller decides
	/// where the camera goes next.
	/// </summary>
	protected IEnumerator FaceZoomSequence()
	{
		Singleton<ViewManager>.Instance.SwitchToView(View.BossCloseup, immediate: false, lockAfter: false);
		AudioController.Instance.PlaySound2D("boss_skull_appear", MixerGroup.TableObjectsSFX);
		yield return new WaitForSeconds(0.1f);
	}

	/// <summary>
	/// Clears the opponent's turn plan, board and queue, then plays the bear glitch from
	/// Tutorial4BattleSequencer. It ends on red-eyed, jittering dialogue that waits for input.
	/// </summary>
	protected IEnumerator GrizzlyGlitchSequence()
	{
		TurnPlan.Clear();
		Singleton<ViewManager>.Instance.SwitchToView(View.Default, immediate: false, lockAfter: false);
		yield return new WaitForSeconds(0.1f);
		yield return ClearBoard();
		yield return ClearQueue();
		yield return new WaitForSeconds(0.1f);
		LeshyAnimationController.Instance.SetEyesTexture(ResourceBank.Get<Texture>("Art/Effects/red"));
		yield return Tutorial4BattleSequencer.BearGlitchSequence();
		yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("[c:bR]Too fast. Too soon.[c:]", -2.5f, 0.5f, Emotion.Anger, TextDisplayer.LetterAnimation.Jitter);
	}

	/// <summary>
	/// Loops until the run has one life left. Each pass blows out a player candle and deals a Smoke
	/// card to the hand, so a run at 3 lives gets two passes and two Smoke cards. Nothing here
	/// lowers playerLives itself; each pass relies on CandleHolder's BlowOutCandleSequence to do
	/// so.
	/// </summary>
	private IEnumerator ReducePlayerLivesSequence()
	{
		while (RunState.Run.playerLives > 1)
		{
			yield return new WaitForSeconds(0.25f);
			if (Singleton<CandleHolder>.Instance != null)
			{
				yield return Singleton<CandleHolder>.Instance.BlowOutCandleSequence(true);
			}
			// Read before the flag is set, so every pass in the first-ever boss intro uses the
			// longer one-second closing wait.
			bool learnedSuddenDeath = ProgressionData.LearnedMechanic(MechanicsConcept.BossSuddenDeath);
			if (!learnedSuddenDeath)
			{
				yield return new WaitForSeconds(0.5f);
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TutorialBossBattlePlayerLives");
				ProgressionData.SetMechanicLearned(MechanicsConcept.BossSuddenDeath);
			}
			Singleton<PlayerHand>.Instance.Initialize();
			Singleton<ViewManager>.Instance.SwitchToView(View.Hand, immediate: false, lockAfter: true);
			yield return new WaitForSeconds(0.1f);
			// The improved smoke wins whenever it has been discovered. The no-bones variant is
			// used only if it hasn't been discovered and Bones hasn't been learned.
			string smokeId = "Smoke";
			if (StoryEventsData.EventCompleted(StoryEvent.ImprovedSmokeCardDiscovered))
			{
				smokeId = "Smoke_Improved";
			}
			else if (!ProgressionData.LearnedMechanic(MechanicsConcept.Bones))
			{
				smokeId = "Smoke_NoBones";
			}
			// The callback makes the improved smoke's portrait emissive and re-renders the card so
			// the change shows.
			yield return Singleton<CardSpawner>.Instance.SpawnCardToHand(CardLoader.GetCardByName(smokeId), null, 0.25f, delegate(PlayableCard p)
			{
				if (StoryEventsData.EventCompleted(StoryEvent.ImprovedSmokeCardDiscovered))
				{
					p.RenderInfo.forceEmissivePortrait = true;
					p.RenderCard();
				}
			});
			// The Greater Smoke tutorial plays only if that dialogue has never played before.
			if (StoryEventsData.EventCompleted(StoryEvent.ImprovedSmokeCardDiscovered) && DialogueEventsData.GetEventRepeatCount("TutorialGreaterSmoke") == 0)
			{
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TutorialGreaterSmoke");
			}
			// Locks inspecting and card interaction so the player can't use the hand while the
			// intro continues.
			Singleton<PlayerHand>.Instance.InspectingLocked = true;
			Singleton<PlayerHand>.Instance.SetCardsInteractionEnabled(interactionEnabled: false);
			yield return new WaitForSeconds(learnedSuddenDeath ? 0.4f : 1f);
		}
	}

	private IEnumerator BossDefeatedSequence()
	{
		// The mask, scenery and table effects are removed first. Behaviours are cleaned up after a
		// 0.75-second pause.
		LeshyAnimationController.Instance.SetMaskShown(shown: false);
		DestroyScenery();
		SetSceneEffectsShown(shown: false);
		AudioController.Instance.StopAllLoops();
		yield return new WaitForSeconds(0.75f);
		CleanUpBossBehaviours();
		// Scheduled without blocking, so the arms hide one second later while this sequence
		// carries on.
		CustomCoroutine.WaitThenExecute(1f, LeshyAnimationController.Instance.HideArms);
		// The demo endings load another scene from inside this sequence.
		if (ScriptDefines.STEAM_DEMO)
		{
			yield return SteamDemoEnd();
		}
		if (ScriptDefines.BITSUMMIT_DEMO)
		{
			yield return BitSummitDemoEnd();
		}
		Singleton<ViewManager>.Instance.SwitchToView(View.Default, immediate: false, lockAfter: true);
		yield return new WaitForSeconds(0.8f);
		yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("ReplenishLives");
		yield return new WaitForSeconds(0.25f);
		// Random.value lies in 0 to 1, so the quick refocus camera animation plays on roughly one
		// defeat in five.
		if (UnityEngine.Random.value > 0.8f)
		{
			Singleton<VideoCameraRig>.Instance.PlayCameraAnim("refocus_quick");
		}
		yield return Singleton<CandleHolder>.Instance.ReplenishFlamesSequence(0.25f);
		// Lives are reset to the maximum only after the candles have visibly relit, and the battle
		// is then followed by a rare-card choice node.
		RunState.Run.playerLives = RunState.Run.maxPlayerLives;
		Singleton<TurnManager>.Instance.PostBattleSpecialNode = new ChooseRareCardNodeData();
	}

	protected virtual IEnumerator StartNewPhaseSequence()
	{
		yield break;
	}

	/// <summary>
	/// Adds the behaviour to this opponent's GameObject and tracks it. Its Initialize coroutine is
	/// started but not awaited, so the caller gets the component back before initialization
	/// finishes.
	/// </summary>
	protected T InstantiateBossBehaviour<T>() where T : BossBehaviour
	{
		T behaviour = base.gameObject.AddComponent<T>();
		bossBehaviours.Add(behaviour);
		StartCoroutine(behaviour.Initialize());
		return behaviour;
	}

	/// <summary>
	/// Each cleanup coroutine runs on this opponent without being awaited. The list is cleared
	/// immediately, so a second call does nothing for behaviours it has already handled.
	/// </summary>
	protected void CleanUpBossBehaviours()
	{
		foreach (BossBehaviour bossBehaviour in bossBehaviours)
		{
			if (bossBehaviour != null)
			{
				StartCoroutine(bossBehaviour.CleanUpAndDestroy());
			}
		}
		bossBehaviours.Clear();
	}

	/// <summary>
	/// Base bosses have no scene effects; subclasses override this to recolour the table or add
	/// fog.
	/// </summary>
	protected virtual void SetSceneEffectsShown(bool shown)
	{
	}

	/// <summary>
	/// Instantiates the prefab named by id under the table-effects folder with no parent, replacing
	/// the sceneryObject reference.
	/// </summary>
	protected void SpawnScenery(string id)
	{
		sceneryObject = UnityEngine.Object.Instantiate(ResourceBank.Get<GameObject>("Prefabs/Environment/TableEffects/" + id));
	}

	/// <summary>
	/// Destroys only the current scenery, if any; the field itself is left pointing at the
	/// destroyed object.
	/// </summary>
	protected void DestroyScenery()
	{
		if (sceneryObject != null)
		{
			UnityEngine.Object.Destroy(sceneryObject);
		}
	}

	private IEnumerator BitSummitDemoEnd()
	{
		yield return new WaitForSeconds(0.5f);
		string message = "素晴らしい。しかし、あなたの時間は終わりました。";
		yield return Singleton<TextDisplayer>.Instance.ShowUntilInput(message, -2.5f, 0.5f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter);
		yield return new WaitForSeconds(0.1f);
		// Plays the candle sound on an object kept across scene loads, so the sound continues
		// while Demo_End loads.
		UnityEngine.Object.DontDestroyOnLoad(AudioController.Instance.PlaySound2D("candle_loseLife", MixerGroup.TableObjectsSFX).gameObject);
		SceneLoader.Load("Demo_End");
	}

	/// <summary>
	/// Locks the view, pauses the audio loops, and loads the trailer scene. The final long wait
	/// keeps BossDefeatedSequence from moving on to the view switch and life replenishment while
	/// the scene changes.
	/// </summary>
	private IEnumerator SteamDemoEnd()
	{
		yield return new WaitForSeconds(1f);
		Singleton<VideoCameraRig>.Instance.PlayCameraAnim("memory_warning");
		AudioController.Instance.PlaySound2D("videocam_jumpback", MixerGroup.None);
		yield return new WaitForSeconds(2f);
		Singleton<TextDisplayer>.Instance.ShowMessage("What is this strange feeling?", Emotion.Anger);
		yield return new WaitForSeconds(2f);
		Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
		Singleton<VideoCameraRig>.Instance.PlayCameraAnim("shutoff");
		AudioController.Instance.PlaySound2D("holomap_power_off_cooldown", MixerGroup.None);
		AudioController.Instance.SetLoopPaused(paused: true);
		yield return new WaitForSeconds(4.5f);
		SceneLoader.Load("Steam_Demo_Trailer");
		yield return new WaitForSeconds(100f);
	}
}
