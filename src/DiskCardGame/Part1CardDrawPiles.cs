/*
 * Builds the first act's side deck of ten identical cards. The deck is Squirrel by default and Bee
 * once the bee figurine event is completed. The matching figurine and card back are shown on the
 * side pile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public class Part1CardDrawPiles : CardDrawPiles3D
{
	protected override List<CardInfo> SideDeckData
	{
		get
		{
			List<CardInfo> list = new List<CardInfo>();
			string text = "Squirrel";
			if (sidePileFigurine == SidePileFigurine.Bee)
			{
				text = "Bee";
			}
			// Each of the ten cards is loaded separately by name.
			for (int i = 0; i < 10; i++)
			{
				list.Add(CardLoader.GetCardByName(text));
			}
			return list;
		}
	}

	[SerializeField]
	private List<GameObject> sidePileFigurineObjects = new List<GameObject>();

	[SerializeField]
	private List<GameObject> sidePileCardBacks = new List<GameObject>();

	private SidePileFigurine sidePileFigurine;

	private void Start()
	{
		UpdateSidePileFigurine();
	}

	public void UpdateSidePileFigurine()
	{
		// If the event is not completed nothing changes, and the field keeps its current figurine.
		if (StoryEventsData.EventCompleted(StoryEvent.BeeFigurineFound))
		{
			SetSidePileFigurine(SidePileFigurine.Bee);
		}
	}

	private void SetSidePileFigurine(SidePileFigurine figurine)
	{
		sidePileFigurine = figurine;
		for (int i = 0; i < sidePileFigurineObjects.Count; i++)
		{
			// Only the object whose index equals the figurine's enum value stays active. The same
			// index picks the card back, so both lists must follow the enum's order.
			sidePileFigurineObjects[i].SetActive(i == (int)figurine);
		}
		SidePile.CardBackPrefab = sidePileCardBacks[(int)figurine];
	}

	protected override IEnumerator PlayExhaustedDialogue()
	{
		yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("Part1CardsExhausted");
	}
}
