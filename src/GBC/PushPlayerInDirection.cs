/*
 * Calling PushPlayer runs the player's AutoMove with a set offset, 0.25 along positive x by
 * default.
 */
using UnityEngine;

namespace GBC
{
    public class PushPlayerInDirection : ManagedBehaviour
    {
		[SerializeField]
		private Vector2 pushAmount = new Vector2(0.25f, 0f);

		public void PushPlayer()
		{
			StartCoroutine(Singleton<PlayerMovementController>.Instance.AutoMove(pushAmount));
		}
    }
}
