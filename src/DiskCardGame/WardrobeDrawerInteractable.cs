/*
 * Runs a zoomable wardrobe drawer that is locked by a slider puzzle. While zoomed in with the
 * drawer shut, the sliders and a bell button are enabled, and pressing the button asks
 * SliderPuzzleCalculator for a damage value shown out of 5. Damage of 5 or more records
 * completedEvent, plays the attack and a full count, then opens the drawer, swaps in the
 * open-drawer camera and light markers and zooms again. Lower damage flashes the scales, counts up
 * and back down, wiggles the sliders and re-enables them. Zooming out closes an open drawer and
 * disables its contents.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DiskCardGame;

namespace DiskCardGame;

public class WardrobeDrawerInteractable : ZoomInteractable
{
	[Title("Sound Ids", null, TitleAlignments.Left, true, true)]
	[SerializeField]
	private string unlockSoundId = "keyhole_unlock";

	[SerializeField]
	private string openSoundId = "wardrobe_door_open";

	[SerializeField]
	private string damageTickSoundId = "scale_tick_light";

	[Title("Drawer Refs", null, TitleAlignments.Left, true, true)]
	[SerializeField]
	private StoryEvent completedEvent = StoryEvent.WardrobeDrawer1Opened;

	[SerializeField]
	private List<MainInputInteractable> drawerContents = new List<MainInputInteractable>();

	[SerializeField]
	private List<SliderPuzzleTrack> sliderTracks = new List<SliderPuzzleTrack>();

	[SerializeField]
	private List<HighlightedInteractable> slotMarkings = new List<HighlightedInteractable>();

	[Title("Drawer Params", null, TitleAlignments.Left, true, true)]
	[SerializeField]
	private bool toggleSliderEmission;

	[SerializeField]
	private Color scalesColorDark;

	[SerializeField]
	private Color scalesColorBright;

	[SerializeField]
	private Color scalesColorIncorrect;

	[SerializeField]
	private string closeSoundId;

	[SerializeField]
	private Transform drawerOpenLightMarker;

	[SerializeField]
	private Transform drawerOpenCamMarker;

	[SerializeField]
	private HighlightedInteractable button;

	[SerializeField]
	private Renderer scalesIcon;

	[SerializeField]
	private TextMeshPro damageText;

	[SerializeField]
	private Animator anim;

	private bool drawerOpen;

	/// <summary>
	/// Captured in Start so that CloseDrawerAnimation can restore these markers after
	/// UnlockDrawerAnimation swaps in the open-drawer ones.
	/// </summary>
	private Transform defaultCamMarker;

	private Transform defaultLightMarker;

	[SerializeField]
	private string gooHintDialogueId;

	private void Start()
	{
		defaultCamMarker = cameraPosMarker;
		defaultLightMarker = lightMarker;
		SetContentsEnabled(contentsEnabled: false);
		// Immediate, so the scales start black without a fade.
		SetMarkingsShown(shown: false, immediate: true);
		SetSlidersAndBellEnabled(interactionEnabled: false);
		button.CursorSelectStarted += OnButtonPressed;
		button.HighlightCursorType = CursorType.Slap;
	}

	public override void ManagedUpdate()
	{
		// The base update is skipped while any drawer item is being discovered.
		if (!DiscoveringDrawerContents())
		{
			base.ManagedUpdate();
		}
	}

	private void SetSlidersAndBellEnabled(bool interactionEnabled)
	{
		sliderTracks.ForEach(delegate(SliderPuzzleTrack x)
		{
			x.SetSlidersEnabled(interactionEnabled);
		});
		button.SetEnabled(interactionEnabled);
	}

	private bool DiscoveringDrawerContents()
	{
		return drawerContents.Exists((MainInputInteractable x) => x is DiscoverableObjectInteractable && (x as DiscoverableObjectInteractable).Discovering);
	}

	private void UnlockDrawerAnimation()
	{
		lightMarker = drawerOpenLightMarker;
		cameraPosMarker = drawerOpenCamMarker;
		anim.Play("unlock", 0, 0f);
		AudioController.Instance.PlaySound3D(unlockSoundId, MixerGroup.ExplorationSFX, base.transform.position);
		AudioController.Instance.PlaySound3D(openSoundId, MixerGroup.ExplorationSFX, base.transform.position);
		drawerOpen = true;
		SetContentsEnabled(contentsEnabled: true);
	}

	private void CloseDrawerAnimation()
	{
		lightMarker = defaultLightMarker;
		cameraPosMarker = defaultCamMarker;
		AudioController.Instance.PlaySound3D(closeSoundId, MixerGroup.ExplorationSFX, base.transform.position);
		anim.Play("close", 0, 0f);
		drawerOpen = false;
	}

	private void OnButtonPressed(MainInputInteractable interactable)
	{
		if (!(interactable == button))
		{
			return;
		}
		// The press_fail animation plays on every press, whether or not the answer is correct.
		button.GetComponentInChildren<Animator>().Play("press_fail", 0, 0f);
		int damage = SliderPuzzleCalculator.CalculateDamage(sliderTracks);
		// 5 is full marks on the x/5 display, and the event is saved before the reveal coroutine
		// starts.
		if (damage >= 5)
		{
			StoryEventsData.SetEventCompleted(completedEvent);
			StartCoroutine(ShowCorrectSolution());
		}
		else
		{
			StartCoroutine(ShowIncorrectSolution(damage));
		}
	}

	private IEnumerator ShowCorrectSolution()
	{
		// Input stays locked for the whole reveal and is released just before the drawer opens.
		SetSlidersAndBellEnabled(interactionEnabled: false);
		SetInputLocked(locked: true);
		yield return ShowSlotsAttacking();
		for (int i = 0; i < 5; i++)
		{
			ShowDamage(i + 1);
			yield return new WaitForSeconds(0.05f);
		}
		yield return new WaitForSeconds(0.15f);
		SetInputLocked(locked: false);
		UnlockDrawerAnimation();
		SetMarkingsShown(shown: false);
		// Zooms again now that the open-drawer markers are set.
		SetZoomed(zoomed: true, toAnotherZoom: false, ZOOM_DURATION);
	}

	private IEnumerator ShowIncorrectSolution(int damage)
	{
		SetInputLocked(locked: true);
		SetSlidersAndBellEnabled(interactionEnabled: false);
		yield return ShowSlotsAttacking();
		FlashScalesIncorrect();
		// Counts up from 1 to damage with a rising tick pitch; for damage 3 it shows 1, 2, 3.
		for (int i = 0; i < damage; i++)
		{
			ShowDamage(i + 1);
			yield return new WaitForSeconds(0.05f);
		}
		AudioController.Instance.PlaySound3D("wardrobe_slider", MixerGroup.ExplorationSFX, base.transform.position);
		foreach (SliderPuzzleTrack sliderTrack in sliderTracks)
		{
			sliderTrack.WiggleSliders();
		}
		yield return new WaitForSeconds(0.8f);
		// Counts back down to 0 inclusive; for damage 3 it shows 3, 2, 1, 0.
		for (int j = damage; j >= 0; j--)
		{
			ShowDamage(j);
			yield return new WaitForSeconds(0.05f);
		}
		SetInputLocked(locked: false);
		SetSlidersAndBellEnabled(interactionEnabled: true);
		// Restarting the glow cancels the ping-pong flash left running by FlashScalesIncorrect.
		ShowScalesGlowing(glowing: true);
		ShowDamage(0, playSound: false);
	}

	private void SetInputLocked(bool locked)
	{
		Singleton<ViewManager>.Instance.Controller.LockState = ((!locked) ? ViewLockState.Unlocked : ViewLockState.Locked);
		Singleton<InteractionCursor>.Instance.InteractionDisabled = locked;
		base.enabled = !locked;
	}

	private void ShowDamage(int damage, bool playSound = true)
	{
		// The size tag shrinks the /5 part in TextMeshPro; damage 3 reads as 3/5.
		damageText.text = damage + "<size=8>/5";
		if (playSound)
		{
			// Pitch rises by 0.1 per point: damage 0 plays at 0.8 and damage 5 at 1.3.
			AudioController.Instance.PlaySound3D(damageTickSoundId, MixerGroup.ExplorationSFX, base.transform.position, 1f, 0f, new AudioParams.Pitch(0.8f + (float)damage * 0.1f));
		}
	}

	private IEnumerator ShowSlotsAttacking()
	{
		foreach (SliderPuzzleTrack track in sliderTracks)
		{
			// Tracks attack one after another, each waiting for the previous one to finish, with
			// the pitch rising by track index.
			yield return track.ShowAttack();
			AudioController.Instance.PlaySound3D("wardrobe_slider", MixerGroup.ExplorationSFX, base.transform.position, 1f, 0f, new AudioParams.Pitch(0.8f + 0.1f * (float)sliderTracks.IndexOf(track)));
		}
	}

	private IEnumerator GooHintSequence()
	{
		base.enabled = false;
		yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent(gooHintDialogueId, TextDisplayer.MessageAdvanceMode.Input);
		base.enabled = true;
	}

	private bool EventCompleted()
	{
		return StoryEventsData.EventCompleted(completedEvent);
	}

	private void SetMarkingsShown(bool shown, bool immediate = false)
	{
		foreach (HighlightedInteractable slotMarking in slotMarkings)
		{
			slotMarking.SetShown(shown, immediate);
		}
		if (toggleSliderEmission)
		{
			foreach (SliderPuzzleTrack sliderTrack in sliderTracks)
			{
				foreach (SliderPuzzleSlider slider in sliderTrack.Sliders)
				{
					if (slider != null)
					{
						(slider as WardrobeSlider).ToggleEmission(shown, immediate);
					}
				}
			}
		}
		ShowScalesGlowing(shown, immediate);
		if (!shown)
		{
			// Only the hide path changes the button's state.
			button.ShowState(HighlightedInteractable.State.NonInteractable, immediate: false, 0.15f);
		}
	}

	private void SetContentsEnabled(bool contentsEnabled)
	{
		foreach (MainInputInteractable drawerContent in drawerContents)
		{
			if (drawerContent != null)
			{
				drawerContent.SetEnabled(contentsEnabled);
			}
		}
	}

	private void FlashScalesIncorrect()
	{
		// Running tweens on both materials are cancelled first, so the ping-pong starts from the
		// dark colour.
		Tween.Cancel(scalesIcon.material.GetInstanceID());
		Tween.Cancel(damageText.fontMaterial.GetInstanceID());
		scalesIcon.material.SetColor("_Color", scalesColorDark);
		damageText.fontMaterial.SetColor("_FaceColor", scalesColorDark);
		Tween.ShaderColor(scalesIcon.material, "_Color", scalesColorIncorrect, 0.1f, 0f, Tween.EaseInOut, Tween.LoopType.PingPong);
		Tween.ShaderColor(damageText.fontMaterial, "_FaceColor", scalesColorIncorrect, 0.1f, 0f, Tween.EaseInOut, Tween.LoopType.PingPong);
	}

	private void ShowScalesGlowing(bool glowing, bool immediate = false)
	{
		if (glowing)
		{
			Tween.Cancel(scalesIcon.material.GetInstanceID());
			scalesIcon.material.SetColor("_Color", scalesColorDark);
			Tween.ShaderColor(scalesIcon.material, "_Color", scalesColorBright, 1f, 0f, Tween.EaseInOut, Tween.LoopType.PingPong);
			Tween.Cancel(damageText.fontMaterial.GetInstanceID());
			damageText.fontMaterial.SetColor("_FaceColor", scalesColorDark);
			Tween.ShaderColor(damageText.fontMaterial, "_FaceColor", scalesColorBright, 1f, 0f, Tween.EaseInOut, Tween.LoopType.PingPong);
		}
		else if (immediate)
		{
			// The immediate hide sets black with no tween, as used at Start.
			scalesIcon.material.SetColor("_Color", Color.black);
			damageText.fontMaterial.SetColor("_FaceColor", Color.black);
		}
		else
		{
			Tween.ShaderColor(scalesIcon.material, "_Color", Color.black, 0.25f, 0f, Tween.EaseInOut, Tween.LoopType.None);
			Tween.ShaderColor(damageText.fontMaterial, "_FaceColor", Color.black, 0.25f, 0f, Tween.EaseInOut, Tween.LoopType.None);
		}
	}

	protected override void OnZoomChanged(bool zoomedIn)
	{
		// Sliders and bell work only while zoomed in with the drawer shut, so an open drawer can't
		// be submitted again.
		SetSlidersAndBellEnabled(zoomedIn && !drawerOpen);
		SetMarkingsShown(zoomedIn);
		if (!zoomedIn)
		{
			if (drawerOpen)
			{
				// Leaving zoom closes the drawer, so opening it again takes another correct bell
				// press.
				SetContentsEnabled(contentsEnabled: false);
				CloseDrawerAnimation();
			}
			ShowDamage(0, playSound: false);
		}
		// The hint plays only on an unsolved drawer that has a dialogue id, after the goo bottle
		// has been found and introduced.
		if (zoomedIn && !EventCompleted() && !string.IsNullOrEmpty(gooHintDialogueId) && !StoryEventsData.EventCompleted(completedEvent) && StoryEventsData.EventCompleted(StoryEvent.GooBottleFound) && GooBottleDialogueInteractable.Introduced)
		{
			StartCoroutine(GooHintSequence());
		}
	}
}
