/*
 * A totem item built from a top piece and a bottom piece. SetData attaches a trigger-receiver
 * component whose class name is the bottom's effect, so CardGainAbility is added for
 * TotemEffect.CardGainAbility. It also spawns the prefabs for both pieces, named after the top's
 * tribe and the bottom's effect. The highlight, selection and activation methods act on the
 * CompositeTotemPiece children, playing animation, sound and emission.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class Totem : Item
	{
		public TotemTriggerReceiver TriggerReceiver
		{
			get
			{
				// Reads the receiver component that SetData added to this same GameObject.
				return base.GetComponent<TotemTriggerReceiver>();
			}
		}

		public TotemItemData TotemItemData
		{
			get
			{
				return this.Data as TotemItemData;
			}
		}

		public Transform Bottom
		{
			get
			{
				return this.bottomPieceParent;
			}
		}

		private void Awake()
		{
			base.PlayEnterAnimation(false);
		}

		public override void SetData(ItemData data)
		{
			base.SetData(data);
			// The component type is looked up by name in the DiskCardGame namespace, so each
			// TotemEffect value needs a class of the same name.
			base.gameObject.AddComponent(CustomType.GetType("DiskCardGame", this.TotemItemData.bottom.effect.ToString()));
			UnityEngine.Object.Instantiate<GameObject>(this.GetTopPiecePrefab(this.TotemItemData.top), this.topPieceParent);
			// Only the bottom piece gets its data passed on, for its CompositeTotemPiece.
			UnityEngine.Object.Instantiate<GameObject>(this.GetBottomPiecePrefab(this.TotemItemData.bottom), this.bottomPieceParent).GetComponent<CompositeTotemPiece>().SetData(this.TotemItemData.bottom);
		}

		public IEnumerator PresentAsSelection()
		{
			this.Anim.Play("assemble", 0, 0f);
			yield return new WaitForSeconds(0.9f);
			foreach (CompositeTotemPiece compositeTotemPiece in base.GetComponentsInChildren<CompositeTotemPiece>())
			{
				compositeTotemPiece.PulseEmission();
			}
			yield break;
		}

		public override void ShowHighlighted(bool highlighted, bool immediate = false)
		{
			foreach (CompositeTotemPiece compositeTotemPiece in base.GetComponentsInChildren<CompositeTotemPiece>())
			{
				compositeTotemPiece.SetEmitting(highlighted, immediate);
			}
			// The examine sound plays only when the totem goes from not highlighted to
			// highlighted, not on repeated calls.
			if (highlighted && !this.examining)
			{
				this.PlayExamineSound();
			}
			this.examining = highlighted;
		}

		public override IEnumerator ShowActivation()
		{
			this.Anim.Play("trigger", 0, 0f);
			AudioController.Instance.PlaySound3D("totem_activate", MixerGroup.TableObjectsSFX, base.transform.position, 0.65f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.VerySmall), null, null, null, false);
			this.ShowHighlighted(true, false);
			// The glow switches off 0.4 s later on its own, while the coroutine returns after 0.05
			// s so callers are not held up.
			CustomCoroutine.WaitThenExecute(0.4f, delegate()
			{
				this.ShowHighlighted(false, false);
			}, false);
			yield return new WaitForSeconds(0.05f);
			yield break;
		}

		public void SetIconInteractable(bool interactable)
		{
			// Does nothing if the bottom piece has no CompositeTotemPiece.
			CompositeTotemPiece componentInChildren = this.bottomPieceParent.GetComponentInChildren<CompositeTotemPiece>();
			if (componentInChildren != null)
			{
				componentInChildren.SetIconInteractable(interactable);
			}
		}

		private GameObject GetTopPiecePrefab(TotemTopData data)
		{
			return ResourceBank.Get<GameObject>("Prefabs/Items/TotemPieces/TotemTop_" + data.prerequisites.tribe.ToString());
		}

		private GameObject GetBottomPiecePrefab(TotemBottomData data)
		{
			return ResourceBank.Get<GameObject>("Prefabs/Items/TotemPieces/TotemBottom_" + data.effect.ToString());
		}

		[SerializeField]
		private Transform topPieceParent;

		[SerializeField]
		private Transform bottomPieceParent;

		private bool examining;
	}
}
