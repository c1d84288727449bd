/*
 * Drives the finale as a linear state machine. Each public trigger acts only in one state and
 * advances it, so out-of-order or repeated calls are ignored. DeckTrialSequence and
 * ShowHeadSequence set the next state themselves when they finish. The boons gained during the
 * deck trial pick the head's dialogue. Start saves, and StartTransition ends in the cabin scene.
 */
using System.Collections;
using UnityEngine;
using DiskCardGame;
using Pixelplacement;
using Sirenix.OdinInspector;

namespace DiskCardGame;

public class Part1FinaleSceneSequencer : Singleton<Part1FinaleSceneSequencer>
{
	/// <summary>
	/// States in the order the triggers move through them; state starts at Intro, the enum default.
	/// </summary>
	private enum State
	{
		Intro,
		DroppedArch,
		HandEntered,
		AtTable,
		PostTrial,
		HeadEntered,
		HeadGaveDialogue,
		ApproachedCabin
	}

	[BoxGroup("Debug")]
	[SerializeField]
	private bool debugDeckTrial;

	[BoxGroup("Debug")]
	[SerializeField]
	private bool debugPostDeckTrial;

	[BoxGroup("Debug")]
	[SerializeField]
	private bool debugTransition;

	[BoxGroup("Debug")]
	[SerializeField]
	private NavigationZone3D beforeTableZone;

	[Header("Scenery")]
	[SerializeField]
	private GameObject cabinDoorLights;

	[SerializeField]
	private Light cabinLight;

	[SerializeField]
	private Light caveLight;

	[SerializeField]
	private Light firstPersonLight;

	[SerializeField]
	private Animator moonAnim;

	[SerializeField]
	private ParticleSystem fireflyParticles;

	[Header("Deck Trial")]
	[SerializeField]
	private GameObject rockArch;

	[SerializeField]
	private GameObject giantArm;

	[SerializeField]
	private FinaleDeckTrialSequencer deckTrialSequencer;

	[SerializeField]
	private NavigationZone3D preTableZone;

	[SerializeField]
	private NavigationZone3D tableZone;

	[SerializeField]
	private NavigationZone3D postTableZone;

	/// <summary>
	/// Position at which postTableZone is inserted into the navigation grid.
	/// </summary>
	[SerializeField]
	private int postTableZoneIndex;

	[SerializeField]
	private Transform lightOverTableMarker;

	[SerializeField]
	private float lightOverTableRange;

	[Header("Final Stretch")]
	[SerializeField]
	private GameObject giantHead;

	private State state;

	/// <summary>
	/// Set by DeckTrialSequence and read by ShowHeadSequence. For example, 2 boons selects the
	/// dialogue "FinaleTrialBoons2".
	/// </summary>
	private int numBoonsGained;

	private void Start()
	{
		// The arch and arm stay hidden until DropRockArch and ShowArm activate them.
		rockArch.SetActive(false);
		giantArm.SetActive(false);
		debugDeckTrial = false;
		debugPostDeckTrial = false;
		debugTransition = false;
		if (debugDeckTrial)
		{
			cabinDoorLights.SetActive(true);
			moonAnim.Play("rise", 0, 0f);
			rockArch.SetActive(true);
			rockArch.GetComponent<Animator>().Play("enter", 0, 1f);
			giantArm.SetActive(true);
			giantArm.GetComponentInChildren<Animator>().Play("idle", 0, 0f);
			state = State.HandEntered;
			Singleton<FirstPersonController>.Instance.SetZone(beforeTableZone, true);
		}
		else if (debugPostDeckTrial)
		{
			cabinDoorLights.SetActive(true);
			moonAnim.Play("rise", 0, 0f);
			AllowAccessPastTrial();
			state = State.PostTrial;
			Singleton<FirstPersonController>.Instance.SetZone(beforeTableZone, true);
		}
		else if (debugTransition)
		{
			cabinDoorLights.SetActive(true);
			moonAnim.Play("rise", 0, 0f);
			AllowAccessPastTrial();
			state = State.HeadGaveDialogue;
			Singleton<FirstPersonController>.Instance.SetZone(beforeTableZone, true);
		}
		else
		{
			StartCoroutine(IntroSequence());
		}
		SaveManager.SaveToFile(true);
	}

