/*
 * A Stoat card for the basic tutorial. Until BasicTutorialCompleted is set, the Stoat keeps its
 * eyes closed and says nothing when drawn, played or attacked. Being sacrificed wakes it for one
 * scripted line. Once the flag is set, each hook hands off to StoatTalkingCard.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame;

public class StoatTalkingCardTutorial : StoatTalkingCard
{
	public override IEnumerator OnDrawn()
	{
		if (!StoryEventsData.EventCompleted(StoryEvent.BasicTutorialCompleted))
		{
			// Eyes stay closed and the coroutine ends, so no drawn dialogue is chosen and no story
			// flags are read or set.
			base.Face.Eyes.SetEyesClosed(closed: true);
			yield break;
		}
		base.Face.Eyes.SetEyesClosed(closed: false);
		yield return base.OnDrawn();
	}

	public override IEnumerator OnPlayFromHand()
	{
		if (!StoryEventsData.EventCompleted(StoryEvent.BasicTutorialCompleted))
		{
			yield break;
		}
		yield return base.OnPlayFromHand();
	}

	public override IEnumerator OnCardGettingAttacked(PlayableCard card)
	{
		if (!StoryEventsData.EventCompleted(StoryEvent.BasicTutorialCompleted))
		{
			yield break;
		}
		yield return base.OnCardGettingAttacked(card);
	}

	public override IEnumerator OnSacrifice()
	{
		if (!StoryEventsData.EventCompleted(StoryEvent.BasicTutorialCompleted))
		{
			// Recording the sacrifice before the dialogue saves it for later story checks, even if
			// the coroutine is stopped during the waits.
			StoryEventsData.SetEventCompleted(StoryEvent.SacrificedStoatInTutorial);
			base.Face.Eyes.SetEyesClosed(closed: false);
			yield return new WaitForSeconds(0.1f);
			// The dialogue is started but not awaited. The 0.8 s wait only sets how long the
			// sacrifice step pauses before moving on.
			StartCoroutine(PlaySoloDialogueEvent("StoatSacrificeTutorial"));
			yield return new WaitForSeconds(0.8f);
		}
		else
		{
			yield return base.OnSacrifice();
		}
	}
}
