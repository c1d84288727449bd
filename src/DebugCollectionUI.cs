/*
 * At startup, fills a collection UI with either every GBC-playable card that has a pixel portrait,
 * or the saved collection after a set number of random cards are added to it. Holding Space loads
 * a card battle scene.
 */
using System.Collections.Generic;
using UnityEngine;
using GBC;
using DiskCardGame;

public class DebugCollectionUI : MonoBehaviour
{
	// Serialized Fields
	[SerializeField]
	private bool showAllCards = true;

	[SerializeField]
	private int addRandomCardsToCollection;

	[SerializeField]
	private CollectionUI ui;

	// Methods
	private void Awake()
	{
		// Only cards with a pixel portrait and the GBCPlayable meta category qualify; the random
		// fill below needs at least one, since it indexes this list.
		List<CardInfo> allAvailableCards = ScriptableObjectLoader<CardInfo>.AllData.FindAll((CardInfo x) => x.pixelPortrait != null && x.metaCategories.Contains(CardMetaCategory.GBCPlayable));
		List<CardInfo> cardsToShow;
		if (showAllCards)
		{
			cardsToShow = allAvailableCards;
		}
		else
		{
			for (int i = 0; i < addRandomCardsToCollection; i++)
			{
				// Integer Random.Range excludes its upper bound, so every index is in range; the
				// same card can be picked more than once.
				SaveData.Data.collection.AddCard(allAvailableCards[UnityEngine.Random.Range(0, allAvailableCards.Count)]);
			}
			cardsToShow = SaveData.Data.collection.Cards;
		}
		ui.Initialize(cardsToShow, CollectionUI.CardDisplayMode.Inventory);
	}

	private void Update()
	{
		if (Input.GetKey(KeyCode.Space))
		{
			SceneLoader.Load("test_GBC_cardbattle");
		}
	}
}
