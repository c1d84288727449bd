/*
 * Base behaviour for a table item. It holds its ItemData, plays its animator's trigger, enter and
 * exit states, and plays the pickup, placed and examine sounds named in the data, skipping them
 * when no data is set.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame;

public class Item : ManagedBehaviour
{
	private bool enteredImmediate;

	public ItemData Data { get; set; }

	/// <summary>
	/// Looked up again on every access rather than cached.
	/// </summary>
	public Animator Anim => GetComponentInChildren<Animator>();

	public virtual void SetData(ItemData data)
	{
		Data = data;
	}

	public virtual void ShowHighlighted(bool highlighted, bool immediate = false)
	{
	}

	public virtual IEnumerator ShowActivation()
	{
		Anim.Play("trigger", 0, 0f);
		yield return new WaitForSeconds(0.05f);
	}

	/// <summary>
	/// An immediate enter jumps to the animation's end (normalized time 1) and skips the placed
	/// sound; otherwise the placed sound plays 0.1 s in.
	/// </summary>
	public void PlayEnterAnimation(bool immediate = false)
	{
		enteredImmediate = immediate;
		Anim.Play("enter", 0, immediate ? 1f : 0f);
		if (!immediate)
		{
			CustomCoroutine.WaitThenExecute(0.1f, OnImpactKeyframe);
		}
	}

	public void PlayExitAnimation()
	{
		Anim.Play("exit", 0, 0f);
		PlayPickUpSound();
	}

	public void PlayExamineSound()
	{
		if (Data != null)
		{
			AudioController.Instance.PlaySound3D(Data.examineSoundId, MixerGroup.TableObjectsSFX, transform.position, 0.6f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.VerySmall), null, new AudioParams.Randomization(randomizePlayhead: true));
		}
	}

	public void PlayPickUpSound()
	{
		if (Data != null)
		{
			AudioController.Instance.PlaySound3D(Data.pickupSoundId, MixerGroup.TableObjectsSFX, transform.position, 1f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.VerySmall), null, new AudioParams.Randomization(randomizePlayhead: true));
		}
	}

	public void PlayPlacedSound()
	{
		if (Data != null)
		{
			AudioController.Instance.PlaySound3D(Data.placedSoundId, MixerGroup.TableObjectsSFX, transform.position, 1f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.VerySmall), null, new AudioParams.Randomization(randomizePlayhead: true));
		}
	}

	private void OnImpactKeyframe()
	{
		// Checked again because an immediate enter may have started during the 0.1 s wait.
		if (!enteredImmediate)
		{
			PlayPlacedSound();
		}
	}
}
