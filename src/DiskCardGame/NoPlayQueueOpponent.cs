/*
 * Part1Opponent variant that plays its cards the moment they are queued, so the player never sees
 * a waiting queue. It queues without a tween, then immediately plays the queue, and its pre-play
 * visualization does nothing.
 */
using System.Collections;

namespace DiskCardGame
{
	public class NoPlayQueueOpponent : Part1Opponent
	{
		public override bool QueueFirstCardBeforePlayer
		{
			get
			{
				return false;
			}
		}

		public override IEnumerator QueueNewCards(bool doTween = true, bool changeView = true)
		{
			// doTween is forced to false whatever the caller passes, then PlayCardsInQueue moves
			// the cards onto the board at once.
			yield return base.QueueNewCards(false, changeView);
			yield return PlayCardsInQueue(0.4f);
			yield break;
		}

		protected override IEnumerator VisualizePrePlayQueuedCards()
		{
			yield break;
		}
	}
}
