/*
 * Drives the P03 opponent's body in the scene: which face its screen shows, arm and cable
 * animations, antenna, infection mushrooms, body colour and death effects. SwitchToFace is the
 * central path: it stops any hologram, plays static and a sound, picks a voice loop and asks
 * P03FaceRenderer to show the face's object. Dialogue events from TextDisplayer also change faces:
 * a face is cached when dialogue starts, each line may switch face, and the cached face is
 * restored at the end, unless the current face is dialogue-immutable. Cable plugging is split in
 * two: Plug and Unplug store a parent and a callback that the matching keyframe method later uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
	public class P03AnimationController : OpponentAnimationController
	{
		/// <summary>
		/// Returns null when the registered OpponentAnimationController singleton is not a
		/// P03AnimationController, because of the as-cast.
		/// </summary>
		public static P03AnimationController Instance
		{
			get
			{
				return Singleton<OpponentAnimationController>.Instance as P03AnimationController;
			}
		}

		/// <summary>
		/// Set only by SwitchToFace; the dialogue handlers compare against it to decide whether to
		/// switch.
		/// </summary>
		public P03AnimationController.Face CurrentFace { get; private set; }

		public Transform HeadParent
		{
			get
			{
				return this.headAnim.transform;
			}
		}

		public P03FaceRenderer FaceRenderer
		{
			get
			{
				return this.faceRenderer;
			}
		}

		private void Start()
		{
			// These subscriptions are what let dialogue lines change and restore faces; see
			// OnDialogueEventStarted, OnNewDialogueLine and OnDialogueEventEnded.
			Singleton<TextDisplayer>.Instance.startOfDialogueLines += this.OnDialogueEventStarted;
			Singleton<TextDisplayer>.Instance.endOfDialogueLines += this.OnDialogueEventEnded;
			Singleton<TextDisplayer>.Instance.newDialogueEventLine += this.OnNewDialogueLine;
			// Cached so ResetBodyColor can undo SetBodyColor, and so SetAntennaShown can slide the
			// antenna relative to its resting spot.
			this.originalBodyColor = this.bodyMaterial.color;
			this.defaultAntennaPos = this.antenna.transform.localPosition;
		}

		/// <summary>
		/// Only starts the arm animation and records where the cable end goes and what to call; the
		/// reparenting happens later in UnparentInputCableKeyframe, so this must run first or that
		/// method uses a null or earlier parent.
		/// </summary>
		public void PlugInInputCable(Transform newParent, Action onPluggedCallback = null)
		{
			this.armAnim.Play("plug_in_cable", 0, 0f);
			this.cableParent = newParent;
			this.pluggedCallback = onPluggedCallback;
		}

		public void UnplugInputCable(Action onUnpluggedCallback = null)
		{
			this.armAnim.Play("unplug_cable", 0, 0f);
			this.unpluggedCallback = onUnpluggedCallback;
		}

		/// <summary>
		/// Second half of PlugInInputCable: moves the cable end under the stored parent, then runs
		/// the stored callback if one was given.
		/// </summary>
		public void UnparentInputCableKeyframe()
		{
			this.inputCableEnd.transform.parent = this.cableParent;
			Action pluggedAction = this.pluggedCallback;
			if (pluggedAction == null)
			{
				return;
			}
			pluggedAction();
		}

		/// <summary>
		/// Second half of UnplugInputCable: puts the cable end back in the hand with zero offset,
		/// unit scale and a fixed (0, -90, 90) rotation, then runs the stored callback if any.
		/// </summary>
		public void ReparentInputCableKeyframe()
		{
			this.inputCableEnd.transform.parent = this.heldObjectParent;
			this.inputCableEnd.transform.localPosition = Vector3.zero;
			this.inputCableEnd.transform.localScale = Vector3.one;
			this.inputCableEnd.localEulerAngles = new Vector3(0f, -90f, 90f);
			Action unpluggedAction = this.unpluggedCallback;
			if (unpluggedAction == null)
			{
				return;
			}
			unpluggedAction();
		}

		public GameObject SwitchToFace(P03AnimationController.Face face, bool showEffects = true, bool playSound = true)
		{
			// Leaving the Projecting face turns the projector light and the head's projecting flag
			// off.
			if (face != P03AnimationController.Face.Projecting)
			{
				this.StopProjectingHologram();
			}
			// Matches on the enum name, so moving between two Mycologist faces, such as
			// MycologistIdle to MycologistLaughing, skips the static and the change sound.
			if (face.ToString().Contains("Mycologist"))
			{
				if (this.CurrentFace.ToString().Contains("Mycologist"))
				{
					showEffects = (playSound = false);
				}
			}
			this.CurrentFace = face;
			if (showEffects)
			{
				this.PlayFaceStatic();
			}
			if (playSound)
			{
				this.PlayFaceChangeSound();
			}
			// Only the two Mycologist talking faces get a voice clip; every other face leaves the
			// source's clip null.
			this.SetAudioLoopForFace(face);
			// Returns the now active face object so callers can fetch face-specific components
			// from it, as ShowChangeCurrency does with P03CurrencyFace.
			return this.faceRenderer.DisplayFace(face);
		}

		public void PlayFaceChangeSound()
		{
			AudioController.Instance.PlaySound3D("p03_change_face", MixerGroup.TableObjectsSFX, base.transform.position, 0.65f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.VerySmall), new AudioParams.Repetition(0.1f, ""), null, null, false);
		}

		/// <summary>
		/// Only animates the counter from the saved currency to that amount plus change; it does
		/// not write the new amount to Part3SaveData.
		/// </summary>
		public IEnumerator ShowChangeCurrency(int change, bool changeView = true)
		{
			if (changeView)
			{
				Singleton<ViewManager>.Instance.SwitchToView(View.P03Face, false, true);
			}
			yield return new WaitForSeconds(0.1f);
			P03CurrencyFace currencyFace = this.SwitchToFace(P03AnimationController.Face.Currency, true, true).GetComponent<P03CurrencyFace>();
			yield return currencyFace.ShowCurrency(Part3SaveData.Data.currency, Part3SaveData.Data.currency + change);
			if (changeView)
			{
				Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
			}
			yield break;
		}

		public void PlayFaceStatic()
		{
			// Static lasts 0.15 seconds at full opacity; ShowProjectingHologram waits the same
			// 0.15 seconds before lighting the projector.
			this.faceRenderer.ShowStatic(0.15f, 1f);
			this.SetHeadTrigger("switch");
		}

		/// <summary>
		/// The head's projecting flag is set at once, while the projector light comes on only after
		/// a 0.15 second delay that matches the static burst.
		/// </summary>
		public void ShowProjectingHologram()
		{
			this.SwitchToFace(P03AnimationController.Face.Projecting, true, true);
			CustomCoroutine.WaitThenExecute(0.15f, delegate
			{
				this.SetProjectorLightActive(true);
			}, false);
			this.SetHeadBool("projecting", true);
		}

		public void SetProjectorLightColor(Color c)
		{
			// Calling DisplayFace also hides every other face object and shows the Projecting one,
			// though CurrentFace is left unchanged.
			this.FaceRenderer.DisplayFace(P03AnimationController.Face.Projecting).GetComponent<SpriteRenderer>().color = c;
			this.projectorLightRenderer.material.color = c;
		}

		public void SetProjectorLightActive(bool active)
		{
			this.projectorLightRenderer.gameObject.SetActive(active);
		}

		private void StopProjectingHologram()
		{
			this.SetProjectorLightActive(false);
			this.SetHeadBool("projecting", false);
		}

		public void AngleBodyLeft()
		{
			// Yaws the body 35 degrees over 0.2 seconds; AngleBodyRight uses -35 and
			// ResetBodyRotation returns to zero.
			this.SetBodyRotation(new Vector3(0f, 35f, 0f), 0.2f);
		}

		public void AngleBodyRight()
		{
			this.SetBodyRotation(new Vector3(0f, -35f, 0f), 0.2f);
		}

		public void ResetBodyRotation()
		{
			this.SetBodyRotation(Vector3.zero, 0.2f);
		}

		public void SetAntennaShown(bool shown)
		{
			// Activated first in both branches so the hide tweens can play on an object that was
			// inactive; the hide branch deactivates it again when its slide ends.
			this.antenna.SetActive(true);
			Light antennaLight = this.antenna.GetComponentInChildren<Light>();
			if (shown)
			{
				Tween.LightRange(antennaLight, 1f, 0.1f, 0f, Tween.EaseOut, Tween.LoopType.None, null, null, true);
				this.antenna.transform.localPosition = this.defaultAntennaPos + Vector3.back * 0.5f;
				Tween.LocalPosition(this.antenna.transform, this.defaultAntennaPos, 0.1f, 0f, Tween.EaseOut, Tween.LoopType.None, null, null, true);
				return;
			}
			// Hidden: the reverse, light range to 0 and a slide 0.5 units back, then the antenna
			// is deactivated in the completion callback.
			Tween.LightRange(antennaLight, 0f, 0.1f, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
			Tween.LocalPosition(this.antenna.transform, this.defaultAntennaPos + Vector3.back * 0.5f, 0.1f, 0f, Tween.EaseIn, Tween.LoopType.None, null, delegate
			{
				this.antenna.SetActive(false);
			}, true);
		}

		public void ShowInfected(bool infected)
		{
			if (infected)
			{
				this.headAnim.SetTrigger("infect");
				this.headMushrooms.SetActive(true);
				// Each mushroom animator is restarted at time 0 so a repeated infection regrows
				// from the beginning.
				foreach (Animator animator in this.headMushrooms.GetComponentsInChildren<Animator>())
				{
					animator.Play("mushroom_grow", 0, 0f);
				}
				return;
			}
			this.headAnim.SetTrigger("twitch_left");
			foreach (Animator shrinkingAnimator in this.headMushrooms.GetComponentsInChildren<Animator>())
			{
				shrinkingAnimator.Play("mushroom_shrink", 0, 0f);
			}
			// Deactivation waits 0.5 seconds so the shrink animations have time to play.
			CustomCoroutine.WaitThenExecute(0.5f, delegate
			{
				this.headMushrooms.gameObject.SetActive(false);
			}, false);
		}

		public void SetBodyColor(Color c)
		{
			// Writes the colour to the material itself; ResetBodyColor restores the colour cached
			// in Start.
			this.bodyMaterial.color = c;
		}

		public void ResetBodyColor()
		{
			this.SetBodyColor(this.originalBodyColor);
		}

		public void PlayArmAnimation(string animId)
		{
			this.armAnim.Play(animId, 0, 0f);
		}

		public void SetArmTrigger(string triggerId)
		{
			this.armAnim.SetTrigger(triggerId);
		}

		/// <summary>
		/// These three keyframe handlers change face with no static and no sound.
		/// </summary>
		public void OnChokeKeyframe()
		{
			this.SwitchToFace(P03AnimationController.Face.Choking, false, false);
		}

		public void OnNeckSnapKeyframe()
		{
			this.SwitchToFace(P03AnimationController.Face.Dying, false, false);
			this.PlaySparksParticles();
		}

		public void OnHeadOffKeyframe()
		{
			this.SwitchToFace(P03AnimationController.Face.Disconnected, false, false);
			this.PlaySparksParticles();
			// After a 0.5 second delay the chest drops 5 units over 0.2 seconds, and the table
			// thumps when it lands.
			Tween.Position(this.chestParent, this.chestParent.position + Vector3.down * 5f, 0.2f, 0.5f, Tween.EaseLinear, Tween.LoopType.None, null, delegate
			{
				Singleton<TableVisualEffectsManager>.Instance.ThumpTable(0.2f);
			}, true);
		}

		private void PlaySparksParticles()
		{
			this.sparksParent.SetActive(true);
			// Sparks flash at intensity 9 and fade to 0 over 0.5 seconds; the sparks object is
			// hidden when the fade ends.
			this.sparksLight.intensity = 9f;
			Tween.LightIntensity(this.sparksLight, 0f, 0.5f, 0f, Tween.EaseIn, Tween.LoopType.None, null, delegate
			{
				this.sparksParent.SetActive(false);
			}, true);
		}

		/// <summary>
		/// Overridden with an empty body, so calling this on P03 leaves the head offset as it is.
		/// </summary>
		public override void ResetHeadOffset(bool explorationMode)
		{
		}

		protected override void SetExplorationModeLookTarget()
		{
			// Looks at a point 4.5 units below the camera parent.
			base.SetLookTarget(Singleton<ViewManager>.Instance.CameraParent, Vector3.down * 4.5f);
		}

		/// <summary>
		/// Faces in dialogueImmutableFaces block every dialogue-driven face change while they are
		/// current.
		/// </summary>
		private bool DialogueCanChangeFace(P03AnimationController.Face face)
		{
			return !this.dialogueImmutableFaces.Contains(face);
		}

		private void OnDialogueEventStarted()
		{
			// The face is cached only when dialogue may change it; otherwise the previously cached
			// face is kept.
			if (base.gameObject.activeInHierarchy && this.DialogueCanChangeFace(this.CurrentFace))
			{
				this.dialogueEventCachedFace = this.CurrentFace;
			}
		}

		private void OnDialogueEventEnded()
		{
			// Restores the face cached at dialogue start, unless the current face is
			// dialogue-immutable or already matches.
			if (base.gameObject.activeInHierarchy && this.dialogueEventCachedFace != this.CurrentFace && this.DialogueCanChangeFace(this.CurrentFace))
			{
				this.SwitchToFace(this.dialogueEventCachedFace, true, true);
			}
		}

		private void OnNewDialogueLine(DialogueEvent.Line line)
		{
			// NoChange in a line leaves the face as it is.
			if (base.gameObject.activeInHierarchy && line.p03Face != this.CurrentFace && line.p03Face != P03AnimationController.Face.NoChange && this.DialogueCanChangeFace(this.CurrentFace))
			{
				this.SwitchToFace(line.p03Face, true, true);
			}
		}

		private void SetAudioLoopForFace(P03AnimationController.Face face)
		{
			AudioClip audioClip = null;
			// MycologistAngry plays a one-shot scream and leaves the clip null; the two talking
			// faces set a voice clip.
			switch (face)
			{
			case P03AnimationController.Face.MycologistAngry:
				AudioController.Instance.PlaySound3D("mycologist_scream", MixerGroup.TableObjectsSFX, this.faceAudioSource.transform.position, 1f, 0f, null, null, null, null, false);
				break;
			case P03AnimationController.Face.MycologistTalkingMain:
				audioClip = AudioController.Instance.GetAudioClip("mycologist_voice_loop");
				break;
			case P03AnimationController.Face.MycologistTalkingSide:
				audioClip = AudioController.Instance.GetAudioClip("mycologist_voice_loop_small");
				break;
			}
			this.faceAudioSource.clip = audioClip;
			if (audioClip != null)
			{
				this.faceAudioSource.Play();
			}
		}

		public P03AnimationController()
		{
			// While one of these faces shows, dialogue neither caches it as the face to restore
			// nor switches away from it.
			List<P03AnimationController.Face> immutableFaces = new List<P03AnimationController.Face>();
			immutableFaces.Add(P03AnimationController.Face.Projecting);
			immutableFaces.Add(P03AnimationController.Face.AbilityIcon);
			immutableFaces.Add(P03AnimationController.Face.AddMod);
			immutableFaces.Add(P03AnimationController.Face.GemIcon);
			immutableFaces.Add(P03AnimationController.Face.CreateRule);
			this.dialogueImmutableFaces = immutableFaces;
		}

		/// <summary>
		/// Holds Default until the first dialogue event caches a face.
		/// </summary>
		private P03AnimationController.Face dialogueEventCachedFace;

		[SerializeField]
		private Material bodyMaterial;

		[SerializeField]
		private GameObject antenna;

		[SerializeField]
		private GameObject headMushrooms;

		[Header("Face")]
		[SerializeField]
		private P03FaceRenderer faceRenderer;

		[SerializeField]
		private AudioSource faceAudioSource;

		[SerializeField]
		private Renderer projectorLightRenderer;

		[Header("Arm")]
		[SerializeField]
		private Animator armAnim;

		[SerializeField]
		private Transform heldObjectParent;

		[Header("Input Cable")]
		[SerializeField]
		private Transform inputCableEnd;

		[Header("Neck Snap Anim")]
		[SerializeField]
		private Transform chestParent;

		[SerializeField]
		private GameObject sparksParent;

		[SerializeField]
		private Light sparksLight;

		/// <summary>
		/// These three are filled by PlugInInputCable and UnplugInputCable and read by the matching
		/// keyframe methods.
		/// </summary>
		private Transform cableParent;

		private Action pluggedCallback;

		private Action unpluggedCallback;

		private Color originalBodyColor;

		private Vector3 defaultAntennaPos;

		private List<P03AnimationController.Face> dialogueImmutableFaces;

		/// <summary>
		/// Values index P03FaceRenderer's faceObjects list by their integer value, so adding or
		/// reordering entries needs the face object list reordered to match; NUM_FACES sits last,
		/// so its value equals the number of entries before it.
		/// </summary>
		public enum Face
		{
			Default,
			Thinking,
			Projecting,
			Angry,
			Happy,
			Bored,
			Trader,
			AbilityIcon,
			AddMod,
			OverclockIcon,
			BeastCard,
			ArchivistBoss,
			PhotographerBoss,
			PhotographerBossSpinning,
			CanvasBlank,
			TelegrapherBoss,
			BlankSprite,
			NoChange,
			GemIcon,
			AddGem,
			CreateRule,
			Librarians,
			Currency,
			Mechanic,
			SpearWizard,
			Kaycee,
			Prospector,
			SecurityCamera1,
			SecurityCamera2,
			SecurityCamera3,
			CrackedStatic,
			BountyHunter,
			TelegrapherBossOnline,
			SurrenderFlag,
			SurrenderAccept,
			Dredger,
			Choking,
			Dying,
			Disconnected,
			LukeWebcam,
			Uploading,
			Countdown,
			GemifyIcons,
			GemifyDetails,
			Inspector,
			MycologistIdle,
			MycologistLaughing,
			MycologistTalkingMain,
			MycologistTalkingSide,
			MycologistAngry,
			AddBeastMod,
			Anxious,
			Laser1,
			Laser2,
			NUM_FACES
		}
	}
}
