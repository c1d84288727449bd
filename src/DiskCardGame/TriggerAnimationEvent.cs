/*
 * Plays a named animator state from its start once, then destroys the animator's GameObject after
 * timeToDestroy seconds. Later calls do nothing because playedAnimation stays set.
 */
using System;
using UnityEngine;

namespace DiskCardGame
{
	public class TriggerAnimationEvent : ManagedBehaviour
	{
		[SerializeField]
		private Animator anim;

		[SerializeField]
		private string animationName;

		[SerializeField]
		private float timeToDestroy;

		private bool playedAnimation;

		public void PlayAnimation()
		{
			if (!playedAnimation)
			{
				playedAnimation = true;
				anim.Play(animationName, 0, 0f);
				UnityEngine.Object.Destroy(anim.gameObject, timeToDestroy);
			}
		}
	}
}
