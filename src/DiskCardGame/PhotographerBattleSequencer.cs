/*
 * Runs the Photographer boss battle. It swaps in the phase-one opponent turn plan. From turn 2 on,
 * each player upkeep plays a drone sequence that hands control to a drone UI for taking a
 * snapshot. The PhotographerSnapshotManager added in Start is shared with that UI and destroyed in
 * PreCleanUp. The sequence disables interaction, moves the camera and screen effects into the
 * drone view, waits for the UI to finish, then reverses all of it.
 */
using System.Collections;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame;

public class PhotographerBattleSequencer : BossBattleSequencer
{
	private PhotographerBossOpponent Photographer => TurnManager.Instance.Opponent as PhotographerBossOpponent;

	public override Opponent.Type BossType => Opponent.Type.PhotographerBoss;

	protected override StoryEvent DefeatedStoryEvent => StoryEvent.PhotographerDefeated;

	private PhotographerSnapshotManager snapshotManager;

	private void Start()
	{
		// Added at runtime. This same instance goes to the drone UI and is asked for HasSnapshot
		// after the UI closes.
		snapshotManager = gameObject.AddComponent<PhotographerSnapshotManager>();
	}

	public override EncounterData BuildCustomEncounter(CardBattleNodeData nodeData)
	{
		EncounterData encounter = base.BuildCustomEncounter(nodeData);
		EncounterBlueprintData encounterBlueprintData = ResourceBank.Get<EncounterBlueprintData>("Data/EncounterBlueprints/Part3/PhotographerBossP1");
		// Replaces the base encounter's opponentTurnPlan with one built from the phase-one
		// blueprint.
		encounter.opponentTurnPlan = EncounterBuilder.BuildOpponentTurnPlan(encounterBlueprintData, 0);
		return encounter;
	}

	public override IEnumerator PlayerUpkeep()
	{
		// Skipped on the first turn, so the drone first appears at the start of turn 2.
		if (TurnManager.Instance.TurnNumber > 1)
		{
			yield return DroneSequence();
		}
	}

	public override IEnumerator PreCleanUp()
	{
		Object.Destroy(snapshotManager);
		yield break;
	}