	public override void ManagedUpdate()
	{
		// Checked every managed update: the cabin light is on whenever the cave light is inactive
		// in the hierarchy.
		cabinLight.gameObject.SetActive(!caveLight.gameObject.activeInHierarchy);
	}

	public void DropRockArch()
	{
		if (state == State.Intro)
		{
			CustomCoroutine.WaitThenExecute(0.5f, delegate
			{
				// The falling-stones sound starts 0.5 s after the arch appears.
				AudioController.Instance.PlaySound3D("giant_stones_falling", MixerGroup.ExplorationSFX, rockArch.transform.position).reverbZoneMix = 0.5f;
			});
			rockArch.SetActive(true);
			LockMovementForSeconds(0.75f);
			state = State.DroppedArch;
		}
	}

	public void ShowArm()
	{
		if (state == State.DroppedArch)
		{
			AudioController.Instance.PlaySound3D("giant_arm_descending", MixerGroup.ExplorationSFX, rockArch.transform.position).reverbZoneMix = 0.5f;
			giantArm.SetActive(true);
			LockMovementForSeconds(2.5f);
			state = State.HandEntered;
		}
	}

	public void ApproachTable()
	{
		if (state == State.HandEntered)
		{
			StartCoroutine(DeckTrialSequence());
			// State moves to AtTable right after the trial starts, so a second call can't start
			// another trial. The coroutine later sets PostTrial itself.
			state = State.AtTable;
		}
	}

	public void ShowHead()
	{
		if (state == State.PostTrial)
		{
			StartCoroutine(ShowHeadSequence());
			state = State.HeadEntered;
		}
	}

	public void ApproachCabin()
	{
		if (state == State.HeadGaveDialogue)
		{
			cabinDoorLights.SetActive(false);
			Singleton<CameraEffects>.Instance.SetFogAlpha(0f);
			state = State.ApproachedCabin;
			// Fades the loop on channel 1 to silence over 0.85 s.
			AudioController.Instance.SetLoopVolume(0f, 0.85f, 1);
		}
	}

	public void StartTransition()
	{
		// Unlike the other triggers this has no state check, so each call starts another
		// transition.
		StartCoroutine(TransitionSequence());
	}

	private void LockMovementForSeconds(float seconds)
	{
		// The delayed unlock clears both flags whatever happened in between, so it also releases
		// any lock set elsewhere during the wait.
		Singleton<FirstPersonController>.Instance.LookLocked = (Singleton<FirstPersonController>.Instance.MoveLocked = true);
		CustomCoroutine.WaitThenExecute(seconds, delegate
		{
			Singleton<FirstPersonController>.Instance.LookLocked = (Singleton<FirstPersonController>.Instance.MoveLocked = false);
		});
	}

	private void AllowAccessPastTrial()
	{
		// Removes the table zone's events and inserts postTableZone into the grid at
		// postTableZoneIndex.
		tableZone.events.Clear();
		NavigationGrid.instance.InsertZone(postTableZone, 0, postTableZoneIndex);
	}

	private IEnumerator IntroSequence()
	{
		Singleton<InteractionCursor>.Instance.SetHidden(true);
		Singleton<CameraEffects>.Instance.SetFogAlpha(0f);
		cabinDoorLights.SetActive(false);
		// The light's range is stored before being zeroed, then tweened back over 1 s. The cursor
		// reappears 3 s after the sequence starts.
		float baseFirstPersonLightRange = firstPersonLight.range;
		firstPersonLight.range = 0f;
		yield return new WaitForSeconds(0.75f);
		moonAnim.Play("rise", 0, 0f);
		fireflyParticles.gameObject.SetActive(true);
		yield return new WaitForSeconds(0.25f);
		cabinDoorLights.SetActive(true);
		AudioController.Instance.SetLoopAndPlay("part1_finale_intro", 1, true);
		AudioController.Instance.SetLoopVolumeImmediate(0f, 1);
		AudioController.Instance.SetLoopVolume(1f, 0.5f, 1);
		yield return new WaitForSeconds(1.5f);
		Tween.LightRange(firstPersonLight, baseFirstPersonLightRange, 1f, 0f, Tween.EaseOut);
		yield return new WaitForSeconds(0.5f);
		Singleton<InteractionCursor>.Instance.SetHidden(false);
	}

