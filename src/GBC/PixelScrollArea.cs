/*
 * Shows a scrolling window onto a long text. The full text goes into a hidden PixelText and is
 * split into its rendered lines. A slice of NumVisibleLines lines, starting at currentLineIndex,
 * is copied into the bounded text. Scroll input in ManagedUpdate, or dragging the PixelScrollBar
 * handle through its MovedToScrollWhileGrabbing callback, moves currentLineIndex, which is then
 * clamped and the slice redrawn. Awake disables the component, and SetText enables it only for
 * non-empty text. The visible line count comes from a per-language setting plus the adjustment
 * passed to ChangeNumVisibleLines.
 */
using UnityEngine;

namespace GBC;

public class PixelScrollArea : ManagedBehaviour
{
	private int originalLineCount;

	[SerializeField]
	private PixelScrollBar scrollBar;

	[SerializeField]
	private PixelText boundedText;

	[SerializeField]
	private PixelText hiddenText;

	[SerializeField]
	private int numVisibleLinesDefault;

	[SerializeField]
	private int numVisibleLinesChinese;

	[SerializeField]
	private int numVisibleLinesJapanese;

	private int numLinesAdjust;

	private string[] fullLines;

	private int currentLineIndex;

	private float lastScrollTime;

	private const float SCROLL_SENSITIVITY = 0.1f;

	public override bool UpdateWhenPaused => true;

	public float NormalizedScroll
	{
		get
		{
			if (fullLines != null)
			{
				// Gives the fraction of the scrollable range reached. With 20 lines and 5 visible,
				// index 6 gives 6/15 = 0.4. Max(1, ...) keeps the divisor positive when every line
				// fits.
				return (float)currentLineIndex / (float)Mathf.Max(1, fullLines.Length - NumVisibleLines);
			}
			return 0f;
		}
	}

	public int OriginalVisibleLineCount
	{
		get
		{
			// Caches the first nonzero count it reads, so later language or adjustment changes
			// don't alter it. A count of 0 counts as uncached and is read again on every call.
			if (originalLineCount == 0)
			{
				originalLineCount = NumVisibleLines;
			}
			return originalLineCount;
		}
	}

	private bool CanScroll
	{
		get
		{
			if (fullLines != null)
			{
				return fullLines.Length > NumVisibleLines;
			}
			return false;
		}
	}

	private int NumVisibleLines
	{
		get
		{
			// Both Chinese variants share one setting, and numLinesAdjust is added to each
			// language's count.
			if (Localization.CurrentLanguage == Language.ChineseSimplified || Localization.CurrentLanguage == Language.ChineseTraditional)
			{
				return numVisibleLinesChinese + numLinesAdjust;
			}
			if (Localization.CurrentLanguage == Language.Japanese)
			{
				return numVisibleLinesJapanese + numLinesAdjust;
			}
			return numVisibleLinesDefault + numLinesAdjust;
		}
	}

	private void Awake()
	{
		enabled = false;
		scrollBar.MovedToScrollWhileGrabbing += OnScrollbarGrabbedAndMoved;
		UpdateScrollBar();
	}

	public void SetText(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			boundedText.SetText("");
			fullLines = null;
			enabled = false;
		}
		else
		{
			hiddenText.SetText(text);
			currentLineIndex = 0;
			fullLines = hiddenText.GetRenderedLineText();
			ShowTextAtCurrentIndex();
			enabled = true;
		}
		UpdateScrollBar();
	}

	public void ChangeNumVisibleLines(int numLinesAdjust)
	{
		this.numLinesAdjust = numLinesAdjust;
		ClampCurrentLineIndex();
		ShowTextAtCurrentIndex();
	}

	public override void ManagedUpdate()
	{
		// In gamepad mode, steps repeat at most every 0.1 s; otherwise the delay is 0. Unscaled
		// time keeps this working while the game is paused.
		float repeatDelay = (Singleton<DiskCardGame.GamepadInputHandler>.Instance.GamepadMode ? 0.1f : 0f);
		if (!(Time.unscaledTime > lastScrollTime + repeatDelay))
		{
			return;
		}
		if (InputButtons.GetButtonDown(Button.LookUp) || InputButtons.GetAxis(Button.Scroll) > SCROLL_SENSITIVITY)
		{
			currentLineIndex--;
			if (currentLineIndex >= 0)
			{
				PlayScrollSound();
			}
			ClampCurrentLineIndex();
			ShowTextAtCurrentIndex();
			lastScrollTime = Time.unscaledTime;
			UpdateScrollBar();
		}
		if (InputButtons.GetButtonDown(Button.LookDown) || InputButtons.GetAxis(Button.Scroll) < -SCROLL_SENSITIVITY)
		{
			currentLineIndex++;
			// This mirrors the upward case: stepping past the last full page is silent. This line
			// reads fullLines directly, so it relies on SetText having stored lines.
			if (currentLineIndex <= fullLines.Length - NumVisibleLines)
			{
				PlayScrollSound();
			}
			ClampCurrentLineIndex();
			ShowTextAtCurrentIndex();
			lastScrollTime = Time.unscaledTime;
			UpdateScrollBar();
		}
	}

	private void OnScrollbarGrabbedAndMoved(float newScroll)
	{
		// Maps the handle fraction back to a line. With 15 scrollable lines, 0.4 gives round(6.0)
		// = 6. The bar moves its own handle, so UpdateScrollBar isn't called here.
		currentLineIndex = Mathf.RoundToInt((float)(fullLines.Length - NumVisibleLines) * newScroll);
		ClampCurrentLineIndex();
		ShowTextAtCurrentIndex();
	}

	private void UpdateScrollBar()
	{
		if (CanScroll)
		{
			scrollBar.SetShown(shown: true);
			scrollBar.MoveHandleToNormalizedScroll(NormalizedScroll);
		}
		else
		{
			scrollBar.SetShown(shown: false);
		}
	}

	private void ClampCurrentLineIndex()
	{
		if (fullLines != null)
		{
			// Keeps the index in 0 to max(0, lines - visible). When every line fits, the only
			// allowed index is 0.
			currentLineIndex = Mathf.Clamp(currentLineIndex, 0, Mathf.Max(0, fullLines.Length - NumVisibleLines));
		}
	}

	private void ShowTextAtCurrentIndex()
	{
		if (fullLines != null)
		{
			string visibleText = "";
			// The slice stops at the last line, so a short final page shows fewer lines. Null
			// entries from GetRenderedLineText add nothing when concatenated.
			int endIndex = Mathf.Min(currentLineIndex + NumVisibleLines, fullLines.Length);
			for (int i = currentLineIndex; i < endIndex; i++)
			{
				visibleText += fullLines[i];
			}
			boundedText.SetText(visibleText);
		}
	}

	private void PlayScrollSound()
	{
		// The pitch rises with the line index, at 0.8 + 0.05 per line. For example, index 4 plays
		// at 1.0.
		AudioController.Instance.PlaySound2D("toneless_plonk", MixerGroup.GBCSFX, 0.05f, 0f, new AudioParams.Pitch(0.8f + (float)currentLineIndex * 0.05f), new AudioParams.Repetition(0.05f, "scroll"));
	}
}