	private IEnumerator DroneSequence()
	{
		StoryEventsData.SetEventCompleted(StoryEvent.Part3PhotoDroneActive, saveToFile: false, sendAnalytics: true);
		InteractionCursor.Instance.InteractionDisabled = true;
		yield return new WaitForSeconds(0.1f);
		ViewManager.Instance.SwitchToView(View.Default, immediate: false, lockAfter: true);
		yield return new WaitForSeconds(0.2f);
		Photographer.Drone.MoveToActivePosition();
		if (!ProgressionData.LearnedMechanic(MechanicsConcept.PhotographerTakeSnapshot))
		{
			yield return new WaitForSeconds(0.5f);
			yield return TextDisplayer.Instance.PlayDialogueEvent("PhotographerDroneTutorial1");
			InteractionCursor.Instance.InteractionDisabled = true;
		}
		yield return new WaitForSeconds(0.5f);
		ViewManager.Instance.SwitchToView(View.PhotographerDroneView, immediate: false, lockAfter: false);
		yield return new WaitForSeconds(0.05f);
		// A quick cut to near-black covers the switch from the drone view to the board view with
		// TV-screen and colour-correction effects.
		UIManager.Instance.Effects.GetEffect<EyelidMaskEffect>().SetIntensity(1f, 0.075f);
		UIManager.Instance.Effects.GetEffect<ScreenColorEffect>().SetColor(GameColors.Instance.nearBlack);
		UIManager.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(1f, 20f);
		yield return new WaitForSeconds(0.2f);
		UIManager.Instance.Effects.GetEffect<EyelidMaskEffect>().SetIntensity(0f, 0f);
		UIManager.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(0f, float.MaxValue);
		UIManager.Instance.SetTVScreenEffectEnabled(effectEnabled: true);
		CameraEffects.Instance.SetColorCorrectionEnabled(enabled: true);
		// The drone is hidden while the camera looks through it and shown again once the UI
		// closes.
		Photographer.Drone.SetVisible(visible: false);
		ViewManager.Instance.SwitchToView(View.Board, immediate: true);
		CustomCoroutine.FlickerSequence(delegate
		{
			UIManager.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(0f, float.MaxValue);
		}, delegate
		{
			UIManager.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(1f, float.MaxValue);
		}, startOn: true, endOn: true);
		// Drone control mode lasts until the drone UI completes, and then CardGameDefault is
		// restored.
		ViewManager.Instance.Controller.SwitchToControlMode(ViewController.ControlMode.PhotographerDrone, true);
		ViewManager.Instance.Controller.LockState = ViewLockState.Unlocked;
		GameObject droneUIObj = Object.Instantiate(ResourceBank.Get<GameObject>("Prefabs/UI/PhotographerDroneUI"), UIManager.Instance.Canvas.transform);
		droneUIObj.transform.localPosition = Vector3.zero;
		PhotographerUI droneUI = droneUIObj.GetComponent<PhotographerUI>();
		droneUI.Initialize(snapshotManager);
		// Loop music drops to 0.05 while the drone UI is up and goes back to 0.2 afterwards.
		AudioController.Instance.SetLoopVolume(0.05f, 0.5f);
		// Holds the whole sequence until the UI reports its interaction done. There is no timeout
		// here.
		yield return new WaitUntil(() => droneUI.CompletedInteraction);
		AudioController.Instance.SetLoopVolume(0.2f, 0.5f);
		Object.Destroy(droneUIObj);
		Photographer.Drone.SetVisible(visible: true);
		UIManager.Instance.SetTVScreenEffectEnabled(effectEnabled: false);
		CameraEffects.Instance.SetColorCorrectionEnabled(enabled: false);
		// The exit mirrors the entry. Black and blur cover a jump to the drone view. A frame later
		// the camera eases back to the default view, the black fades, and two blinks clear the
		// blur.
		UIManager.Instance.Effects.GetEffect<EyelidMaskEffect>().SetIntensity(1f, 0f);
		UIManager.Instance.Effects.GetEffect<ScreenColorEffect>().SetColor(GameColors.Instance.nearBlack);
		UIManager.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(1f, float.MaxValue);
		CameraEffects.Instance.TweenBlur(3f, 0f);
		ViewManager.Instance.SwitchToView(View.PhotographerDroneView, immediate: true);
		yield return new WaitForEndOfFrame();
		ViewManager.Instance.SwitchToView(View.Default, immediate: false, lockAfter: false);
		UIManager.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(0f, 15f);
		UIManager.Instance.Effects.GetEffect<EyelidMaskEffect>().SetIntensity(0f, 0.2f);
		yield return new WaitForSeconds(0.4f);
		ViewManager.Instance.Controller.SwitchToControlMode(ViewController.ControlMode.CardGameDefault);
		InteractionCursor.Instance.InteractionDisabled = false;
		yield return UIManager.Instance.Effects.GetEffect<EyelidMaskEffect>().Blink(delegate
		{
			CameraEffects.Instance.TweenBlur(1.5f, 0f);
		});
		yield return new WaitForSeconds(0.05f);
		yield return UIManager.Instance.Effects.GetEffect<EyelidMaskEffect>().Blink(delegate
		{
			CameraEffects.Instance.TweenBlur(0f);
		}, 1.25f);
		// The second tutorial plays only if a snapshot was taken. Otherwise the mechanic stays
		// unlearned, and the first tutorial plays again on the next drone turn.
		if (!ProgressionData.LearnedMechanic(MechanicsConcept.PhotographerTakeSnapshot) && snapshotManager.HasSnapshot)
		{
			yield return TextDisplayer.Instance.PlayDialogueEvent("PhotographerDroneTutorial2");
			ProgressionData.SetMechanicLearned(MechanicsConcept.PhotographerTakeSnapshot);
		}
		yield return new WaitForSeconds(0.1f);
		// Sends the drone back to the background spot where StartBattleSequence first parked it.
		Photographer.Drone.MoveToBackgroundPosition();
	}
}
