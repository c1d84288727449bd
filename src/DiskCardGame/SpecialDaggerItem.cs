/*
 * Plays the special dagger sequence and applies its lasting results. It darkens the screen with
 * the eyelid mask and plays a stabbing animation. That animation calls OnStabKeyframe on each
 * keyframe to shake the camera, flash red and add blur. It then muffles the music and plays a
 * damage sequence of 4 using an eyeball weight. Finally it marks the run's eye as missing, records
 * the story event and queues a choose-eyeball node for after the battle.
 */
using System;
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
	public class SpecialDaggerItem : ConsumableItem
	{
		public override IEnumerator ActivateSequence()
		{
			this.PlayExitAnimation();
			// The mask is raised to 0.6 before the stab animation and dropped back to 0 after the
			// 3.1 s wait.
			Singleton<UIManager>.Instance.Effects.GetEffect<EyelidMaskEffect>().SetIntensity(0.6f, 1f);
			yield return new WaitForSeconds(0.5f);
			Singleton<FirstPersonController>.Instance.AnimController.PlayOneShotAnimation("SpecialDaggerAnimation", new Action<int>(this.OnStabKeyframe));
			yield return new WaitForSeconds(1.9f);
			// Drops the music lowpass to 50 for the muffled effect; it is raised to 5000 over 5 s
			// after the damage sequence.
			AudioController.Instance.FadeBGMMixerParam("BGMLowpassFreq", 50f, 0.1f);
			AudioController.Instance.PlaySound2D("consumable_specialdagger_use", MixerGroup.None, 0.5f, 0f, null, null, null, null, false);
			yield return new WaitForSeconds(3.1f);
			Singleton<UIManager>.Instance.Effects.GetEffect<EyelidMaskEffect>().SetIntensity(0f, 1f);
			yield return Singleton<LifeManager>.Instance.ShowDamageSequence(4, 1, false, 0.25f, ResourceBank.Get<GameObject>("Prefabs/Environment/ScaleWeights/Weight_Eyeball"), 3f);
			AudioController.Instance.FadeBGMMixerParam("BGMLowpassFreq", 5000f, 5f);
			RunState.Run.eyeState = EyeballState.Missing;
			StoryEventsData.SetEventCompleted(StoryEvent.SpecialDaggerUsed, false, true);
			// The eyeball choice is queued as the special node shown after the battle ends.
			Singleton<TurnManager>.Instance.PostBattleSpecialNode = new ChooseEyeballNodeData();
			yield break;
		}

		private void OnStabKeyframe(int keyframeIndex)
		{
			Singleton<CameraEffects>.Instance.Shake(0.05f, 0.25f);
			// Keyframes 0 to 3 each open the eyelid mask and flash red with more blur each time.
			// Index 0 gives a blur of 2 and index 3 gives 8.
			if (keyframeIndex < 4)
			{
				Singleton<UIManager>.Instance.Effects.GetEffect<EyelidMaskEffect>().SetIntensity(0f, 0.1f);
				// Runs on the ItemsManager instance rather than on this item.
				Singleton<ItemsManager>.Instance.StartCoroutine(this.FlashRedAndBlur(keyframeIndex + 1));
				return;
			}
			// The fifth and later keyframes half-close the mask, turn on the lost-eye effect and
			// ease the blur to 1 over 3 s.
			Singleton<UIManager>.Instance.Effects.GetEffect<EyelidMaskEffect>().SetIntensity(0.5f, 0.1f);
			Singleton<UIManager>.Instance.Effects.GetEffect<LostEyeEffect>().SetIntensity(1f, 0f);
			Singleton<CameraEffects>.Instance.TweenBlur(1f, 3f);
		}

		private IEnumerator FlashRedAndBlur(int blurAmount)
		{
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetColor(GameColors.Instance.darkRed);
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(1f, 50f);
			yield return new WaitForSeconds(0.1f);
			// Blur is twice the amount passed in, set after a 0.1 s red flash that then fades out.
			Singleton<CameraEffects>.Instance.TweenBlur((float)blurAmount * 2f, 0f);
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(0f, 10f);
			yield break;
		}
	}
}
