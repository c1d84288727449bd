/*
 * A card that the player clicks either to pick it or, while it is face down, to turn it over, and
 * each outcome is reported through callbacks passed to Initialize. Initialize must run first: one
 * overload sets the card's data and its starting face, and the other starts the card face down
 * with a custom back texture and no data. Hovering raises the inspect callback. Layout moves go
 * through SetLocalPosition and SetLocalRotation, which only store targets that ManagedUpdate eases
 * toward every frame.
 */
using Pixelplacement;
using System;
using UnityEngine;

namespace DiskCardGame
{
	public class SelectableCard : Card
	{
		public bool Flipped { get; set; }

		public CardChoice ChoiceInfo { get; set; }

		public bool DefaultCursorType { private get; set; }

		public CursorType PickupCursorType
		{
			private get
			{
				return this.pickupCursorType;
			}
			set
			{
				this.pickupCursorType = value;
			}
		}

		/// <summary>
		/// DefaultCursorType overrides everything else; otherwise a face-down card shows Rotate and
		/// a face-up one shows PickupCursorType, which starts as Pickup.
		/// </summary>
		public override CursorType CursorType
		{
			get
			{
				if (!this.DefaultCursorType)
				{
					return (!this.Flipped) ? this.PickupCursorType : CursorType.Rotate;
				}
				return CursorType.Default;
			}
		}

		public void Initialize(CardInfo info, Action<SelectableCard> cardSelected = null, Action<SelectableCard> cardFlipped = null, bool startFlipped = false, Action<SelectableCard> cardInspected = null)
		{
			this.cardSelected = cardSelected;
			this.cardFlipped = cardFlipped;
			this.cardInspected = cardInspected;
			this.Flipped = startFlipped;
			base.SetFaceDown(this.Flipped, true);
			base.SetInfo(info);
		}

		public void Initialize(Texture flippedBackTexture, Action<SelectableCard> cardSelected, Action<SelectableCard> cardFlipped, Action<SelectableCard> cardInspected)
		{
			this.cardSelected = cardSelected;
			this.cardFlipped = cardFlipped;
			this.cardInspected = cardInspected;
			this.flippedBackTexture = flippedBackTexture;
			this.Flipped = true;
			base.SetFaceDown(true, true);
		}

		public void SetParticlesEnabled(bool enabled)
		{
			if (this.dustParticles != null)
			{
				this.dustParticles.gameObject.SetActive(enabled);
			}
		}

		public void OnCardAddedToDeck()
		{
			this.TriggerAppearanceBehaviours();
		}

		private void TriggerAppearanceBehaviours()
		{
			CardAppearanceBehaviour[] components = base.GetComponents<CardAppearanceBehaviour>();
			foreach (CardAppearanceBehaviour cardAppearanceBehaviour in components)
			{
				cardAppearanceBehaviour.OnCardAddedToDeck();
			}
		}

		protected override void OnCursorSelectStart()
		{
			this.Anim.PlayRiffleSound();
			// A face-down card only turns over on this click, so cardSelected is raised on a later
			// click once the card is face up.
			if (this.Flipped)
			{
				if (this.flippedBackTexture != null)
				{
					base.StartCoroutine(this.FlipCardbackTexture(this.flippedBackTexture));
					this.Flipped = false;
					// Clearing the texture means the custom-back reveal can happen only once.
					this.flippedBackTexture = null;
				}
				else
				{
					this.Flipped = false;
					base.SetFaceDown(false, false);
				}
				if (this.cardFlipped != null)
				{
					this.cardFlipped(this);
				}
			}
			else if (this.cardSelected != null)
			{
				this.cardSelected(this);
			}
		}

		protected override void OnCursorEnter()
		{
			if (this.cardInspected != null)
			{
				this.cardInspected(this);
			}
		}

		public void SetLocalPosition(Vector3 pos, float tweenSpeed, bool immediate = false)
		{
			this.intendedLocalPos = pos;
			this.localPositionSpeed = tweenSpeed;
			if (immediate)
			{
				// Position snaps here at once, while an immediate rotation only updates
				// currentLocalRot and appears on the next ManagedUpdate.
				this.animationParent.localPosition = pos;
			}
		}

		public void SetLocalRotation(float rotation, float tweenSpeed, bool immediate = false)
		{
			this.intendedLocalRot = rotation;
			this.localRotSpeed = tweenSpeed;
			if (immediate)
			{
				this.currentLocalRot = this.intendedLocalRot;
			}
		}

		public override void ManagedUpdate()
		{
			// Lerping by deltaTime times speed covers a fixed share of the remaining gap each
			// frame, so motion slows as it nears the target. With speed 10 at 60 frames per second
			// that is about a sixth per frame, and a speed of 0 leaves the card still unless it
			// was set immediately.
			this.animationParent.localPosition = Vector3.Lerp(this.animationParent.localPosition, this.intendedLocalPos, Time.deltaTime * this.localPositionSpeed);
			this.currentLocalRot = Mathf.Lerp(this.currentLocalRot, this.intendedLocalRot, Time.deltaTime * this.localRotSpeed);
			// Rotation is tracked as one angle about local z, and the serialized offset is added
			// after the lerp so the offset itself never eases.
			this.animationParent.localEulerAngles = new Vector3(0f, 0f, this.currentLocalRot) + this.localRotationOffset;
		}

		[SerializeField]
		private Transform animationParent;

		[SerializeField]
		private Vector3 localRotationOffset;

		[SerializeField]
		private ParticleSystem dustParticles;

		private bool canFlip;

		private Action<SelectableCard> cardSelected;

		private Action<SelectableCard> cardFlipped;

		private Action<SelectableCard> cardInspected;

		private CursorType pickupCursorType = CursorType.Pickup;

		private Vector3 intendedLocalPos;

		private float localPositionSpeed;

		private float intendedLocalRot;

		private float currentLocalRot;

		private float localRotSpeed;

		private Texture flippedBackTexture;
	}
}
