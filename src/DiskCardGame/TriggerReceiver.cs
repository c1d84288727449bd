/*
 * Base for anything that reacts to triggers. Each event has a RespondsTo query that returns false
 * and an On coroutine that does nothing, and subclasses override them in pairs.
 * GlobalTriggerHandler asks the query first and only then runs the coroutine. Destroy defers
 * removal while a response is running, and GetRandomSeed gives a seed that changes as triggers are
 * counted during a battle.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
	public class TriggerReceiver : ManagedBehaviour
	{
		/// <summary>
		/// Returns 0 by default. Dispatch in GlobalTriggerHandler follows list order and does not
		/// consult this value.
		/// </summary>
		public virtual int Priority
		{
			get { return 0; }
		}

		/// <summary>
		/// Write-only from outside: TriggerSequence sets it around a response, and Destroy reads
		/// it.
		/// </summary>
		public bool Activating { private get; set; }

		public bool DestroyAfterActivation { get; private set; }

		/// <summary>
		/// During a response this only sets a flag, and TriggerSequence destroys the receiver after
		/// the response coroutine ends. The component therefore still exists for the rest of its
		/// own response.
		/// </summary>
		public void Destroy()
		{
			if (Activating)
			{
				DestroyAfterActivation = true;
			}
			else
			{
				// Resolves to UnityEngine.Object.Destroy on this component, not to this method,
				// because that overload takes an argument.
				Destroy(this);
			}
		}

		public virtual bool RespondsToUpkeep(bool playerUpkeep)
		{
			return false;
		}

		public virtual IEnumerator OnUpkeep(bool playerUpkeep)
		{
			yield break;
		}

		public virtual bool RespondsToDrawn()
		{
			return false;
		}

		public virtual IEnumerator OnDrawn()
		{
			yield break;
		}

		public virtual bool RespondsToOtherCardDrawn(PlayableCard card)
		{
			return false;
		}

		public virtual IEnumerator OnOtherCardDrawn(PlayableCard card)
		{
			yield break;
		}

		public virtual bool RespondsToPlayFromHand()
		{
			return false;
		}

		public virtual IEnumerator OnPlayFromHand()
		{
			yield break;
		}

		public virtual bool RespondsToResolveOnBoard()
		{
			return false;
		}

		public virtual IEnumerator OnResolveOnBoard()
		{
			yield break;
		}

		public virtual bool RespondsToOtherCardResolve(PlayableCard otherCard)
		{
			return false;
		}

		public virtual IEnumerator OnOtherCardResolve(PlayableCard otherCard)
		{
			yield break;
		}

		public virtual bool RespondsToOtherCardAssignedToSlot(PlayableCard otherCard)
		{
			return false;
		}

		public virtual IEnumerator OnOtherCardAssignedToSlot(PlayableCard otherCard)
		{
			yield break;
		}

		public virtual bool RespondsToSacrifice()
		{
			return false;
		}

		public virtual IEnumerator OnSacrifice()
		{
			yield break;
		}

		public virtual bool RespondsToSlotTargetedForAttack(CardSlot slot, PlayableCard attacker)
		{
			return false;
		}

		public virtual IEnumerator OnSlotTargetedForAttack(CardSlot slot, PlayableCard attacker)
		{
			yield break;
		}

		public virtual bool RespondsToCardGettingAttacked(PlayableCard source)
		{
			return false;
		}

		public virtual IEnumerator OnCardGettingAttacked(PlayableCard card)
		{
			yield break;
		}

		public virtual bool RespondsToTakeDamage(PlayableCard source)
		{
			return false;
		}

		public virtual IEnumerator OnTakeDamage(PlayableCard source)
		{
			yield break;
		}

		public virtual bool RespondsToDealDamage(int amount, PlayableCard target)
		{
			return false;
		}

		public virtual IEnumerator OnDealDamage(int amount, PlayableCard target)
		{
			yield break;
		}

		public virtual bool RespondsToDealDamageDirectly(int amount)
		{
			return false;
		}

		public virtual IEnumerator OnDealDamageDirectly(int amount)
		{
			yield break;
		}

		public virtual bool RespondsToOtherCardDealtDamage(PlayableCard attacker, int amount, PlayableCard target)
		{
			return false;
		}

		public virtual IEnumerator OnOtherCardDealtDamage(PlayableCard attacker, int amount, PlayableCard target)
		{
			yield break;
		}

		public virtual bool RespondsToDie(bool wasSacrifice, PlayableCard killer)
		{
			return false;
		}

		public virtual IEnumerator OnDie(bool wasSacrifice, PlayableCard killer)
		{
			yield break;
		}

		public virtual bool RespondsToPreDeathAnimation(bool wasSacrifice)
		{
			return false;
		}

		public virtual IEnumerator OnPreDeathAnimation(bool wasSacrifice)
		{
			yield break;
		}

		public virtual bool RespondsToOtherCardPreDeath(CardSlot deathSlot, bool fromCombat, PlayableCard killer)
		{
			return false;
		}

		public virtual IEnumerator OnOtherCardPreDeath(CardSlot deathSlot, bool fromCombat, PlayableCard killer)
		{
			yield break;
		}

		public virtual bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
		{
			return false;
		}

		public virtual IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
		{
			yield break;
		}

		public virtual bool RespondsToAttackEnded()
		{
			return false;
		}

		public virtual IEnumerator OnAttackEnded()
		{
			yield break;
		}

		public virtual bool RespondsToTurnEnd(bool playerTurnEnd)
		{
			return false;
		}

		public virtual IEnumerator OnTurnEnd(bool playerTurnEnd)
		{
			yield break;
		}

		/// <summary>
		/// Receives the ability being activated, but the response gets no argument, so any check on
		/// which ability was activated belongs in this query.
		/// </summary>
		public virtual bool RespondsToActivatedAbility(Ability ability)
		{
			return false;
		}

		public virtual IEnumerator OnActivatedAbility()
		{
			yield break;
		}

		/// <summary>
		/// Adds the save's current seed to NumTriggersThisBattle, which is already raised for the
		/// running trigger. With seed 100 and 7 triggers counted it returns 107; if the seed is
		/// unchanged, the next trigger's receiver gets 108.
		/// </summary>
		protected int GetRandomSeed()
		{
			return SaveManager.SaveFile.GetCurrentRandomSeed() + Singleton<GlobalTriggerHandler>.Instance.NumTriggersThisBattle;
		}
	}
}
