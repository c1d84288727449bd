/*
 * Carries the player down to the dredging room and back. TryLiftDown starts the sequence only when
 * the lift doors are powered and the lock is clear, and it sets that lock. Only the public Unlock
 * clears it again. ManagedUpdate also calls TryLiftDown on the frame the player stops zooming into
 * any lift puzzle screen. The sequence crossfades ambience, moves down, awaits the encounter,
 * moves back up and marks the met-scrybes event without saving to file.
 */
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame;

public class FactoryLift : ManagedBehaviour
{
	[SerializeField]
	private NavigationZone3D topZone;

	[SerializeField]
	private NavigationZone3D bottomZone;

	[SerializeField]
	private FactoryPoweredDevice liftDoors;

	[SerializeField]
	private GameObject liftParticles;

	[SerializeField]
	private List<GameObject> disableDuringLift;

	[SerializeField]
	private List<PuzzleScreenInteractable> liftPuzzleScreens;

	[SerializeField]
	private DredgingRoomEncounter dredgingRoomEncounter;

	private bool locked;

	/// <summary>
	/// This holds the previous frame's puzzle-screen state, which lets the code detect the moment
	/// zooming ends.
	/// </summary>
	private bool wasUsingPuzzleScreen;

	public void TryLiftDown()
	{
		if (liftDoors.Powered && !locked)
		{
			locked = true;
			StartCoroutine(LiftSequence());
		}
	}

	public void Unlock()
	{
		locked = false;
	}

	public override void ManagedUpdate()
	{
		bool usingPuzzleScreen = liftPuzzleScreens.Exists((PuzzleScreenInteractable x) => x.Zooming);
		// This is true only on the single frame the state goes from zooming to not zooming, so
		// leaving a screen tries the lift once.
		if (!usingPuzzleScreen && wasUsingPuzzleScreen)
		{
			TryLiftDown();
		}
		wasUsingPuzzleScreen = usingPuzzleScreen;
	}

	private IEnumerator LiftSequence()
	{
		AudioController.Instance.CrossFadeLoop("dredgingroom_ambience", 10f, 0.25f);
		yield return LiftToZone(bottomZone, 10f, up: false);
		yield return dredgingRoomEncounter.EncounterSequence();
		AudioController.Instance.CrossFadeLoop("factory_ambience", 10f, 1f);
		yield return LiftToZone(topZone, 10f, up: true);
		StoryEventsData.SetEventCompleted(StoryEvent.Part3MetScrybes, saveToFile: false);
	}

	private IEnumerator LiftToZone(NavigationZone3D zone, float duration, bool up)
	{
		// Movement and interaction stay disabled for the whole move and are only restored at the
		// end of this method.
		Singleton<FirstPersonController>.Instance.MoveLocked = true;
		Singleton<InteractionCursor>.Instance.InteractionDisabled = true;
		yield return new WaitForSeconds(0.2f);
		Vector3 origPos = Singleton<FirstPersonController>.Instance.transform.position;
		// A small hop: up 0.5 units over 0.1 s, then a second tween, delayed 0.1 s, brings the
		// player back to the saved position.
		Tween.Position(Singleton<FirstPersonController>.Instance.transform, origPos + Vector3.up * 0.5f, 0.1f, 0f, Tween.EaseOut);
		Tween.Position(Singleton<FirstPersonController>.Instance.transform, origPos, 0.1f, 0.1f, Tween.EaseIn);
		yield return new WaitForSeconds(0.5f);
		AudioController.Instance.PlaySound2D(up ? "antigravity_elevator_up" : "antigravity_elevator_down", MixerGroup.ExplorationSFX, 0.75f);
		liftParticles.SetActive(value: true);
		disableDuringLift.ForEach(delegate(GameObject x)
		{
			x.SetActive(value: false);
		});
		Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetColor(GameColors.Instance.brightBlue);
		Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetAlpha(0f);
		Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(0.5f, 1f);
		Singleton<CameraEffects>.Instance.Shake(0.2f, 10f);
		// The target is 9.5 units above the zone's transform. After the wait, SetZone places the
		// player in that zone at once.
		Tween.Position(Singleton<FirstPersonController>.Instance.transform, zone.transform.position + Vector3.up * 9.5f, duration, 0f, Tween.EaseInOut);
		yield return new WaitForSeconds(duration);
		Singleton<FirstPersonController>.Instance.SetZone(zone, immediate: true);
		liftParticles.SetActive(value: false);
		disableDuringLift.ForEach(delegate(GameObject x)
		{
			x.SetActive(value: true);
		});
		Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(0f, 5f);
		Singleton<CameraEffects>.Instance.StopShake();
		Singleton<FirstPersonController>.Instance.MoveLocked = false;
		Singleton<InteractionCursor>.Instance.InteractionDisabled = false;
	}
}