	private IEnumerator DeckTrialSequence()
	{
		AudioController.Instance.SetLoopVolume(0.5f, 1f, 1);
		// The boon count is taken before the trial so the difference afterward is only what the
		// trial added.
		int boonsBefore = RunState.Run.playerDeck.Boons.Count;
		Vector3 baseCaveLightPos = caveLight.transform.position;
		float baseCaveLightRange = caveLight.range;
		// The cave light moves over the table for the trial and returns to its stored position and
		// range afterward.
		Tween.Position(caveLight.transform, lightOverTableMarker.position, 0.1f, 0f, Tween.EaseInOut);
		Tween.LightRange(caveLight, lightOverTableRange, 0.1f, 0f, Tween.EaseInOut);
		Singleton<ViewManager>.Instance.SwitchToView(View.GiantHandTable, false, false);
		Singleton<FirstPersonController>.Instance.LookLocked = (Singleton<FirstPersonController>.Instance.MoveLocked = true);
		yield return deckTrialSequencer.DeckTrialSequence();
		yield return new WaitForSeconds(0.5f);
		numBoonsGained = RunState.Run.playerDeck.Boons.Count - boonsBefore;
		Tween.Position(caveLight.transform, baseCaveLightPos, 0.1f, 0f, Tween.EaseInOut);
		Tween.LightRange(caveLight, baseCaveLightRange, 0.1f, 0f, Tween.EaseInOut);
		Singleton<ViewManager>.Instance.SwitchToView(View.FirstPerson, false, false);
		AudioController.Instance.SetLoopVolume(1f, 1f, 1);
		Singleton<FirstPersonController>.Instance.SetZone(preTableZone, false);
		state = State.PostTrial;
		AllowAccessPastTrial();
		giantArm.GetComponentInChildren<Animator>().SetTrigger("exit");
		AudioController.Instance.PlaySound3D("giant_arm_retracting", MixerGroup.ExplorationSFX, rockArch.transform.position).reverbZoneMix = 0.5f;
		// Movement stays locked until about 1 s after the arm's exit, covering both the arm and
		// arch exit animations.
		yield return new WaitForSeconds(0.5f);
		rockArch.GetComponent<Animator>().Play("exit", 0, 0f);
		yield return new WaitForSeconds(0.5f);
		Singleton<FirstPersonController>.Instance.LookLocked = (Singleton<FirstPersonController>.Instance.MoveLocked = false);
	}

	private IEnumerator ShowHeadSequence()
	{
		Singleton<FirstPersonController>.Instance.LookLocked = (Singleton<FirstPersonController>.Instance.MoveLocked = true);
		AudioController.Instance.PlaySound3D("giant_head_rising", MixerGroup.ExplorationSFX, cabinLight.transform.position).reverbZoneMix = 0.5f;
		yield return new WaitForSeconds(0.5f);
		giantHead.SetActive(true);
		Vector3 goalPos = giantHead.transform.position;
		// The head starts 160 units below its placed position and rises back to it over 4 s while
		// the camera shakes.
		giantHead.transform.position += Vector3.down * 160f;
		Tween.Position(giantHead.transform, goalPos, 4f, 0f, Tween.EaseOutStrong);
		Singleton<CameraEffects>.Instance.Shake(0.75f, 3f);
		yield return new WaitForSeconds(3f);
		yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("FinaleTrialBoons" + numBoonsGained);
		Singleton<FirstPersonController>.Instance.LookLocked = (Singleton<FirstPersonController>.Instance.MoveLocked = false);
		state = State.HeadGaveDialogue;
	}

	private IEnumerator TransitionSequence()
	{
		Singleton<InteractionCursor>.Instance.SetHidden(true);
		yield return new WaitForSeconds(0.25f);
		// After 0.45 s the screen is set to black at zero alpha and its intensity raised. The
		// Leshy battle flag is set just before the cabin scene loads.
		yield return new WaitForSeconds(0.2f);
		Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetColor(Color.black);
		Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetAlpha(0f);
		Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(1f, 5f);
		Singleton<FirstPersonController>.Instance.LookLocked = (Singleton<FirstPersonController>.Instance.MoveLocked = true);
		yield return new WaitForSeconds(3.5f);
		RunState.Run.leshyBossBattle = true;
		SceneLoader.Load("Part1_Cabin");
	}
}
