/*
 * Drives the pixel-style resource display of bone counter, energy cells and gem icons, each change
 * animated by a coroutine that steps from the old amount to the current one with a bounce, a sound
 * and 0.05 s pauses. The Show overrides treat PlayerBones and PlayerEnergy as already holding the
 * new totals. GetNumberSprite lets other pixel components turn numbers into sprites through the
 * shared singleton. Setup can play a femur animation that ends by adding three bones.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using Pixelplacement;
using UnityEngine;

namespace GBC
{
	public class PixelResourcesManager : ResourcesManager
	{
		[SerializeField]
		[Header("References")]
		private Transform bonesParent;

		[SerializeField]
		private List<SpriteRenderer> bloodRenderers = new List<SpriteRenderer>();

		[SerializeField]
		private List<SpriteRenderer> energyRenderers = new List<SpriteRenderer>();

		[SerializeField]
		private List<SpriteRenderer> gemRenderers = new List<SpriteRenderer>();

		[SerializeField]
		private PixelNumeral boneCount;

		[SerializeField]
		private SpriteRenderer femurAnimation;

		[SerializeField]
		[Header("Sprites")]
		private List<Sprite> numberSprites;

		[SerializeField]
		private Sprite spentEnergySprite;

		[SerializeField]
		private Sprite fullEnergySprite;

		[SerializeField]
		private List<Sprite> deactivatedGemSprites = new List<Sprite>();

		[SerializeField]
		private List<Sprite> activatedGemSprites = new List<Sprite>();

		[SerializeField]
		private GameObject highlightEnergyFrame;

		[SerializeField]
		private GameObject highlightGemsFrame;

		[SerializeField]
		private GameObject highlightBonesFrame;

		public List<Sprite> NumberSprites => numberSprites;

		/// <summary>
		/// The number is clamped into the sprite list, so with ten sprites 12 maps to the last one
		/// and -3 to the first. The singleton must be this class, otherwise the as-cast gives null
		/// and the property access throws.
		/// </summary>
		public static Sprite GetNumberSprite(int number)
		{
			List<Sprite> numberSprites = (Singleton<ResourcesManager>.Instance as PixelResourcesManager).NumberSprites;
			return numberSprites[Mathf.Clamp(number, 0, numberSprites.Count - 1)];
		}

		private void Start()
		{
			// Shows the starting total at once, without the per-bone animation.
			boneCount.DisplayValue(PlayerBones);
		}

		public override IEnumerator Setup()
		{
			// The femur animation only plays once this story event is completed; otherwise Setup
			// finishes immediately.
			if (StoryEventsData.EventCompleted(StoryEvent.GBCBoneFound))
			{
				yield return BonelordFemurAnimation();
			}
		}

		public void SetResourceTypeHighlighted(ResourceType type, bool value)
		{
			// Blood and any other type match no case, so nothing is highlighted for them.
			switch (type)
			{
			case ResourceType.Energy:
				highlightEnergyFrame.SetActive(value);
				break;
			case ResourceType.Bone:
				highlightBonesFrame.SetActive(value);
				break;
			case ResourceType.Gems:
				highlightGemsFrame.SetActive(value);
				break;
			}
		}

		protected override IEnumerator ShowAddBones(int amount, CardSlot slot)
		{
			// Counts up from the old total PlayerBones - amount, so going from 2 to 5 shows 2, 3
			// and 4, and the final call shows 5.
			for (int i = PlayerBones - amount; i < PlayerBones; i++)
			{
				ShowBoneCount(i);
				yield return new WaitForSeconds(0.05f);
			}
			ShowBoneCount(PlayerBones);
		}

		protected override IEnumerator ShowSpendBones(int amount)
		{
			// Counts down from the old total, so spending 3 from 5 down to 2 shows 5, 4 and 3
			// before the final 2.
			for (int i = PlayerBones + amount; i > PlayerBones; i--)
			{
				ShowBoneCount(i);
				yield return new WaitForSeconds(0.05f);
			}
			ShowBoneCount(PlayerBones);
		}

		private void ShowBoneCount(int numBones)
		{
			// Pitch rises 0.05 per bone from 0.8 and is capped at 1.2, so 4 bones play at 1.0 and
			// 8 or more play at 1.2.
			AudioController.Instance.PlaySound2D("chipBlip2", MixerGroup.None, 0.4f, 0f, new AudioParams.Pitch(Mathf.Min(0.8f + (float)numBones * 0.05f, 1.2f)));
			boneCount.DisplayValue(numBones);
			BounceRenderer(bonesParent);
		}

		protected override IEnumerator ShowAddEnergy(int amount)
		{
			// Cells are zero-based, so going from 1 to 3 energy fills cells 1 and 2, and
			// energyRenderers needs at least PlayerEnergy entries.
			for (int i = PlayerEnergy - amount; i < PlayerEnergy; i++)
			{
				energyRenderers[i].sprite = fullEnergySprite;
				BounceRenderer(energyRenderers[i].transform);
				yield return new WaitForSeconds(0.05f);
			}
		}

		protected override IEnumerator ShowAddMaxEnergy(int amount)
		{
			// New capacity cells start with the spent sprite, and ShowAddEnergy later switches a
			// cell to full.
			for (int i = PlayerMaxEnergy - amount; i < PlayerMaxEnergy; i++)
			{
				AudioController.Instance.PlaySound2D("crushBlip2", MixerGroup.None, 0.5f);
				energyRenderers[i].sprite = spentEnergySprite;
				BounceRenderer(energyRenderers[i].transform);
				yield return new WaitForSeconds(0.05f);
			}
		}

		protected override IEnumerator ShowSpendEnergy(int amount)
		{
			// Empties the spent cells from the top down, so with 5 energy spending 3 leaves 2 and
			// empties cells 4, 3 and 2. The pitch for cell 4 is 0.9 + (2 + 4) * 0.05 = 1.2.
			for (int i = PlayerEnergy + amount - 1; i >= PlayerEnergy; i--)
			{
				AudioController.Instance.PlaySound2D("crushBlip3", MixerGroup.None, 0.4f, 0f, new AudioParams.Pitch(0.9f + (float)(PlayerEnergy + i) * 0.05f));
				energyRenderers[i].sprite = spentEnergySprite;
				BounceRenderer(energyRenderers[i].transform);
				yield return new WaitForSeconds(0.05f);
			}
		}

		protected override IEnumerator ShowAddGem(GemType gem)
		{
			SetGemOnImmediate(gem, on: true);
			BounceRenderer(gemRenderers[(int)gem].transform);
			AudioController.Instance.PlaySound2D("plainBlip2", MixerGroup.None, 0.5f);
			yield return new WaitForSeconds(0.05f);
		}

		protected override IEnumerator ShowLoseGem(GemType gem)
		{
			SetGemOnImmediate(gem, on: false);
			BounceRenderer(gemRenderers[(int)gem].transform);
			AudioController.Instance.PlaySound2D("plainBlip1", MixerGroup.None, 0.5f);
			yield return new WaitForSeconds(0.05f);
		}

		protected override void SetGemOnImmediate(GemType gem, bool on)
		{
			// The GemType value indexes three parallel lists (gemRenderers and both sprite lists),
			// so all of them must follow the enum's order.
			gemRenderers[(int)gem].sprite = ((!on) ? deactivatedGemSprites[(int)gem] : activatedGemSprites[(int)gem]);
		}

		private void BounceRenderer(Transform rendererTransform)
		{
			// The rest position uses local y 0, so each bounced transform is expected to sit at y
			// 0. It rises 0.02 over 0.025 s, and the return tween starts after a 0.075 s delay.
			Vector3 restPosition = new Vector3(rendererTransform.localPosition.x, 0f);
			Tween.LocalPosition(rendererTransform, restPosition + Vector3.up * 0.02f, 0.025f, 0f, Tween.EaseOut);
			Tween.LocalPosition(rendererTransform, restPosition, 0.025f, 0.075f, Tween.EaseIn);
		}

		private IEnumerator BonelordFemurAnimation()
		{
			// The sound is scheduled 0.2 s ahead without waiting, so the drop starts at once.
			CustomCoroutine.WaitThenExecute(0.2f, delegate
			{
				AudioController.Instance.PlaySound2D("chipDelay_3", MixerGroup.GBCSFX);
			});
			femurAnimation.gameObject.SetActive(value: true);
			Vector3 position = femurAnimation.transform.position;
			// The femur starts 3 units above its placed position and falls back to it over 0.5 s.
			femurAnimation.transform.position += Vector3.up * 3f;
			Tween.Position(femurAnimation.transform, position, 0.5f, 0f, Tween.EaseOut);
			yield return new WaitForSeconds(1.5f);
			AudioController.Instance.PlaySound2D("creepy_rattle_lofi", MixerGroup.GBCSFX);
			// The trail is switched off before the femur flies to the bone counter while fading to
			// transparent over 0.25 s.
			femurAnimation.GetComponent<CursorTrailEffect>().enabled = false;
			Tween.Position(femurAnimation.transform, bonesParent.position, 0.25f, 0f, Tween.EaseIn);
			Tween.Color(femurAnimation, new Color(1f, 1f, 1f, 0f), 0.25f, 0f, Tween.EaseIn);
			yield return new WaitForSeconds(0.35f);
			// The 0.35 s wait lets the flight finish before the inherited AddBones grants 3 bones.
			yield return AddBones(3);
			yield return new WaitForSeconds(1f);
		}
	}
}
