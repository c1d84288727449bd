/*
 * Map marker whose show and hide animations drive whether its animated child is active. It walks
 * to a point in evenly sized steps. MoveToPoint first turns the marker toward the target on the
 * ground plane. It then splits the distance into equal steps of about one unit, tweening and
 * animating each one in turn. Subclasses can react to showing and hiding through OnShownChanged.
 */
using System.Collections;
using UnityEngine;
using Pixelplacement;

namespace DiskCardGame
{
	public class AnimatedGameMapMarker : ManagedBehaviour
	{
		public Animator Anim
		{
			get
			{
				return this.anim;
			}
		}

		protected bool Hidden { get; private set; }

		public void Show()
		{
			this.anim.gameObject.SetActive(true);
			this.anim.Play("show", 0, 0f);
			this.OnShownChanged(true);
			this.Hidden = false;
		}

		public void Hide(bool immediate = false)
		{
			// When immediate, the hide clip starts at its end, and the child is switched off at
			// once instead of after 0.5 s.
			this.anim.Play("hide", 0, immediate ? 1f : 0f);
			CustomCoroutine.WaitThenExecute(immediate ? 0f : 0.5f, delegate()
			{
				this.anim.gameObject.SetActive(false);
			}, false);
			this.OnShownChanged(false);
			this.Hidden = true;
		}

		public void TurnToFacePoint(Vector3 point, float time)
		{
			// An inactive marker skips the turn entirely.
			if (!base.gameObject.activeSelf)
			{
				return;
			}
			// LookAt is used only to work out the target rotation. The original rotation is put
			// back so the tween can start from it.
			Quaternion rotation = base.transform.rotation;
			base.transform.LookAt(point);
			Quaternion rotation2 = base.transform.rotation;
			// Only yaw is kept, so the marker turns about the vertical axis without tilting.
			rotation2.eulerAngles = new Vector3(0f, rotation2.eulerAngles.y, 0f);
			base.transform.rotation = rotation;
			Tween.Rotation(base.transform, rotation2, time, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
		}

		public void SetPosition(Vector3 pos)
		{
			// Height stays the same; only x and z are taken from the given point.
			base.transform.position = new Vector3(pos.x, base.transform.position.y, pos.z);
		}

		public virtual IEnumerator MoveToPoint(Vector3 point, bool facePoint = true)
		{
			this.TurnToFacePoint(point, 0.25f);
			Vector2 currentPos = CustomMath.ConvertToXZ(base.transform.position);
			Vector2 targetPos = CustomMath.ConvertToXZ(point);
			float distance = Vector2.Distance(currentPos, targetPos);
			// Always at least one step. For a distance of 2.5 this gives 3 steps, and each is 1 +
			// (2.5 - 3) / 3, about 0.833 long, adding up to exactly 2.5.
			int numFullSteps = Mathf.FloorToInt(distance / 1f) + 1;
			float extraLengthPerStep = (distance - (float)numFullSteps * 1f) / (float)numFullSteps;
			float stepLength = extraLengthPerStep + 1f;
			Vector2 dir = (targetPos - currentPos).normalized;
			for (int i = 0; i < numFullSteps; i++)
			{
				// Each step starts from where the transform is now, so the steps build up from the
				// actual position.
				currentPos = CustomMath.ConvertToXZ(base.transform.position);
				Vector2 nextPos = currentPos + stepLength * dir;
				Vector3 stepTarget = new Vector3(nextPos.x, base.transform.position.y, nextPos.y);
				// 4/3 is the 0.4 s base step animation length divided by the 0.3 s step time, so
				// the clip fits one tween.
				this.anim.speed = 1f + 1f / 3f;
				this.anim.Play("do move", 0, 0f);
				Tween.Position(base.transform, stepTarget, 0.3f, 0f, null, Tween.LoopType.None, null, null, true);
				// The wait equals the 0.3 s step time plus the 0.05 s pause.
				yield return new WaitForSeconds(0.35000002f);
			}
			yield break;
		}

		protected virtual void OnShownChanged(bool shown)
		{
		}

		[SerializeField]
		protected Animator anim;

		private const float FULL_STEP_LENGTH = 1f;

		private const float STEP_TIME = 0.3f;

		private const float STEP_PAUSE_TIME = 0.05f;

		private const float BASE_STEP_ANIM_LENGTH = 0.4f;
	}
}
