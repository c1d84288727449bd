/*
 * Shows damage on a pixel balance scale. Each damage point adds one weight to the player or
 * opponent side, then refreshes the number sprites, the scale tilt and the track marker with a
 * sound, 0.25 s apart. ClearDamage resets both sides to zero and shakes the scale around the
 * position recorded in Awake.
 */
using System.Collections;
using DiskCardGame;
using Pixelplacement;
using UnityEngine;

namespace GBC
{
	public class PixelScales : DiskCardGame.Scales
	{
		[SerializeField]
		private Transform trackMarker;

		[SerializeField]
		private SpriteRenderer playerWeightCount;

		[SerializeField]
		private SpriteRenderer opponentWeightCount;

		[SerializeField]
		private Transform rotator;

		[SerializeField]
		private Transform leftBowl;

		[SerializeField]
		private Transform rightBowl;

		[SerializeField]
		private Transform leftBowlMarker;

		[SerializeField]
		private Transform rightBowlMarker;

		private const float ROTATION_INCREMENT = 4f;

		private const float TRACK_SPACING = 0.09f;

		private Vector2 defaultPosition;

		private void Awake()
		{
			defaultPosition = base.transform.localPosition;
		}

		public void Shake()
		{
			// Shakes horizontally around the position stored in Awake, so repeated shakes never
			// drift.
			Tween.Shake(base.transform, defaultPosition, new Vector2(0.035f, 0f), 0.25f);
		}

		public override IEnumerator AddDamage(int damage, int numWeights, bool toPlayer, GameObject alternatePrefab)
		{
			for (int i = 0; i < damage; i++)
			{
				if (toPlayer)
				{
					playerWeight++;
				}
				else
				{
					opponentWeight++;
				}
				// Pitch follows LifeManager's Balance, 0.05 per point up or down from 1.0.
				AudioController.Instance.PlaySound2D("crunch_short#1", MixerGroup.None, 0.35f, 0f, new AudioParams.Pitch(1f + (float)Singleton<LifeManager>.Instance.Balance * 0.05f));
				UpdateWeightSprites();
				UpdateScaleRotation();
				yield return new WaitForSeconds(0.25f);
			}
		}

		public override IEnumerator ClearDamage()
		{
			yield return new WaitForSeconds(0.1f);
			playerWeight = (opponentWeight = 0);
			UpdateWeightSprites();
			UpdateScaleRotation();
			Shake();
			AudioController.Instance.PlaySound2D("crunch_short#1", MixerGroup.None, 0.35f, 0f, new AudioParams.Pitch(1f + (float)Singleton<LifeManager>.Instance.Balance * 0.05f));
			yield return new WaitForSeconds(0.25f);
		}

		private void UpdateWeightSprites()
		{
			playerWeightCount.sprite = PixelResourcesManager.GetNumberSprite(playerWeight);
			opponentWeightCount.sprite = PixelResourcesManager.GetNumberSprite(opponentWeight);
		}

		private void UpdateScaleRotation()
		{
			// The difference is clamped to ±5, so player 7 against opponent 1 gives 5: a 20 degree
			// tilt and a track marker x of -0.45.
			int weightDifference = Mathf.Clamp(playerWeight - opponentWeight, -5, 5);
			rotator.eulerAngles = new Vector3(0f, 0f, (float)weightDifference * ROTATION_INCREMENT);
			// The bowls are moved to their marker positions after each tilt.
			leftBowl.position = leftBowlMarker.position;
			rightBowl.position = rightBowlMarker.position;
			trackMarker.localPosition = new Vector2((float)(-weightDifference) * TRACK_SPACING, trackMarker.localPosition.y);
		}
	}
}
