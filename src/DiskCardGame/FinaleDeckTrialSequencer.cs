/*
 * Sets up the finale version of the deck trial. It uses a fixed view, two iterations, its own
 * dialogue ids and examine pose, and boons as rewards instead of cards. The reward choices are up
 * to three random non-minor boons the deck does not already have. Flipping a reward explains the
 * boon, and taking it adds the boon to the deck and destroys the card object. ReturnToMap does
 * nothing here. The ring trial passes on its own once the ring story event is complete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
	public class FinaleDeckTrialSequencer : DeckTrialSequencer
	{
		protected override Vector3 CardExaminePosition
		{
			get
			{
				// The examine pose is placed relative to the trial cards anchor.
				return this.trialCardsAnchor.position + new Vector3(1.5f, 1.15f, -1.3f);
			}
		}

		protected override Vector3 CardExamineEulers
		{
			get
			{
				return new Vector3(125f, 178.5f, 180f);
			}
		}

		protected override int NumIterations
		{
			get
			{
				return 2;
			}
		}

		protected override bool FixedView
		{
			get
			{
				return true;
			}
		}

		protected override string TrialPassedDialogueId
		{
			get
			{
				return "FinaleDeckTrialPassed";
			}
		}

		protected override string TrialFailedDialogueId
		{
			get
			{
				return "FinaleDeckTrialFailed";
			}
		}

		protected override string TrialRewardsDialogueId
		{
			get
			{
				return "FinaleDeckTrialRewards";
			}
		}

		protected override string TrialRepeatingDialogueId
		{
			get
			{
				return "FinaleDeckTrialRepeating";
			}
		}

		protected override bool IsTutorial
		{
			get
			{
				return false;
			}
		}

		protected override IEnumerator ShowTableEffects()
		{
			yield return new WaitForSeconds(0.1f);
			// The rule book is put on the table before the start dialogue plays.
			Singleton<TableRuleBook>.Instance.SetOnBoard(true);
			yield return new WaitForSeconds(0.15f);
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("FinaleDeckTrialStart", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
			yield break;
		}

		protected override IEnumerator HideTableEffects()
		{
			Singleton<RuleBookController>.Instance.SetShown(false, true);
			yield break;
		}

		protected override List<CardInfo> GenerateRewardChoices(int randomSeed)
		{
			// Works on a copy, so the removals below do not change the loaded data.
			List<BoonData> boons = new List<BoonData>(ScriptableObjectLoader<BoonData>.AllData);
			boons.RemoveAll((BoonData x) => x.minorEffect);
			// Boons the deck already holds are excluded, so no boon is offered twice.
			boons.RemoveAll((BoonData x) => RunState.Run.playerDeck.HasBoonOfType(x.type));
			List<CardInfo> rewardCards = new List<CardInfo>();
			// Offers at most three boons, and fewer when the pool runs out. Each draw uses the
			// next seed.
			for (int i = 0; i < 3; i++)
			{
				if (boons.Count == 0)
				{
					break;
				}
				BoonData boonData = boons[SeededRandom.Range(0, boons.Count, randomSeed++)];
				boons.Remove(boonData);
				rewardCards.Add(BoonsUtil.CreateCardForBoon(boonData));
			}
			return rewardCards;
		}

		protected override void OnRewardCardFlipped(SelectableCard rewardCard)
		{
			Singleton<RuleBookController>.Instance.SetShown(false, true);
			// Tints the stats layer white before the boon is examined.
			rewardCard.StatsLayer.Material.color = Color.white;
			BoonData data = BoonsUtil.GetData(rewardCard.Info.boon);
			// Builds a line of the form "The {name}. {description}", with each part translated.
			string dialogue = string.Format(Localization.Translate("The [c:bR]{0}[c:]. {1}"), Localization.Translate(data.displayedName), Localization.Translate(data.description));
			base.StartCoroutine(this.ExamineCardWithDialogue(rewardCard, dialogue));
		}

		protected override void AddRewardCardToDeck(SelectableCard rewardCard)
		{
			RunState.Run.playerDeck.AddBoon(rewardCard.Info.boon);
			// Slides the card back 3 units and destroys it when the tween completes.
			Tween.LocalPosition(rewardCard.transform, rewardCard.transform.localPosition + Vector3.back * 3f, 0.15f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, delegate()
			{
				UnityEngine.Object.Destroy(rewardCard.gameObject);
			}, true);
		}

		protected override List<DeckTrialSequencer.Trial> GetValidTrials()
		{
			// Every configured trial is valid here.
			return this.trials;
		}

		protected override void ReturnToMap()
		{
		}

		protected override bool TrialIsAutoPassed(DeckTrialSequencer.Trial.Type type)
		{
			// Only the ring trial can pass on its own, and only once the RingFound event is
			// completed.
			return type == DeckTrialSequencer.Trial.Type.The_Ring && StoryEventsData.EventCompleted(StoryEvent.RingFound);
		}

		protected override IEnumerator OnTrialAutoPassed(DeckTrialSequencer.Trial.Type type)
		{
			if (type == DeckTrialSequencer.Trial.Type.The_Ring)
			{
				yield return new WaitForSeconds(0.2f);
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("FinaleDeckTrialRing", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
				yield return new WaitForSeconds(0.2f);
			}
			yield break;
		}
	}
}
