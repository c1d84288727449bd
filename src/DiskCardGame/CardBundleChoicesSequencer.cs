/*
 * Starts a card selection on each bundle array with its generated card list, then keeps the
 * coroutine alive every frame, so it never finishes on its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class CardBundleChoicesSequencer : CardChoicesSequencer
	{
		public override IEnumerator CardSelectionSequence(SpecialNodeData choicesData)
		{
			List<List<CardInfo>> bundleCards = this.GenerateBundles(choicesData);
			foreach (SelectableCardArray bundle in this.bundles)
			{
				// Bundle i is paired with the list at index i.
				List<CardInfo> cards = bundleCards[this.bundles.IndexOf(bundle)];
				base.StartCoroutine(bundle.SelectCardFrom(cards, null, null, null, true));
			}
			for (;;)
			{
				yield return new WaitForEndOfFrame();
			}
		}

		/// <summary>
		/// Builds a single bundle of three cards from CardLoader.GetPureRandomCard, without reading
		/// choicesData.
		/// </summary>
		private List<List<CardInfo>> GenerateBundles(SpecialNodeData choicesData)
		{
			return new List<List<CardInfo>>
			{
				new List<CardInfo>
				{
					CardLoader.GetPureRandomCard(),
					CardLoader.GetPureRandomCard(),
					CardLoader.GetPureRandomCard()
				}
			};
		}

		[SerializeField]
		private List<SelectableCardArray> bundles;
	}
}
