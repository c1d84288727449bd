/*
 * Runs a scripted scene as a single coroutine. It shows the scrybes, waits for the player to face
 * east, locks the view and lights a candle. It then steps through dialogue events while driving
 * the three figures' head triggers, head bools, eye animation and look targets. Finally it blows
 * out the candle, hides the figures and unlocks the view. A caller has to run and yield this
 * coroutine to wait for its end, as FactoryLift does between its two lift moves.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame;

public class DredgingRoomEncounter : ManagedBehaviour
{
	[SerializeField]
	private Animator candleAnim;

	[SerializeField]
	private Light scrybesLight;

	[SerializeField]
	private FactoryScrybes scrybes;

	public IEnumerator EncounterSequence()
	{
		scrybes.gameObject.SetActive(value: true);
		// Nothing after this runs until the player turns east, and so neither does anything
		// yielding on this coroutine.
		yield return new WaitUntil(() => Singleton<FirstPersonController>.Instance.LookDirection == LookDirection.East);
		Singleton<FirstPersonController>.Instance.LookLocked = true;
		yield return new WaitForSeconds(1f);
		scrybesLight.intensity = 0f;
		scrybesLight.gameObject.SetActive(value: true);
		// The candle object is switched off for 0.15 s and then replays its clip from frame 0, so
		// it visibly relights.
		candleAnim.gameObject.SetActive(value: false);
		yield return new WaitForSeconds(0.15f);
		candleAnim.gameObject.SetActive(value: true);
		candleAnim.Play("candle_light", 0, 0f);
		yield return new WaitForSeconds(2f);
		scrybes.leshy.SetEyesAnimated(animated: true);
		yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("DredgingRoomEncounter1");
		scrybes.leshy.SetEyesAnimated(animated: false);
		yield return new WaitForSeconds(0.5f);
		scrybes.grimora.SetHeadBool("face_happy", value: true);
		scrybes.grimora.SetHeadBool("idle_gesturing", value: true);
		yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("DredgingRoomEncounter2");
		// WaitThenExecute runs apart from this coroutine: these resets fire 1.5 s and 1.75 s from
		// now while the next lines go on.
		CustomCoroutine.WaitThenExecute(1.5f, delegate
		{
			scrybes.grimora.SetHeadBool("face_happy", value: false);
		});
		CustomCoroutine.WaitThenExecute(1.75f, delegate
		{
			scrybes.grimora.SetHeadBool("idle_gesturing", value: false);
		});
		scrybes.magnificus.SetHeadTrigger("pensive");
		yield return new WaitForSeconds(0.5f);
		// This runs 0.5 s after it is scheduled, which is 1 s after the pensive trigger. That is
		// roughly as DredgingRoomEncounter3 begins.
		CustomCoroutine.WaitThenExecute(0.5f, delegate
		{
			scrybes.grimora.SetLookTarget(scrybes.magnificus.transform, new Vector3(-5f, 6f, 0f));
		});
		yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("DredgingRoomEncounter3");
		scrybes.leshy.SetHeadTrigger("anger");
		scrybes.leshy.SetLookTarget(scrybes.magnificus.transform, new Vector3(-8f, 8f, 0f));
		scrybes.leshy.SetEyesAnimated(animated: true);
		yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("DredgingRoomEncounter4");
		scrybes.leshy.ClearLookTarget();
		scrybes.leshy.SetHeadTrigger("end_anger");
		yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("DredgingRoomEncounter4P2");
		scrybes.leshy.SetEyesAnimated(animated: false);
		yield return new WaitForSeconds(0.75f);
		scrybes.leshy.SetLookTarget(scrybes.magnificus.transform, new Vector3(-8f, 8f, 0f));
		scrybes.magnificus.SetHeadTrigger("end_pensive");
		yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("DredgingRoomEncounter5");
		yield return new WaitForSeconds(0.1f);
		scrybes.grimora.ClearLookTarget();
		yield return new WaitForSeconds(0.35f);
		scrybes.leshy.ClearLookTarget();
		// The delay counts from this point, not from the end of any dialogue, so it fires whenever
		// 2 s have passed during the next line.
		CustomCoroutine.WaitThenExecute(2f, delegate
		{
			scrybes.leshy.SetHeadTrigger("anger");
			scrybes.leshy.SetLookTarget(scrybes.leshy.transform, new Vector3(-6f, 0.25f, 0f));
		});
		scrybes.grimora.SetHeadBool("face_happy", value: true);
		scrybes.grimora.SetHeadBool("idle_gesturing", value: true);
		yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("DredgingRoomEncounter6");
		scrybes.leshy.ClearLookTarget();
		scrybes.leshy.SetEyesAnimated(animated: true);
		yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("DredgingRoomEncounter7");
		scrybes.leshy.SetEyesAnimated(animated: false);
		yield return new WaitForSeconds(0.25f);
		candleAnim.Play("candle_blowout", 0, 0f);
		yield return new WaitForSeconds(0.15f);
		// The figures and their light are hidden 0.15 s into the blowout clip, while the room is
		// going dark.
		scrybes.gameObject.SetActive(value: false);
		scrybesLight.gameObject.SetActive(value: false);
		yield return new WaitForSeconds(1.5f);
		// The look lock taken after facing east is only released here, so it stays on if the
		// coroutine is stopped early.
		Singleton<FirstPersonController>.Instance.LookLocked = false;
	}
}
