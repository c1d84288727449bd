/*
 * Base for rulebook page flippers. It tracks the current index into the controller's shared page
 * list and wraps it around both ends, leaving the visual flips to subclasses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public abstract class PageFlipper : ManagedBehaviour
{
	protected int currentPageIndex;

	/// <summary>
	/// Stays true while FlipToPage runs, and the controller ignores single-flip input during that
	/// time.
	/// </summary>
	public bool FlippingToPage { get; private set; }

	protected List<RuleBookPageInfo> PageData => Singleton<RuleBookController>.Instance.PageData;

	public IEnumerator FlipToPage(int pageIndex, float duration)
	{
		FlippingToPage = true;
		yield return ShowFlipToPage(pageIndex, duration);
		FlippingToPage = false;
	}

	protected abstract IEnumerator ShowFlipToPage(int pageIndex, float duration);

	public void Flip(bool forwards, float duration)
	{
		currentPageIndex = WrapIndex(currentPageIndex + (forwards ? 1 : (-1)));
		ShowFlip(forwards, duration);
	}

	protected abstract void ShowFlip(bool forwards, float duration);

	protected void LoadPageContent(PageContentLoader loader, int index)
	{
		loader.LoadPage(PageData[index]);
	}

	/// <summary>
	/// Wraps one lap only: with 10 pages, 10 becomes 0, -1 becomes 9 and -3 becomes 7, but 25
	/// becomes 15.
	/// </summary>
	protected int WrapIndex(int index)
	{
		int result = index;
		if (index >= PageData.Count)
		{
			result = index - PageData.Count;
		}
		else if (index < 0)
		{
			result = PageData.Count - Mathf.Abs(index);
		}
		return result;
	}
}
