/*
 * Builds PlayableCard objects from CardInfo and delivers them to the player's hand.
 * SpawnPlayableCard chooses the giant or the normal prefab by the Giant trait and applies the
 * info. The copied-mods variant first merges another card's mods into that info. The
 * SpawnCardToHand overloads chain into one another: an optional delay, then spawning, temporary
 * mods, the callback and finally waiting on PlayerHand.AddCardToHand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;

namespace DiskCardGame
{
	public class CardSpawner : Singleton<CardSpawner>
	{
		public GameObject PlayableCardPrefab
		{
			get
			{
				return this.playableCardPrefab;
			}
		}

		public GameObject GiantPlayableCardPrefab
		{
			get
			{
				return this.giantPlayableCardPrefab;
			}
		}

		public static PlayableCard SpawnPlayableCard(CardInfo info)
		{
			GameObject cardObject;
			if (info.HasTrait(Trait.Giant))
			{
				cardObject = UnityEngine.Object.Instantiate<GameObject>(Singleton<CardSpawner>.Instance.GiantPlayableCardPrefab);
			}
			else
			{
				cardObject = UnityEngine.Object.Instantiate<GameObject>(Singleton<CardSpawner>.Instance.PlayableCardPrefab);
			}
			PlayableCard card = cardObject.GetComponent<PlayableCard>();
			card.SetInfo(info);
			return card;
		}

		public static PlayableCard SpawnPlayableCardWithCopiedMods(CardInfo info, PlayableCard copyFrom, Ability excludedAbility)
		{
			// Changes the caller's info: it appends every copyable permanent mod of copyFrom, then
			// removes only the first mod that grants excludedAbility. If no mod grants it, Find
			// returns null and Remove removes nothing.
			info.Mods.AddRange(copyFrom.Info.Mods.FindAll((CardModificationInfo x) => !x.nonCopyable));
			info.Mods.Remove(info.Mods.Find((CardModificationInfo x) => x.abilities.Exists((Ability a) => excludedAbility == a)));
			PlayableCard result = CardSpawner.SpawnPlayableCard(info);
			result.CopyTemporaryMods(copyFrom);
			// Temporary mods are copied after spawning, and only the first one that grants
			// excludedAbility is removed.
			result.RemoveTemporaryMod(result.TemporaryMods.Find((CardModificationInfo x) => x.abilities.Exists((Ability a) => excludedAbility == a)), true);
			return result;
		}

		public IEnumerator SpawnCardToHand(CardInfo info, float waitTime = 0.25f)
		{
			yield return this.SpawnCardToHand(info, null, waitTime, null);
			yield break;
		}

		public IEnumerator SpawnCardToHand(CardInfo info, List<CardModificationInfo> temporaryMods, float waitTime = 0.25f, Action<PlayableCard> cardSpawnedCallback = null)
		{
			yield return new WaitForSeconds(waitTime);
			// Uses the serialized spawnedPositionOffset and no on-drawn trigger delay.
			yield return this.SpawnCardToHand(info, temporaryMods, this.spawnedPositionOffset, 0f, cardSpawnedCallback);
			yield break;
		}

		public IEnumerator SpawnCardToHand(CardInfo info, List<CardModificationInfo> temporaryMods, Vector3 spawnOffset, float onDrawnTriggerDelay, Action<PlayableCard> cardSpawnedCallback = null)
		{
			PlayableCard card = CardSpawner.SpawnPlayableCard(info);
			if (temporaryMods != null)
			{
				foreach (CardModificationInfo mod in temporaryMods)
				{
					card.AddTemporaryMod(mod);
				}
			}
			if (cardSpawnedCallback != null)
			{
				// The callback sees the card after its temporary mods are applied but before it
				// enters the hand.
				cardSpawnedCallback(card);
			}
			yield return Singleton<PlayerHand>.Instance.AddCardToHand(card, spawnOffset, onDrawnTriggerDelay);
			yield break;
		}

		[SerializeField]
		private GameObject playableCardPrefab;

		[SerializeField]
		private GameObject giantPlayableCardPrefab;

		[SerializeField]
		private Vector3 spawnedPositionOffset;
	}
}
