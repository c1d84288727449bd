/*
 * A cursor button with 2D collision that can also be pressed by a mapped game button or keyboard
 * key. Every route ends in Press, which stores the down state, swaps sprites, shifts the contents
 * and raises OnButtonDown or OnButtonUp. When changeSprite is set, sprites follow hover, press and
 * disabled state. A pixel border shows on hover. With hiddenInGamepadMode set, the sprite renderer
 * is hidden in gamepad mode.
 */
using DiskCardGame;
using Sirenix.OdinInspector;
using System;
using UnityEngine;

namespace GBC
{
	public class GenericUIButton : MainInputInteractable
	{
		public override CursorType CursorType
		{
			get
			{
				return this.cursorType;
			}
		}

		public override bool UpdateWhenPaused
		{
			get
			{
				return this.inputWhilePaused;
			}
		}

		protected override bool CollisionIs2D
		{
			get
			{
				return true;
			}
		}

		public override void ManagedUpdate()
		{
			// The button and the key are checked independently, and either one presses and
			// releases the button.
			if (this.inputButton != Button.None)
			{
				this.UpdateInputButton();
			}
			if (this.inputKey != KeyCode.None)
			{
				this.UpdateInputKey();
			}
			SpriteRenderer buttonRenderer = base.GetComponent<SpriteRenderer>();
			if (buttonRenderer != null)
			{
				// The renderer stays enabled unless both hiddenInGamepadMode and gamepad mode are
				// on.
				buttonRenderer.enabled = (!this.hiddenInGamepadMode || !Singleton<GamepadInputHandler>.Instance.GamepadMode);
			}
		}

		public void ResetSprite()
		{
			base.GetComponent<SpriteRenderer>().sprite = this.defaultSprite;
		}

		protected override void OnCursorSelectStart()
		{
			this.Press(true);
		}

		protected override void OnCursorSelectEnd()
		{
			this.Press(false);
		}

		protected override void OnCursorEnter()
		{
			this.SetPixelBorderShown(true);
			this.TrySetHoveringSprite();
		}

		protected override void OnCursorExit()
		{
			// Leaving while held releases the press and fires OnButtonUp, so the button can't stay
			// down after the cursor leaves.
			if (this.down)
			{
				this.Press(false);
			}
			this.SetPixelBorderShown(false);
			// Reverts to the default sprite only when a hover sprite could have been applied.
			if (this.changeSprite && this.hoveringSprite != null)
			{
				base.GetComponent<SpriteRenderer>().sprite = this.defaultSprite;
			}
		}

		protected override void OnInteractionEnabled()
		{
			// The sprite is reset only when a disabled sprite exists, because only then was it
			// swapped on disable.
			if (this.disabledSprite != null)
			{
				this.ResetSprite();
			}
		}

		protected override void OnInteractionDisabled()
		{
			this.SetPixelBorderShown(false);
			if (this.disabledSprite != null)
			{
				base.GetComponent<SpriteRenderer>().sprite = this.disabledSprite;
			}
		}

		public override void ClearDelegates()
		{
			base.ClearDelegates();
			// Clears this class's press events along with the base delegates.
			this.OnButtonDown = null;
			this.OnButtonUp = null;
		}

		private void UpdateInputButton()
		{
			if (InputButtons.GetButtonDown(this.inputButton))
			{
				this.Press(true);
			}
			if (InputButtons.GetButtonUp(this.inputButton))
			{
				this.Press(false);
			}
		}

		private void UpdateInputKey()
		{
			if (Input.GetKeyDown(this.inputKey))
			{
				this.Press(true);
			}
			if (Input.GetKeyUp(this.inputKey))
			{
				this.Press(false);
			}
		}

		private void TrySetHoveringSprite()
		{
			if (this.changeSprite && this.hoveringSprite != null)
			{
				base.GetComponent<SpriteRenderer>().sprite = this.hoveringSprite;
			}
		}

		private void Press(bool down)
		{
			this.down = down;
			if (this.changeSprite)
			{
				base.GetComponent<SpriteRenderer>().sprite = (down ? this.downSprite : this.defaultSprite);
				// When released while still hovered, the hover sprite replaces the default one
				// just set.
				if (!down && Singleton<InteractionCursor>.Instance.CurrentInteractable == this)
				{
					this.TrySetHoveringSprite();
				}
			}
			if (this.buttonContentsParent != null)
			{
				// Contents drop by contentsShiftAmount (0.01 by default) while held; assigning a
				// Vector2 also sets local x and z to zero.
				this.buttonContentsParent.transform.localPosition = new Vector2(0f, down ? (-this.contentsShiftAmount) : 0f);
			}
			// The border hides while held and returns on release, but only while this button is
			// the hovered one.
			if (this.disableBorderWhenInputDown && Singleton<InteractionCursor>.Instance.CurrentInteractable == this)
			{
				this.SetPixelBorderShown(!down);
			}
			// A press fires only OnButtonDown, and a release fires only OnButtonUp.
			if (down)
			{
				Action<GenericUIButton> onButtonDown = this.OnButtonDown;
				if (onButtonDown != null)
				{
					onButtonDown(this);
				}
				return;
			}
			Action<GenericUIButton> onButtonUp = this.OnButtonUp;
			if (onButtonUp != null)
			{
				onButtonUp(this);
			}
		}

		private void SetPixelBorderShown(bool shown)
		{
			if (this.pixelBorder != null)
			{
				this.pixelBorder.SetActive(shown);
			}
		}

		[ShowIf("@buttonContentsParent != null")]
		[SerializeField]
		private float contentsShiftAmount = 0.01f;

		[Header("Visual")]
		[SerializeField]
		private CursorType cursorType;

		[SerializeField]
		private bool changeSprite;

		[ShowIf("changeSprite", true)]
		public Sprite defaultSprite;

		[ShowIf("changeSprite", true)]
		public Sprite hoveringSprite;

		[ShowIf("changeSprite", true)]
		public Sprite downSprite;

		[ShowIf("changeSprite", true)]
		public Sprite disabledSprite;

		[SerializeField]
		private GameObject pixelBorder;

		[ShowIf("pixelBorder", true)]
		[SerializeField]
		private bool disableBorderWhenInputDown;

		[SerializeField]
		private Transform buttonContentsParent;

		[Header("Input")]
		[SerializeField]
		private Button inputButton;

		[SerializeField]
		private KeyCode inputKey;

		[SerializeField]
		private bool inputWhilePaused;

		[Header("Gamepad")]
		[SerializeField]
		private bool hiddenInGamepadMode;

		/// <summary>
		/// Current pressed state, read by OnCursorExit to release a held press.
		/// </summary>
		private bool down;

		public Action<GenericUIButton> OnButtonDown;

		public Action<GenericUIButton> OnButtonUp;
	}
}
