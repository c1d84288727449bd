/*
 * A Stoat card for the bones tutorial. Until BonesTutorialCompleted is set, it stays silent when
 * drawn, played or attacked. When it is sacrificed or takes a lethal hit, it plays a dying line
 * through DieSequence. After the tutorial, every hook defers to StoatTalkingCard.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame;

public class StoatTalkingCardTutorial2 : StoatTalkingCard
{
	public override IEnumerator OnDrawn()
	{
		if (!StoryEventsData.EventCompleted(StoryEvent.BonesTutorialCompleted))
		{
			base.Face.Eyes.SetEyesClosed(closed: true);
			yield break;
		}
		base.Face.Eyes.SetEyesClosed(closed: false);
		yield return base.OnDrawn();
	}

	public override IEnumerator OnPlayFromHand()
	{
		if (!StoryEventsData.EventCompleted(StoryEvent.BonesTutorialCompleted))
		{
			yield break;
		}
		yield return base.OnPlayFromHand();
	}

	public override IEnumerator OnCardGettingAttacked(PlayableCard card)
	{
		if (!StoryEventsData.EventCompleted(StoryEvent.BonesTutorialCompleted))
		{
			yield break;
		}
		yield return base.OnCardGettingAttacked(card);
	}

	public override IEnumerator OnSacrifice()
	{
		if (!StoryEventsData.EventCompleted(StoryEvent.BonesTutorialCompleted))
		{
			yield return DieSequence();
		}
		else
		{
			yield return base.OnSacrifice();
		}
	}

	public override IEnumerator OnTakeDamage(PlayableCard source)
	{
		// Counts a hit as lethal when its attack is at least the current health. For example,
		// attack 2 against health 2 triggers the death line, while attack 1 against health 2
		// passes on to the base handling.
		if (source.Attack >= base.PlayableCard.Health && !StoryEventsData.EventCompleted(StoryEvent.BonesTutorialCompleted))
		{
			yield return DieSequence();
		}
		else
		{
			yield return base.OnTakeDamage(source);
		}
	}

	/// <summary>
	/// Opens the eyes, waits 0.1 s, and starts the dying line without awaiting it. The 2 s wait
	/// gives the caller a pause, whatever the line's actual length.
	/// </summary>
	private IEnumerator DieSequence()
	{
		base.Face.Eyes.SetEyesClosed(closed: false);
		yield return new WaitForSeconds(0.1f);
		// Started as a separate coroutine, so the 2 s wait on the next line runs while the line
		// plays.
		StartCoroutine(PlaySoloDialogueEvent("StoatDieBonesTutorial"));
		yield return new WaitForSeconds(2f);
	}
}
