/*
 * Two serialized cards act as one pickup target. They start disabled, receive their data together,
 * fan out side by side, and leave the board one after the other.
 */
using Pixelplacement;
using System;
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
	public class SelectableCardPair : MainInputInteractable
	{
		public override CursorType CursorType
		{
			get
			{
				return CursorType.Pickup;
			}
		}

		public SelectableCard LeftCard
		{
			get
			{
				return this.leftCard;
			}
		}

		public SelectableCard RightCard
		{
			get
			{
				return this.rightCard;
			}
		}

		private void Start()
		{
			this.leftCard.SetEnabled(false);
			this.rightCard.SetEnabled(false);
		}

		public void SetCardInfos(CardInfo leftInfo, CardInfo rightInfo)
		{
			this.leftCard.SetInfo(leftInfo);
			this.rightCard.SetInfo(rightInfo);
		}

		public void SpreadCards(float tweenDuration)
		{
			Tween.LocalRotation(this.leftCard.transform, Quaternion.identity, tweenDuration, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
			Tween.LocalRotation(this.rightCard.transform, Quaternion.identity, tweenDuration, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
			// Both cards ease back to zero rotation and to 0.62 units on either side of the pair's
			// centre, and the Vector2 becomes a Vector3 with a z of 0.
			Tween.LocalPosition(this.leftCard.transform, new Vector2(-0.62f, 0f), tweenDuration, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
			Tween.LocalPosition(this.rightCard.transform, new Vector2(0.62f, 0f), tweenDuration, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
		}

		public IEnumerator CleanUp(float tweenDuration, Vector3 flyoffOffset)
		{
			this.leftCard.ExitBoard(tweenDuration, flyoffOffset);
			yield return new WaitForSeconds(0.05f);
			this.rightCard.ExitBoard(tweenDuration, flyoffOffset);
			// The pair is destroyed tweenDuration after the right card starts leaving, which is
			// 0.05 seconds after the left card started.
			UnityEngine.Object.Destroy(base.gameObject, tweenDuration);
			yield break;
		}

		[SerializeField]
		private SelectableCard leftCard;

		[SerializeField]
		private SelectableCard rightCard;
	}
}
