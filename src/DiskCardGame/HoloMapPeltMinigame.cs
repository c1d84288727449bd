/*
 * A trap minigame on the holo map. Animation keyframes mark when the rabbit is within reach of the
 * trap. Pressing the trap snaps it shut: if the rabbit is in reach, a splash plays, the reward
 * node flies out from the rabbit's position and the trap is marked complete. Otherwise the trap
 * reopens after 0.3s. Start rebuilds the finished state from the trap's completion, and hides the
 * reward if it has already been taken.
 */
using System.Collections;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
	public class HoloMapPeltMinigame : ManagedBehaviour
	{
		private void Start()
		{
			// The reward node appears only once the trap is complete. If the reward has also been
			// completed, it is hidden immediately.
			this.rewardNode.gameObject.SetActive(this.trapInteractable.Completed);
			if (this.trapInteractable.Completed)
			{
				this.rabbitAnim.gameObject.SetActive(false);
				// Normalized time 1 jumps straight to the end of the shut pose, with no animation.
				this.trapAnim.Play("shut", 0, 1f);
				if (this.rewardNode.Completed)
				{
					this.rewardNode.SetHidden(true, true);
				}
			}
		}

		public void RabbitInRangeKeyframe()
		{
			this.rabbitTrappable = true;
		}

		public void RabbitOutOfRangeKeyframe()
		{
			this.rabbitTrappable = false;
		}

		public void OnTrapPressed()
		{
			// trapShut blocks new presses while the sequence runs. After a catch it stays true, so
			// the trap cannot be used again.
			if (!this.trapShut)
			{
				AudioController.Instance.PlaySound2D("holomap_node_selected", MixerGroup.TableObjectsSFX, 1f, 0f, null, null, null, null, false);
				base.StartCoroutine(this.TrapShutSequence());
			}
		}

		private IEnumerator TrapShutSequence()
		{
			this.trapShut = true;
			this.trapAnim.Play("shut", 0, 0f);
			this.trapInteractable.SetEnabled(false);
			// A small hop, up 0.5 units over 0.1s and back down over the next 0.1s.
			Tween.LocalPosition(this.trapAnim.transform, Vector3.up * 0.5f, 0.1f, 0f, Tween.EaseOut, Tween.LoopType.None, null, null, true);
			Tween.LocalPosition(this.trapAnim.transform, Vector3.zero, 0.1f, 0.1f, Tween.EaseOut, Tween.LoopType.None, null, null, true);
			// The first part of the coroutine runs during the press itself, so this check uses the
			// rabbit's reach at the moment of the press.
			if (this.rabbitTrappable)
			{
				AudioController.Instance.PlaySound2D("holomap_encounter_select", MixerGroup.TableObjectsSFX, 1f, 0f, null, null, null, null, false);
				this.rabbitAnim.gameObject.SetActive(false);
				this.splashAnim.SetActive(true);
				this.splashAnim.transform.position = this.rabbitAnim.transform.position;
				this.trapInteractable.CursorExit();
				this.rewardNode.PlaySpawnAnimation(this.rabbitAnim.transform.position, this.rewardNode.transform.position);
				this.trapInteractable.SetCompleted();
			}
			else
			{
				// On a miss, the trap reopens after 0.2s and becomes usable again 0.1s later.
				yield return new WaitForSeconds(0.2f);
				this.trapAnim.Play("open", 0, 0f);
				yield return new WaitForSeconds(0.1f);
				this.trapInteractable.SetEnabled(true);
				this.trapShut = false;
			}
			yield break;
		}

		[SerializeField]
		private HoloMapNode rewardNode;

		[SerializeField]
		private Animator trapAnim;

		[SerializeField]
		private Animator rabbitAnim;

		[SerializeField]
		private GameObject splashAnim;

		[SerializeField]
		private HoloMapGenericInteractable trapInteractable;

		private bool rabbitTrappable;

		private bool trapShut;
	}
}
