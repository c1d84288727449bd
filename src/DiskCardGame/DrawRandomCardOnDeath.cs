/*
 * When this card dies, a card is added to the hand. Cards with "angler" in their name draw one of
 * three fish cards, and any other card draws a random Part3Random card. Drawing the good fish
 * plays a one-time voice line and camera animation, tracked by a story event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public class DrawRandomCardOnDeath : DrawCreatedCard
{
	/// <summary>
	/// Set inside the CardToDraw getter, which runs during CreateDrawnCard, and read afterwards in
	/// OnDie, so it must be read only after the draw.
	/// </summary>
	private bool wasGoodFish;

	public override Ability Ability => Ability.DrawRandomCardOnDeath;

	protected override View DrawCardView
	{
		get
		{
			if (!IsAngler)
			{
				return base.DrawCardView;
			}
			return View.Hand;
		}
	}

	/// <summary>
	/// Matches any card whose name contains "angler", ignoring case.
	/// </summary>
	private bool IsAngler => base.Card.Info.name.ToLowerInvariant().Contains("angler");

	protected override CardInfo CardToDraw
	{
		get
		{
			wasGoodFish = false;
			if (IsAngler)
			{
				// Case 0 gives More, 1 gives Good and any other value gives Bad, so across 0 to 3
				// Bad is twice as likely as either other fish.
				switch (SeededRandom.Range(0, 4, GetRandomSeed()))
				{
				case 0:
					return CardLoader.GetCardByName("Angler_Fish_More");
				case 1:
					wasGoodFish = true;
					return CardLoader.GetCardByName("Angler_Fish_Good");
				default:
					return CardLoader.GetCardByName("Angler_Fish_Bad");
				}
			}
			// Filters all loaded CardInfo assets down to the Part3Random category and picks one
			// with the seeded random.
			List<CardInfo> list = ScriptableObjectLoader<CardInfo>.AllData.FindAll((CardInfo x) => x.metaCategories.Contains(CardMetaCategory.Part3Random));
			return list[SeededRandom.Range(0, list.Count, GetRandomSeed())];
		}
	}

	public override bool RespondsToDie(bool wasSacrifice, PlayableCard killer)
	{
		return true;
	}

	public override IEnumerator OnDie(bool wasSacrifice, PlayableCard killer)
	{
		yield return PreSuccessfulTriggerSequence();
		yield return CreateDrawnCard();
		// The event is marked completed before the voice plays, so the line is heard only the
		// first time a good fish is drawn.
		if (wasGoodFish && !StoryEventsData.EventCompleted(StoryEvent.LukeVOPart3Yes))
		{
			StoryEventsData.SetEventCompleted(StoryEvent.LukeVOPart3Yes, false, true);
			Singleton<VideoCameraRig>.Instance.VOPlayer.PlayVoiceOver("Yes!!", "VO_yes");
			Singleton<VideoCameraRig>.Instance.PlayCameraAnim("refocus_quick");
			yield return new WaitForSeconds(0.75f);
		}
	}
}
