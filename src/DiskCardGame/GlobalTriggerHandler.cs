/*
 * Dispatches game events (triggers) to cards and to non-card receivers as nested coroutines.
 * TriggerAll runs the board pass and then the hand pass. The board pass first runs non-card
 * receivers flagged to go before cards, then each board card through its own TriggerHandler, then
 * the remaining non-card receivers. For non-card receivers, ReceiverRespondsToTrigger decides
 * whether they respond and TriggerSequence runs the response while tracking nesting depth and a
 * battle-wide count. Non-card receivers register themselves into a shared list, and
 * ResetStackSizeAndTriggerCount clears the counters and the per-turn ability list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class GlobalTriggerHandler : Singleton<GlobalTriggerHandler>
	{
		/// <summary>
		/// Depth of nested TriggerSequence runs. It rises on entry and falls after the receiver's
		/// coroutine finishes, so a trigger fired from inside another response sees a value of 2.
		/// </summary>
		public int StackSize { get; private set; }

		/// <summary>
		/// Rises on every TriggerSequence entry and only drops through the reset.
		/// TriggerReceiver.GetRandomSeed adds it to the save's seed, so successive triggers in a
		/// battle get different seeds.
		/// </summary>
		public int NumTriggersThisBattle { get; private set; }

		/// <summary>
		/// Returns the field itself, not a copy, so callers can add to it. In this class it is only
		/// emptied, by ResetStackSizeAndTriggerCount.
		/// </summary>
		public List<Ability> AbilitiesTriggeredThisTurn
		{
			get { return abilitiesTriggeredThisTurn; }
		}

		/// <summary>
		/// Maps a trigger to the matching RespondsTo query and unpacks otherArgs by the position
		/// that trigger expects; for example, OtherCardDie reads card, slot, bool and killer at
		/// indices 0 to 3. Returns false for a null receiver, for an unlisted trigger, and when a
		/// required card or slot argument is missing or of the wrong type. Value-type arguments are
		/// cast directly and throw if they are absent or wrongly typed.
		/// </summary>
		public static bool ReceiverRespondsToTrigger(Trigger trigger, TriggerReceiver receiver, object[] otherArgs)
		{
			if (receiver != null)
			{
				switch (trigger)
				{
				case Trigger.Upkeep:
					return receiver.RespondsToUpkeep((bool)otherArgs[0]);
				case Trigger.Drawn:
					return receiver.RespondsToDrawn();
				case Trigger.OtherCardDrawn:
				{
					PlayableCard drawnCard = otherArgs[0] as PlayableCard;
					return drawnCard != null && receiver.RespondsToOtherCardDrawn(drawnCard);
				}
				case Trigger.PlayFromHand:
					return receiver.RespondsToPlayFromHand();
				case Trigger.ResolveOnBoard:
					return receiver.RespondsToResolveOnBoard();
				case Trigger.OtherCardResolve:
				{
					PlayableCard resolvedCard = otherArgs[0] as PlayableCard;
					return resolvedCard != null && receiver.RespondsToOtherCardResolve(resolvedCard);
				}
				case Trigger.OtherCardAssignedToSlot:
				{
					PlayableCard assignedCard = otherArgs[0] as PlayableCard;
					return assignedCard != null && receiver.RespondsToOtherCardAssignedToSlot(assignedCard);
				}
				case Trigger.Sacrifice:
					return receiver.RespondsToSacrifice();
				case Trigger.SlotTargetedForAttack:
				{
					CardSlot targetSlot = otherArgs[0] as CardSlot;
					// Only the slot is required; the attacker may be null and is passed on as
					// null.
					return targetSlot != null && receiver.RespondsToSlotTargetedForAttack(targetSlot, otherArgs[1] as PlayableCard);
				}
				case Trigger.CardGettingAttacked:
				{
					PlayableCard attackedCard = otherArgs[0] as PlayableCard;
					return attackedCard != null && receiver.RespondsToCardGettingAttacked(attackedCard);
				}
				case Trigger.TakeDamage:
				{
					PlayableCard damageSource = otherArgs[0] as PlayableCard;
					return damageSource != null && receiver.RespondsToTakeDamage(damageSource);
				}
				case Trigger.DealDamage:
					// No null check: the target may be null, but index 0 must hold an int.
					return receiver.RespondsToDealDamage((int)otherArgs[0], otherArgs[1] as PlayableCard);
				case Trigger.DealDamageDirectly:
					return receiver.RespondsToDealDamageDirectly((int)otherArgs[0]);
				case Trigger.OtherCardDealtDamage:
				{
					PlayableCard attacker = otherArgs[0] as PlayableCard;
					// Index 1 holds the damage amount, so the target is read from index 2.
					PlayableCard target = otherArgs[2] as PlayableCard;
					return attacker != null && target != null && receiver.RespondsToOtherCardDealtDamage(attacker, (int)otherArgs[1], target);
				}
				case Trigger.OtherCardPreDeath:
				{
					CardSlot deathSlot = otherArgs[0] as CardSlot;
					return deathSlot != null && receiver.RespondsToOtherCardPreDeath(deathSlot, (bool)otherArgs[1], otherArgs[2] as PlayableCard);
				}
				case Trigger.Die:
					return receiver.RespondsToDie((bool)otherArgs[0], otherArgs[1] as PlayableCard);
				case Trigger.PreDeathAnimation:
					return receiver.RespondsToPreDeathAnimation((bool)otherArgs[0]);
				case Trigger.OtherCardDie:
				{
					PlayableCard deadCard = otherArgs[0] as PlayableCard;
					CardSlot deadCardSlot = otherArgs[1] as CardSlot;
					return deadCard != null && deadCardSlot != null && receiver.RespondsToOtherCardDie(deadCard, deadCardSlot, (bool)otherArgs[2], otherArgs[3] as PlayableCard);
				}
				case Trigger.AttackEnded:
					return receiver.RespondsToAttackEnded();
				case Trigger.ActivatedAbility:
					return receiver.RespondsToActivatedAbility((Ability)otherArgs[0]);
				case Trigger.TurnEnd:
					return receiver.RespondsToTurnEnd((bool)otherArgs[0]);
				}
			}
			return false;
		}

		/// <summary>
		/// Resets the per-battle counters and also empties the per-turn ability list in the same
		/// call.
		/// </summary>
		public void ResetStackSizeAndTriggerCount()
		{
			StackSize = 0;
			NumTriggersThisBattle = 0;
			abilitiesTriggeredThisTurn.Clear();
		}

		/// <summary>
		/// Runs one receiver's response coroutine, unpacking arguments with the same layout as
		/// ReceiverRespondsToTrigger, and waits for it to finish before unwinding. Activating stays
		/// true meanwhile so that a Destroy call made during the response is deferred until
		/// afterwards. It does not check RespondsTo itself, so callers must do that first.
		/// </summary>
		public IEnumerator TriggerSequence(Trigger trigger, TriggerReceiver receiver, object[] otherArgs)
		{
			// Both counters rise before the response, so nested triggers inside it see the larger
			// depth and count.
			NumTriggersThisBattle += 1;
			StackSize += 1;
			receiver.Activating = true;
			switch (trigger)
			{
			case Trigger.Upkeep:
				yield return receiver.OnUpkeep((bool)otherArgs[0]);
				break;
			case Trigger.Drawn:
				yield return receiver.OnDrawn();
				break;
			case Trigger.OtherCardDrawn:
				yield return receiver.OnOtherCardDrawn(otherArgs[0] as PlayableCard);
				break;
			case Trigger.PlayFromHand:
				yield return receiver.OnPlayFromHand();
				break;
			case Trigger.ResolveOnBoard:
				yield return receiver.OnResolveOnBoard();
				break;
			case Trigger.OtherCardResolve:
				yield return receiver.OnOtherCardResolve(otherArgs[0] as PlayableCard);
				break;
			case Trigger.OtherCardAssignedToSlot:
				yield return receiver.OnOtherCardAssignedToSlot(otherArgs[0] as PlayableCard);
				break;
			case Trigger.Sacrifice:
				yield return receiver.OnSacrifice();
				break;
			case Trigger.SlotTargetedForAttack:
				yield return receiver.OnSlotTargetedForAttack(otherArgs[0] as CardSlot, otherArgs[1] as PlayableCard);
				break;
			case Trigger.CardGettingAttacked:
				yield return receiver.OnCardGettingAttacked(otherArgs[0] as PlayableCard);
				break;
			case Trigger.TakeDamage:
				yield return receiver.OnTakeDamage(otherArgs[0] as PlayableCard);
				break;
			case Trigger.DealDamage:
				yield return receiver.OnDealDamage((int)otherArgs[0], otherArgs[1] as PlayableCard);
				break;
			case Trigger.DealDamageDirectly:
				yield return receiver.OnDealDamageDirectly((int)otherArgs[0]);
				break;
			case Trigger.OtherCardDealtDamage:
				yield return receiver.OnOtherCardDealtDamage(otherArgs[0] as PlayableCard, (int)otherArgs[1], otherArgs[2] as PlayableCard);
				break;
			case Trigger.Die:
				yield return receiver.OnDie((bool)otherArgs[0], otherArgs[1] as PlayableCard);
				break;
			case Trigger.PreDeathAnimation:
				yield return receiver.OnPreDeathAnimation((bool)otherArgs[0]);
				break;
			case Trigger.OtherCardPreDeath:
				yield return receiver.OnOtherCardPreDeath(otherArgs[0] as CardSlot, (bool)otherArgs[1], otherArgs[2] as PlayableCard);
				break;
			case Trigger.OtherCardDie:
				yield return receiver.OnOtherCardDie(otherArgs[0] as PlayableCard, otherArgs[1] as CardSlot, (bool)otherArgs[2], otherArgs[3] as PlayableCard);
				break;
			case Trigger.AttackEnded:
				yield return receiver.OnAttackEnded();
				break;
			case Trigger.TurnEnd:
				yield return receiver.OnTurnEnd((bool)otherArgs[0]);
				break;
			case Trigger.ActivatedAbility:
				// The ability at index 0 is used only by the query; the response takes no
				// argument.
				yield return receiver.OnActivatedAbility();
				break;
			}
			StackSize -= 1;
			receiver.Activating = false;
			// Checked after Activating is cleared, so Destroy takes its immediate branch instead
			// of setting the flag again.
			if (receiver.DestroyAfterActivation)
			{
				receiver.Destroy();
			}
			yield break;
		}

		/// <summary>
		/// Board receivers and cards finish responding before any card in hand. triggerFacedown
		/// applies only to board cards, because hand cards are not filtered by facing.
		/// </summary>
		public IEnumerator TriggerAll(Trigger trigger, bool triggerFacedown, params object[] otherArgs)
		{
			yield return TriggerCardsOnBoard(trigger, triggerFacedown, otherArgs);
			yield return TriggerCardsInHand(trigger, otherArgs);
			yield break;
		}

		public IEnumerator TriggerCardsOnBoard(Trigger trigger, bool triggerFacedown, params object[] otherArgs)
		{
			yield return TriggerNonCardReceivers(true, trigger, otherArgs);
			// Copied into a new list so that cards entering or leaving the board during a response
			// do not change the list being iterated. A card removed meanwhile is still visited
			// unless it compares equal to null.
			List<PlayableCard> cardsOnBoard = new List<PlayableCard>(Singleton<BoardManager>.Instance.CardsOnBoard);
			foreach (PlayableCard card in cardsOnBoard)
			{
				// Face-down cards are skipped unless triggerFacedown is set. Card dispatch goes
				// through the card's own TriggerHandler, not through ReceiverRespondsToTrigger.
				if (card != null && (!card.FaceDown || triggerFacedown) && card.TriggerHandler.RespondsToTrigger(trigger, otherArgs))
				{
					yield return card.TriggerHandler.OnTrigger(trigger, otherArgs);
				}
			}
			// This second pass picks up receivers whose TriggerBeforeCards is false, which is the
			// default.
			yield return TriggerNonCardReceivers(false, trigger, otherArgs);
			yield break;
		}

		public IEnumerator TriggerCardsInHand(Trigger trigger, params object[] otherArgs)
		{
			// Copied for the same reason as the board list: cards drawn or played during a
			// response do not disturb iteration.
			List<PlayableCard> cardsInHand = new List<PlayableCard>(Singleton<PlayerHand>.Instance.CardsInHand);
			foreach (PlayableCard card in cardsInHand)
			{
				if (card != null && card.TriggerHandler.RespondsToTrigger(trigger, otherArgs))
				{
					yield return card.TriggerHandler.OnTrigger(trigger, otherArgs);
				}
			}
			yield break;
		}

		public void RegisterNonCardReceiver(NonCardTriggerReceiver receiver)
		{
			// Duplicates are ignored, so a receiver runs at most once per pass.
			if (!nonCardReceivers.Contains(receiver))
			{
				nonCardReceivers.Add(receiver);
			}
		}

		public void DeregisterNonCardReceiver(NonCardTriggerReceiver receiver)
		{
			if (nonCardReceivers.Contains(receiver))
			{
				nonCardReceivers.Remove(receiver);
			}
		}

		private IEnumerator TriggerNonCardReceivers(bool beforeCards, Trigger trigger, params object[] otherArgs)
		{
			// Enumerates the shared list itself rather than a copy, unlike the card passes, so the
			// list must not gain or lose entries while a response here is running.
			foreach (NonCardTriggerReceiver nonCardTriggerReceiver in nonCardReceivers)
			{
				// A receiver runs in this pass only if its TriggerBeforeCards matches beforeCards,
				// so it can run in at most one of the two passes.
				if (nonCardTriggerReceiver != null
				    && nonCardTriggerReceiver.TriggerBeforeCards == beforeCards
				    && ReceiverRespondsToTrigger(trigger, nonCardTriggerReceiver, otherArgs))
				{
					yield return TriggerSequence(trigger, nonCardTriggerReceiver, otherArgs);
				}
			}
			yield break;
		}

		/// <summary>
		/// Abilities recorded for the current turn; this class never adds to the list.
		/// </summary>
		private List<Ability> abilitiesTriggeredThisTurn = new List<Ability>();

		/// <summary>
		/// Filled by NonCardTriggerReceiver.Awake and emptied by its OnDestroy. Registration order
		/// sets dispatch order.
		/// </summary>
		private List<NonCardTriggerReceiver> nonCardReceivers = new List<NonCardTriggerReceiver>();
	}
}
