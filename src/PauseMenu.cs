/*
 * Toggles a pause overlay from menu input and freezes the game underneath by pausing audio, the
 * frame loop and Time.timeScale. Pausing applies at once through SetPaused. Unpausing first runs a
 * short real-time animation and only then calls SetPaused(false), and the Unpausing flag blocks
 * further input while it plays. Subclasses can supply a different cursor and fill in the Shake and
 * OnPausedChange hooks.
 */
using System.Collections;
using DiskCardGame;
using GBC;
using Pixelplacement;
using UnityEngine;

public class PauseMenu : MonoBehaviour
{
	public bool Paused { get; private set; }

	public bool Unpausing { get; private set; }

	protected virtual InteractionCursor ActivePauseCursor
	{
		get
		{
			return this.pauseCursor;
		}
	}

	private void Awake()
	{
		PauseMenu.instance = this;
		// Captured once so that each pause can fade the lines back to their authored alpha.
		this.defaultScreenLineAlpha = this.screenLines.color.a;
		this.defaultPosition = base.transform.position;
		// The shader global is 0 when flickering is disabled and 1 otherwise; it is set here from
		// the saved option.
		Shader.SetGlobalInt("_GlobalFlickerOption", GameOptions.Options.flickeringDisabled ? 0 : 1);
	}

	private void LateUpdate()
	{
		// Input is ignored while pausing is disabled globally, or while an InteractionCursor
		// exists but is inactive.
		bool cursorHidden = Singleton<InteractionCursor>.Instance && !Singleton<InteractionCursor>.Instance.gameObject.activeSelf;
		if (PauseMenu.pausingDisabled || cursorHidden)
		{
			return;
		}
		if (!this.Paused)
		{
			if (InputButtons.GetButtonDown(Button.Menu) || InputButtons.GetButtonDown(Button.AltMenu))
			{
				this.SetPaused(true);
				return;
			}
		}
		else if (!this.Unpausing && !this.menuController.TransitioningToScene)
		{
			if (InputButtons.GetButtonDown(Button.Menu) || InputButtons.GetButtonDown(Button.AltMenu) || InputButtons.GetButtonDown(Button.Cancel))
			{
				this.UnPause();
			}
			// The close button is hidden while the menu controller has a card in its slot, so it
			// cannot be selected to close the menu.
			this.closeMenuInteractable.gameObject.SetActive(!this.menuController.CardInSlot);
			if (InputButtons.GetButtonDown(Button.Select) && (UnityEngine.Object)this.ActivePauseCursor.CurrentInteractable == (UnityEngine.Object)this.closeMenuInteractable)
			{
				this.UnPause();
			}
		}
	}

	public static void SetGamePaused(bool paused)
	{
		AudioController.Instance.SetAllSoundsPaused(paused);
		AudioController.Instance.SetLoopPaused(paused);
		FrameLoopManager.Instance.SetIterationDisabled(paused);
		// A zero timeScale stops scaled-time updates, which is why the unpause wait uses real
		// time.
		Time.timeScale = (paused ? 0f : 1f);
	}

	public void UnPause()
	{
		// Ignored while the menu controller is in the middle of a card transition.
		if (!this.menuController.DoingCardTransition)
		{
			base.StartCoroutine(this.UnPauseSequence());
		}
	}

	private void SetPaused(bool paused)
	{
		this.Paused = paused;
		this.menuParent.SetActive(paused);
		PauseMenu.SetGamePaused(paused);
		// The subclass hook runs after the game has already been frozen or resumed.
		this.OnPausedChange(paused);
		if (paused)
		{
			this.UpdateLastSavedText();
			this.PlayOnPausedEffects();
			return;
		}
		this.menuController.ResetToDefaultState();
	}

	private void PlayOnPausedEffects()
	{
		MenuController.PlayMenuCrunchSound(true);
		this.Shake();
		// The cursor pops from half size to full size in 0.2 s, while the screen lines fade from
		// transparent to their default alpha over 0.15 s.
		this.pauseCursor.transform.localScale = UnityEngine.Vector2.one * 0.5f;
		Tween.LocalScale(this.pauseCursor.transform, UnityEngine.Vector2.one, 0.2f, 0f, Tween.EaseBounce, Tween.LoopType.None, null, null, false);
		Color color = this.screenLines.color;
		color.a = this.defaultScreenLineAlpha;
		this.screenLines.color = new Color(color.r, color.g, color.b, 0f);
		Tween.Color(this.screenLines, color, 0.15f, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, false);
	}

	private IEnumerator UnPauseSequence()
	{
		this.Unpausing = true;
		MenuController.PlayMenuCrunchSound(true);
		this.Shake();
		Tween.LocalScale(this.pauseCursor.transform, UnityEngine.Vector2.one * 0.5f, UNPAUSE_DURATION, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, false);
		Color toColor = new Color(this.screenLines.color.r, this.screenLines.color.g, this.screenLines.color.b, 0f);
		Tween.Color(this.screenLines, toColor, UNPAUSE_DURATION, 0f, Tween.EaseLinear, Tween.LoopType.None, null, null, false);
		// This wait uses real time because timeScale is still zero; SetPaused(false) is what
		// restores it.
		yield return new WaitForSecondsRealtime(UNPAUSE_DURATION);
		this.Unpausing = false;
		this.SetPaused(false);
		yield break;
	}

	private void UpdateLastSavedText()
	{
		string timeSinceLastSaveString = SaveManager.GetTimeSinceLastSaveString();
		this.lastSavedText.SetText(timeSinceLastSaveString, false);
		this.lastSavedTextShadow.SetText(timeSinceLastSaveString, false);
	}

	protected virtual void Shake()
	{
	}

	protected virtual void OnPausedChange(bool paused)
	{
	}

	[SerializeField]
	private GameObject menuParent;

	[SerializeField]
	protected MenuController menuController;

	[SerializeField]
	private GenericMainInputInteractable closeMenuInteractable;

	[SerializeField]
	protected InteractionCursor pauseCursor;

	[SerializeField]
	private SpriteRenderer screenLines;

	[SerializeField]
	private PixelText lastSavedText;

	[SerializeField]
	private PixelText lastSavedTextShadow;

	public static bool pausingDisabled;

	public static PauseMenu instance;

	private float defaultScreenLineAlpha;

	protected Vector3 defaultPosition;

	private const float UNPAUSE_DURATION = 0.075f;
}
