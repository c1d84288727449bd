/*
 * Passes card rendering to a pixel card displayer and switches to the queued layout for cards in
 * the opponent's queue. It can also set a sorting order for the card's sprites and its text
 * canvases, either on Start or on request.
 */
using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using DiskCardGame;
using UnityEngine.Rendering;

namespace GBC
{
	public class RenderPixelStatsLayer : RenderStatsLayer
	{
		[SerializeField] private PixelCardDisplayer cardDisplayer;

		[SerializeField][ShowIf("setSortOrderOnStart", true)] private int startSortOrder = 10;
		[HeaderAttribute("Sorting Order")]
		[SerializeField] private SortingGroup sortingGroup;
		[SerializeField] private List<Canvas> textCanvases;
		[SerializeField] private bool setSortOrderOnStart = false;

		private void Start()
		{
			if (setSortOrderOnStart)
				SetSortOrder(startSortOrder);
		}

		public override void RenderCard(CardRenderInfo info)
		{
			cardDisplayer.DisplayInfo(info, PlayableCard);

			if (PlayableCard != null && PlayableCard.InOpponentQueue)
				cardDisplayer.SetQueuedDisplayMode(true);
		}

		public void SetSortOrder(int order)
		{
			sortingGroup.sortingOrder = order;
			foreach (Canvas c in textCanvases)
				c.sortingOrder = order + 2;
		}
	}
}
