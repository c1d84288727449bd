/*
 * Flips between two physical page objects that swap the top role, each with its own content
 * loader. A flip loads both pages, places and tilts them, plays their animations at a speed set by
 * the duration, and tweens the pages plus a bounce of the book. A flip to a given page is three
 * forward flips that end on it.
 */
using System.Collections;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame;

public class RulebookPageFlipper : PageFlipper
{
	[Header("Page Content")]
	[SerializeField]
	private PageContentLoader pageLoader1;

	[SerializeField]
	private PageContentLoader pageLoader2;

	[Header("Page Movement")]
	[SerializeField]
	private Transform page1;

	[SerializeField]
	private Transform page2;

	[SerializeField]
	private Vector3 topPagePos;

	[SerializeField]
	private Vector3 bottomPagePos;

	[Header("Book Movement")]
	[SerializeField]
	private Vector3 parentBounce;

	/// <summary>
	/// The page object on top, which starts as page1 and swaps on each forward flip.
	/// </summary>
	private Transform topPage;

	private void Start()
	{
		topPage = page1;
	}

	protected override IEnumerator ShowFlipToPage(int pageIndex, float duration)
	{
		// Starts three pages back so the three forward flips land on the target: with 10 pages,
		// target 1 starts at 8, then goes through 9 and 0 to 1.
		currentPageIndex = WrapIndex(pageIndex - 3);
		Flip(forwards: true, duration * 0.2f);
		// The waits add up to the full duration, 0.2 + 0.35 + 0.45, while the last flip animates
		// over 0.65 of it.
		yield return new WaitForSeconds(duration * 0.2f);
		Flip(forwards: true, duration * 0.35f);
		yield return new WaitForSeconds(duration * 0.35f);
		Flip(forwards: true, duration * 0.65f);
		yield return new WaitForSeconds(duration * 0.45f);
	}

	protected override void ShowFlip(bool forwards, float duration)
	{
		if (forwards)
		{
			Transform newTopPage = ((topPage == page1) ? page2 : page1);
			topPage = newTopPage;
		}
		Transform bottomPage = ((topPage == page1) ? page2 : page1);
		RenderPages(topPage, bottomPage, forwards);
		topPage.transform.localPosition = topPagePos;
		// On a forward flip, the new top shows the current page and the bottom shows the previous
		// page and slides down from the top position. On a backward flip, the bottom shows the
		// current page and slides up, and the top shows the next page.
		bottomPage.transform.localPosition = (forwards ? topPagePos : bottomPagePos);
		RandomRotationAdjustment(forwards ? topPage : bottomPage);
		AnimateFlip(topPage, bottomPage, forwards, duration);
		TweenPagesForFlip(topPage, bottomPage, forwards, duration);
	}

	private void RenderPages(Transform topPage, Transform bottomPage, bool forwardsFlip)
	{
		PageContentLoader topPageLoader = ((topPage == page1) ? pageLoader1 : pageLoader2);
		PageContentLoader bottomPageLoader = ((topPage == page1) ? pageLoader2 : pageLoader1);
		if (forwardsFlip)
		{
			LoadPageContent(topPageLoader, currentPageIndex);
			LoadPageContent(bottomPageLoader, WrapIndex(currentPageIndex - 1));
		}
		else
		{
			LoadPageContent(bottomPageLoader, currentPageIndex);
			LoadPageContent(topPageLoader, WrapIndex(currentPageIndex + 1));
		}
	}

	private void AnimateFlip(Transform topPage, Transform bottomPage, bool forwardsFlip, float animDuration)
	{
		AudioController.Instance.PlaySound3D("card", MixerGroup.RulebookSFX, base.transform.position, 1f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Medium), null, new AudioParams.Randomization(useRandomClip: true));
		topPage.GetComponent<Animator>().Play(forwardsFlip ? "FlipLeft" : "FlipRight", 0, forwardsFlip ? 0.5f : 0.35f);
		bottomPage.GetComponent<Animator>().Play("FlipLeft", 0, 1f);
		// Speed is 0.25 divided by the duration, so a 0.15 second flip plays at about 1.67 times
		// speed.
		topPage.GetComponent<Animator>().speed = (bottomPage.GetComponent<Animator>().speed = 0.25f / animDuration);
	}

	private void TweenPagesForFlip(Transform topPage, Transform bottomPage, bool forwardsFlip, float tweenDuration)
	{
		Tween.Cancel(topPage.GetInstanceID());
		Tween.Cancel(bottomPage.GetInstanceID());
		Tween.LocalPosition(bottomPage, forwardsFlip ? bottomPagePos : topPagePos, tweenDuration, 0f, Tween.EaseInOut);
		Tween.LocalPosition(base.transform, parentBounce, tweenDuration * 0.5f, 0f, Tween.EaseOut);
		Tween.LocalPosition(base.transform, Vector3.zero, tweenDuration * 0.5f, tweenDuration * 0.5f, Tween.EaseIn);
	}

	private void RandomRotationAdjustment(Transform page)
	{
		// Tilts the page between -0.55 and 0.55 degrees on Y.
		page.localEulerAngles = new Vector3(-180f, -0.55f + 1.1f * Random.value, -180f);
	}
}
