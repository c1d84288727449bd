/*
 * Each crank plays a sound and shakes and spins the crank. Until the telegrapher is defeated, it
 * also blocks node input and the view, then checks the temple satellite. With the satellite on,
 * the boss activates and its intro sequence runs; otherwise the boss jitters and input is given
 * back.
 */
using System.Collections;
using UnityEngine;
using Pixelplacement;

namespace DiskCardGame
{
	public class HoloMapTelegrapherArmCrank : ManagedBehaviour
	{
		[SerializeField] private Transform crank;
		[SerializeField] private HoloMapBossNode bossNode;
		[SerializeField] private Animator bossAnim;

		/// <summary>
		/// Stored once, so every shake centres on the rest position and not on an offset left by an
		/// earlier shake.
		/// </summary>
		private Vector3 originalCrankPos;

		private void Start()
		{
			originalCrankPos = crank.localPosition;
		}

		public void OnHandleCranked()
		{
			base.StartCoroutine(CrankSequence());
		}

		private IEnumerator CrankSequence()
		{
			AudioController.Instance.PlaySound2D("holomap_node_selected", MixerGroup.TableObjectsSFX, 0.5f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.VerySmall), null, new AudioParams.Randomization(true));
			Tween.Shake(crank, originalCrankPos, new Vector3(0.005f, 0.005f, 0.005f), 0.15f, 0f);
			Tween.Rotate(crank, new Vector3(0f, 0f, 360f), Space.Self, 0.3f, 0f, Tween.EaseOut);

			if (!StoryEventsData.EventCompleted(StoryEvent.TelegrapherDefeated))
			{
				// Input and the first-person transition are blocked before either branch starts,
				// so the player can't act during the short waits.
				Singleton<MapNodeManager>.Instance.SetAllNodesInteractable(false);
				Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
				(Singleton<GameFlowManager>.Instance as Part3GameFlowManager).DisableTransitionToFirstPerson = true;

				if (StoryEventsData.EventCompleted(StoryEvent.HoloTechTempleSatelliteActivated))
				{
					yield return new WaitForSeconds(0.1f);

					bossAnim.Play("activate", 0, 0f);

					yield return new WaitForSeconds(0.1f);

					Singleton<HoloMapAreaManager>.Instance.CurrentArea.HideDirectionNodes();

					// This branch waits for the whole intro and does not turn node interaction or
					// the view lock back on here.
					yield return this.bossNode.BossIntroSequence();
				}
				else
				{
					yield return new WaitForSeconds(0.05f);

					bossAnim.Play("jitter", 0, 0f);

					Singleton<MapNodeManager>.Instance.SetAllNodesInteractable(true);
					Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
				}

				(Singleton<GameFlowManager>.Instance as Part3GameFlowManager).DisableTransitionToFirstPerson = false;
			}
		}
	}
}
