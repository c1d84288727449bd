/*
 * Drives one progress window: a looping shine tween, a header with a shadow copy, a file label,
 * and a bar whose width is animated toward a completion fraction. Start caches the bar's laid-out
 * width, and every bar update scales against that width.
 */
using System.Collections;
using Pixelplacement;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FinaleDeletionWindow : MonoBehaviour
{
	public TextMeshProUGUI FileText
	{
		get
		{
			return this.fileText;
		}
	}

	public bool BarScalingPaused { get; set; }

	private void Start()
	{
		Tween.AnchoredPosition(this.shineImage.rectTransform, new Vector2(900f, 0f), 2f, 0f, Tween.EaseInOut, Tween.LoopType.Loop, null, null, true);
		this.fullBarSize = this.barImage.rectTransform.rect.width;
		this.SetBarCompletion(0f);
	}

	public void SetHeaderText(string text)
	{
		this.headerText.text = (this.headerTextShadow.text = text);
	}

	public void ProgressToCompletionAmount(float completion, float duration)
	{
		// Stopping first and snapping to the old target makes an interrupted animation jump to
		// where it was heading, so the new one starts from there.
		base.StopAllCoroutines();
		this.SetBarCompletion(this.targetCompletion);
		base.StartCoroutine(this.DoScaleToAmount(completion, duration));
	}

	private IEnumerator DoScaleToAmount(float completion, float duration)
	{
		float startValue = this.targetCompletion;
		this.targetCompletion = completion;
		float timer = 0f;
		while (timer < duration)
		{
			if (!this.BarScalingPaused)
			{
				// Unscaled time keeps the bar moving while Time.timeScale is zero. Pausing freezes
				// the timer, but the bar is still redrawn each frame.
				timer += Time.unscaledDeltaTime;
			}
			// Lerp clamps the fraction, so the last frame lands on the target. For example, going
			// from 0.2 to 0.6 over 2 s puts the bar at 0.4 after 1 s.
			float amount = Mathf.Lerp(startValue, this.targetCompletion, timer / duration);
			this.SetBarCompletion(amount);
			yield return new WaitForEndOfFrame();
		}
		yield break;
	}

	private void SetBarCompletion(float completion)
	{
		// The width is fullBarSize times completion, for example 400 × 0.25 = 100.
		this.barImage.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, this.fullBarSize * completion);
	}

	[SerializeField]
	private TextMeshProUGUI fileText;

	[SerializeField]
	private TextMeshProUGUI headerText;

	[SerializeField]
	private TextMeshProUGUI headerTextShadow;

	[SerializeField]
	private Image barImage;

	[SerializeField]
	private Image shineImage;

	private float fullBarSize;

	private float targetCompletion;
}
