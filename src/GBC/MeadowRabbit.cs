/*
 * Moves a rabbit between four holes while the nature temple save says the player is in the meadow
 * room. On any update with no trip running, PickNewHoles finds the route marker nearest the
 * player, maps it to a pair of holes and starts HopBetweenHoles. That trip emerges from one hole,
 * hops straight toward the other, dives in and waits a second. The hoppingBetweenHoles flag allows
 * only one trip at a time, and lastDestination links one trip to the next.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using Pixelplacement;
using UnityEngine;

namespace GBC
{
    public class MeadowRabbit : ManagedBehaviour
    {
		[SerializeField]
		private Transform meadowRoom;

		[SerializeField]
		private Animator anim;

		[SerializeField]
		private List<Transform> routeMarkers;

		[SerializeField]
		private Transform holeTopLeft;

		[SerializeField]
		private Transform holeTopRight;

		[SerializeField]
		private Transform holeBottomLeft;

		[SerializeField]
		private Transform holeBottomRight;

		/// <summary>
		/// Hole the rabbit last dived into; null before the first trip, in which case PickNewHoles
		/// goes from the pair's first hole to its second.
		/// </summary>
		private Transform lastDestination;

		/// <summary>
		/// Distance covered by each hop and by the emerge hop.
		/// </summary>
		private const float HOP_LENGTH = 0.2f;
		/// <summary>
		/// Hopping stops once the rabbit is within this distance of the target hole; HopIntoHole
		/// then covers the rest.
		/// </summary>
		private const float HOLE_DIVE_LENGTH = 0.3f;
		private const float HOP_DURATION = 0.42f;

		private bool hoppingBetweenHoles;

		public override void ManagedUpdate()
		{
			if (SaveData.Data.GetTempleData(CardTemple.Nature).roomId == meadowRoom.gameObject.name && !hoppingBetweenHoles)
			{
				PickNewHoles();
			}
		}

		private void PickNewHoles()
		{
			Vector2 playerPosition = Singleton<PlayerMovementController>.Instance.transform.position;
			float minDist = float.MaxValue;
			Transform rabbitNearestRouteMarker = routeMarkers[0];
			// Strict less-than means a tie keeps the earlier marker in the list.
			foreach (Transform routeMarker in routeMarkers)
			{
				float dist = Vector2.Distance(playerPosition, routeMarker.position);
				if (dist < minDist)
				{
					minDist = dist;
					rabbitNearestRouteMarker = routeMarker;
				}
			}

			Transform hole1;
			Transform hole2;
			// Markers 0 to 2 each map to their own pair of holes; any other marker takes the final
			// branch.
			if (rabbitNearestRouteMarker == routeMarkers[0])
			{
				hole1 = holeBottomRight;
				hole2 = holeBottomLeft;
			}
			else if (rabbitNearestRouteMarker == routeMarkers[1])
			{
				hole1 = holeTopLeft;
				hole2 = holeBottomLeft;
			}
			else if (rabbitNearestRouteMarker == routeMarkers[2])
			{
				hole1 = holeTopLeft;
				hole2 = holeTopRight;
			}
			else
			{
				hole1 = holeTopRight;
				hole2 = holeBottomRight;
			}
			// Example: nearest marker 1 gives topLeft and bottomLeft; if the rabbit last entered
			// bottomLeft it now goes bottomLeft to topLeft, otherwise topLeft to bottomLeft.
			Transform nextDestination = hole2 == lastDestination ? hole1 : hole2;
			Transform lastHole = hole2 == lastDestination ? hole2 : hole1;

			StartCoroutine(HopBetweenHoles(lastHole, nextDestination));
		}

		private IEnumerator HopBetweenHoles(Transform hole1, Transform hole2)
		{
			hoppingBetweenHoles = true;
			lastDestination = hole2;

			// A horizontal scale of -1 mirrors the sprite when the target hole lies to the left.
			bool faceLeft = hole1.position.x > hole2.position.x;
			transform.localScale = new Vector2(faceLeft ? -1 : 1, 1);

			// The direction is fixed for the whole trip, so the rabbit moves in a straight line.
			Vector2 direction = (hole2.position - hole1.position).normalized;
			yield return HopOutOfHole(hole1, direction);

			// Example: holes 1.0 apart; the emerge hop leaves 0.8, then hops leave 0.6, 0.4 and
			// 0.2, so three hops run before the dive.
			while (Vector2.Distance(hole2.position, transform.position) > HOLE_DIVE_LENGTH)
			{
				yield return Hop(direction);
			}

			yield return HopIntoHole(hole2);
			// The flag clears only after this pause, so the next ManagedUpdate starts a new trip a
			// second after the dive.
			yield return new WaitForSeconds(1f);
			hoppingBetweenHoles = false;
		}

		private IEnumerator Hop(Vector2 normalizedDirection)
		{
			yield return new WaitForSeconds(0.25f);
			AudioController.Instance.PlaySound2D("plainBlip4", MixerGroup.None, 0.25f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Small));

			anim.Play("hop", 0, 0f);
			Tween.Position(transform, (Vector3)((Vector2)transform.position + normalizedDirection * HOP_LENGTH), HOP_DURATION, 0f);
			// Waiting the full tween time lets each hop finish before the distance check in
			// HopBetweenHoles runs again.
			yield return new WaitForSeconds(HOP_DURATION);
			AudioController.Instance.PlaySound2D("crunch_blip", MixerGroup.None, 0.25f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Small));
		}

		private IEnumerator HopOutOfHole(Transform hole, Vector2 normalizedDirection)
		{
			// The rabbit is parented to the starting hole and snapped to its centre before the
			// emerge animation.
			transform.parent = hole;
			transform.position = hole.position;

			anim.Play("emerge", 0, 0f);
			yield return new WaitForSeconds(0.5f);

			AudioController.Instance.PlaySound2D("plainBlip4", MixerGroup.None, 0.25f, 0f, new AudioParams.Pitch(1.1f));
			Tween.Position(transform, (Vector3)((Vector2)transform.position + normalizedDirection * HOP_LENGTH), HOP_DURATION, 0f);
			yield return new WaitForSeconds(HOP_DURATION);

			transform.parent = null;
			yield return new WaitForSeconds(0.25f);
		}

		private IEnumerator HopIntoHole(Transform hole)
		{
			// Parents to the destination hole and tweens to its centre over 0.33 seconds,
			// finishing the distance the hops left.
			transform.parent = hole;
			yield return new WaitForSeconds(0.25f);

			anim.Play("hide", 0, 0f);
			Tween.Position(transform, hole.position, 0.33f, 0f);
			yield return new WaitForSeconds(0.33f);

			AudioController.Instance.PlaySound2D("crunch_short#1", MixerGroup.None, 0.25f);
		}
    }
}
