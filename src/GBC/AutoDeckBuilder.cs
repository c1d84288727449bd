/*
 * Fills a partial deck up to 20 cards from a card collection, picking one card per pass in a
 * greedy loop. Gem colours to favour are read first from the deck, or from the collection when the
 * deck shows none, and at most two are kept. Each pass re-ranks the remaining candidates by power
 * minus squared cost tier plus a synergy bonus measured against the current deck. It then adds
 * either a card that supplies a resource the deck is short of, or the best-ranked card whose costs
 * the deck can still pay.
 */
using System;
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;

namespace GBC
{
	public class AutoDeckBuilder
	{
		public static List<CardInfo> CompleteDeck(List<CardInfo> existingDeck, List<CardInfo> collection)
		{
			// Working copies: the loop removes picks from candidates and appends to deck, while
			// the caller's lists stay untouched (the CardInfo objects themselves are shared).
			List<CardInfo> candidates = new List<CardInfo>(collection);
			List<CardInfo> deck = new List<CardInfo>(existingDeck);
			List<GemType> gemTypes = GetDominantGemTypesFromDeck(deck);
			if (gemTypes.Count == 0) {
				gemTypes = GetDominantGemTypesFromCollection(candidates);
			}
			// Colours come back ranked, so dropping index 2 keeps the two strongest.
			if (gemTypes.Count == 3) {
				gemTypes.RemoveAt(2);
			}
			// Fixed here once; clearing gemTypes later does not turn gem costs off for a gems
			// deck.
			bool isGemsDeck = gemTypes.Count > 0;
			while (deck.Count < 20 && candidates.Count > 0) {
				// From the 16th card on, colour forcing stops and the last picks are chosen on
				// rank and affordability alone.
				if (deck.Count >= 16) {
					gemTypes.Clear();
				}
				// Re-sorted every pass because the synergy part of the score depends on what is
				// already in the deck; candidates[0] and each Find below then yield the
				// best-ranked match.
				SortCardsByCostPowerRatio(candidates, deck);
				if (!DeckIsAffordable(deck))
				{
					CardInfo sourceCardToTransfer = null;
					bool allowBloodCost = true;
					bool allowBoneCost = true;
					bool allowGemCost = true;
					// Deficits are checked bone, blood, then gem, and each later check overwrites
					// sourceCardToTransfer, so a gem shortfall outranks blood and blood outranks
					// bones.
					if (GetBoneBalance(deck) < 0) {
						allowBoneCost = false;
						sourceCardToTransfer = candidates.Find((CardInfo x) => {
							// Gem-trait cards count as bone sources only when the deck is building
							// around gems.
							return CardIsBoneSource(x) && (isGemsDeck || !x.HasTrait(Trait.Gem));
						});
					}
					if (GetBloodBalance(deck) < 0) {
						allowBloodCost = false;
						sourceCardToTransfer = candidates.Find((CardInfo x) => {
							return CardIsBloodSource(x);
						});
					}
					if (GetGreenGemBalance(deck) < 0) {
						allowGemCost = false;
						sourceCardToTransfer = candidates.Find((CardInfo x) => {
							return CardIsGemSource(x, Ability.GainGemGreen);
						});
					} else if (GetOrangeGemBalance(deck) < 0) {
						allowGemCost = false;
						sourceCardToTransfer = candidates.Find((CardInfo x) => {
							return CardIsGemSource(x, Ability.GainGemOrange);
						});
					} else if (GetBlueGemBalance(deck) < 0) {
						allowGemCost = false;
						sourceCardToTransfer = candidates.Find((CardInfo x) => {
							return CardIsGemSource(x, Ability.GainGemBlue);
						});
					}
					if (sourceCardToTransfer != null) {
						deck.Add(sourceCardToTransfer);
						candidates.Remove(sourceCardToTransfer);
					} else {
						// No source card was chosen, so the best card is taken with every cost
						// type currently in deficit excluded; gem costs also stay excluded for
						// non-gem decks.
						TransferBestCardToDeck(deck, candidates, allowBloodCost, allowBoneCost, allowGemCost && isGemsDeck, gemTypes);
					}
				}
				else
				{
					TransferBestCardToDeck(deck, candidates, true, true, isGemsDeck, gemTypes);
				}
			}
			return deck;
		}

		/// <summary>
		/// Moves one card from collection to deck, expecting collection sorted best-first and
		/// non-empty. It prefers cards costing a forced colour, then the best non-Gem-trait card
		/// whose costs are all allowed, and as a last resort the easiest card to play.
		/// </summary>
		private static void TransferBestCardToDeck(List<CardInfo> deck, List<CardInfo> collection, bool allowBloodCost, bool allowBoneCost, bool allowGemCost, List<GemType> forceGemTypes)
		{
			List<CardInfo> candidates = null;
			if (allowGemCost && forceGemTypes.Count > 0) {
				candidates = collection.FindAll((CardInfo c) => {
					return !c.HasTrait(Trait.Gem) && c.GemsCost.Exists((GemType g) => {
						return forceGemTypes.Contains(g);
					});
				});
			}
			if (candidates == null || candidates.Count == 0) {
				candidates = collection.FindAll((CardInfo x) => {
					return !x.HasTrait(Trait.Gem) && ((allowBloodCost || x.BloodCost == 0) && ((allowBoneCost || x.BonesCost == 0) && (allowGemCost || x.GemsCost.Count == 0)));
				});
			}
			CardInfo cardToTransfer = null;
			if (candidates.Count > 0) {
				cardToTransfer = candidates[0];
			} 
			// Every filter came up empty; this fallback ignores cost permissions and the Gem
			// trait, sorting a copy ascending by ease so the collection's ranking is kept.
			if (cardToTransfer == null) {
				List<CardInfo> easyToPlayCandidates = new List<CardInfo>(collection);
				easyToPlayCandidates.Sort(delegate(CardInfo a, CardInfo b) {
					return GetEasyToPlayScore(a) - GetEasyToPlayScore(b);
				});
				cardToTransfer = easyToPlayCandidates[0];
			}
			deck.Add(cardToTransfer);
			collection.Remove(cardToTransfer);
		}

		/// <summary>
		/// Lower means easier. A tier 1 card with no gem cost scores 1, a tier 0 Gem-trait card 2,
		/// and a tier 2 card with a gem cost 12.
		/// </summary>
		private static int GetEasyToPlayScore(CardInfo c) {
			return c.CostTier + (c.GemsCost.Count > 0 ? 10 : 0) + (c.HasTrait(Trait.Gem) ? 2 : 0) + (c.HasAbility(Ability.GemDependant) ? 10 : 0);
		}

		private static bool DeckIsAffordable(List<CardInfo> deck)
		{
			return GetBloodBalance(deck) >= 0 && GetBoneBalance(deck) >= 0 && GetGreenGemBalance(deck) >= 0 && GetOrangeGemBalance(deck) >= 0 && GetBlueGemBalance(deck) >= 0;
		}

		/// <summary>
		/// Each blood source adds one sacrifice and every other card subtracts its blood cost;
		/// three sources plus one card costing 2 gives 3 - 2 = 1.
		/// </summary>
		private static int GetBloodBalance(List<CardInfo> deck)
		{
			int bloodBalance = 0;
			foreach (CardInfo c in deck) {
				if (CardIsBloodSource(c)) {
					bloodBalance++;
				} else {
					bloodBalance -= c.BloodCost;
				}
			}
			return bloodBalance;
		}

		/// <summary>
		/// Counts low-cost bone-free cards as sources, adds extra for diggers and quadruple-bone
		/// cards, then charges every card its bone cost plus one. Four sources and a card costing 2
		/// bones give 4 - (4 + 3) = -3.
		/// </summary>
		private static int GetBoneBalance(List<CardInfo> deck)
		{
			int numBoneSources = 0;
			foreach (CardInfo c in deck) {
				if (CardIsBoneSource(c)) {
					numBoneSources++;
				}
			}
			foreach (CardInfo c2 in deck) {
				// The running total changes inside this pass, so whether a QuadrupleBones card
				// passes the over-four test depends on how many diggers precede it in deck order.
				if (numBoneSources > 0 && c2.HasAbility(Ability.BoneDigger)) {
					numBoneSources++;
				}
				if (numBoneSources > 4 && c2.HasAbility(Ability.QuadrupleBones)) {
					numBoneSources += 2;
				}
			}
			foreach (CardInfo c3 in deck) {
				numBoneSources -= c3.BonesCost + 1;
			}
			return numBoneSources;
		}

		private static int GetGreenGemBalance(List<CardInfo> deck)
		{
			return GetGemBalance(deck, GemType.Green, Ability.GainGemGreen);
		}

		private static int GetOrangeGemBalance(List<CardInfo> deck)
		{
			return GetGemBalance(deck, GemType.Orange, Ability.GainGemOrange);
		}

		private static int GetBlueGemBalance(List<CardInfo> deck)
		{
			return GetGemBalance(deck, GemType.Blue, Ability.GainGemBlue);
		}

		/// <summary>
		/// Plus one per card producing this colour (or all three), minus one per other card whose
		/// gem cost includes it; a card that both produces and costs the colour counts only as a
		/// source.
		/// </summary>
		private static int GetGemBalance(List<CardInfo> deck, GemType gem, Ability gemAbility)
		{
			int gemBalance = 0;
			foreach (CardInfo c in deck) {
				if (CardIsGemSource(c, gemAbility)) {
					gemBalance++;
				} else if (c.GemsCost.Contains(gem)) {
					gemBalance--;
				}
			}
			return gemBalance;
		}

		private static bool CardIsBloodSource(CardInfo card)
		{
			return card.Sacrificable && !card.HasAbility(Ability.GemDependant) && CardIsLowCost(card);
		}

		private static bool CardIsBoneSource(CardInfo card)
		{
			return card.BonesCost == 0 && CardIsLowCost(card);
		}

		private static bool CardIsGemSource(CardInfo card, Ability gemAbility)
		{
			return card.HasAbility(gemAbility) || card.HasAbility(Ability.GainGemTriple);
		}

		private static bool CardUsesBones(CardInfo card)
		{
			return card.BonesCost > 0 || card.HasAbility(Ability.ActivatedDrawSkeleton) || card.HasAbility(Ability.ActivatedStatsUp);
		}

		/// <summary>
		/// Ranks three colour groups and a colourless group by average score and returns, best
		/// first, each colour with at least six cards costing it and at least three producing it.
		/// </summary>
		private static List<GemType> GetDominantGemTypesFromCollection(List<CardInfo> cards)
		{
			List<CardInfo> greenCostCards = cards.FindAll((CardInfo x) => {
				return x.GemsCost.Contains(GemType.Green) || x.name == "Pupil" || x.name == "SkeletonMage";
			});
			List<CardInfo> greenGemSources = cards.FindAll((CardInfo x) => {
				return CardIsGemSource(x, Ability.GainGemGreen);
			});
			List<CardInfo> orangeCostCards = cards.FindAll((CardInfo x) => {
				return x.GemsCost.Contains(GemType.Orange) || x.name == "Pupil" || x.name == "SkeletonMage";
			});
			List<CardInfo> orangeGemSources = cards.FindAll((CardInfo x) => {
				return CardIsGemSource(x, Ability.GainGemOrange);
			});
			List<CardInfo> blueCostCards = cards.FindAll((CardInfo x) => {
				return x.GemsCost.Contains(GemType.Blue) || x.name == "Pupil" || x.name == "SkeletonMage";
			});
			List<CardInfo> blueGemSources = cards.FindAll((CardInfo x) => {
				return CardIsGemSource(x, Ability.GainGemBlue);
			});
			List<CardInfo> nonGemCards = cards.FindAll((CardInfo x) => {
				return x.GemsCost.Count == 0 && !x.HasTrait(Trait.Gem);
			});
			List<List<CardInfo>> cardLists = new List<List<CardInfo>>();
			cardLists.Add(greenCostCards);
			cardLists.Add(orangeCostCards);
			cardLists.Add(blueCostCards);
			cardLists.Add(nonGemCards);
			// Descending by average score without synergy, so the groups with the strongest cards
			// are examined first.
			cardLists.Sort(delegate(List<CardInfo> a, List<CardInfo> b) {
				return GetAverageCostPowerRatioOfCards(b) - GetAverageCostPowerRatioOfCards(a);
			});
			List<GemType> dominantGemTypes = new List<GemType>();
			foreach (List<CardInfo> currentCardCategory in cardLists) {
				if (currentCardCategory == nonGemCards) {
					int numDuplicates = cards.FindAll((CardInfo x) => {
						return x.name == "Pupil";
					}).Count;
					// Each Pupil sits in all three cost lists, so subtracting two per Pupil counts
					// it once here. Example: 15 colourless cards against 6 green costs and 3 green
					// sources gives 15 > 9, so no colour ranked below the colourless group is
					// added.
					if (nonGemCards.Count > greenCostCards.Count + orangeCostCards.Count + blueCostCards.Count + greenGemSources.Count + orangeGemSources.Count + blueGemSources.Count - (numDuplicates * 2)) {
						break;
					}
				}
				if (currentCardCategory.Count >= 6) {
					if (currentCardCategory == greenCostCards && greenGemSources.Count >= 3) {
						dominantGemTypes.Add(GemType.Green);
					} else if (currentCardCategory == orangeCostCards && orangeGemSources.Count >= 3) {
						dominantGemTypes.Add(GemType.Orange);
					} else if (currentCardCategory == blueCostCards && blueGemSources.Count >= 3) {
						dominantGemTypes.Add(GemType.Blue);
					}
				}
			}
			return dominantGemTypes;
		}

		/// <summary>
		/// Counts cards per colour (costing or producing it) and colourless cards, then returns
		/// colours in count order until the colourless group is reached. Example: 5 green, 4
		/// colourless, 2 blue gives just Green; an empty deck gives an empty list, sending the
		/// caller to the collection.
		/// </summary>
		private static List<GemType> GetDominantGemTypesFromDeck(List<CardInfo> cards)
		{
			List<GemType> dominantGemTypes = new List<GemType>();
			List<CardInfo> greenCostCards = cards.FindAll((CardInfo x) => {
				return x.GemsCost.Contains(GemType.Green) || CardIsGemSource(x, Ability.GainGemGreen);
			});
			List<CardInfo> orangeCostCards = cards.FindAll((CardInfo x) => {
				return x.GemsCost.Contains(GemType.Orange) || CardIsGemSource(x, Ability.GainGemOrange);
			});
			List<CardInfo> blueCostCards = cards.FindAll((CardInfo x) => {
				return x.GemsCost.Contains(GemType.Blue) || CardIsGemSource(x, Ability.GainGemBlue);
			});
			List<CardInfo> nonGemCards = cards.FindAll((CardInfo x) => {
				return x.GemsCost.Count == 0 && !x.HasTrait(Trait.Gem);
			});
			List<List<CardInfo>> cardLists = new List<List<CardInfo>>();
			cardLists.Add(greenCostCards);
			cardLists.Add(orangeCostCards);
			cardLists.Add(blueCostCards);
			cardLists.Add(nonGemCards);
			cardLists.Sort(delegate(List<CardInfo> a, List<CardInfo> b) {
				return b.Count - a.Count;
			});
			foreach (List<CardInfo> cardCategory in cardLists) {
				if (cardCategory.Count > 0) {
					if (cardCategory == greenCostCards) {
						dominantGemTypes.Add(GemType.Green);
					} else if (cardCategory == orangeCostCards) {
						dominantGemTypes.Add(GemType.Orange);
					} else if (cardCategory == blueCostCards) {
						dominantGemTypes.Add(GemType.Blue);
					} else {
						// Empty groups are skipped, so only a non-empty colourless group ends the
						// scan; a tie between it and a colour may fall either way since List.Sort
						// is not stable.
						break;
					}
				}
			}
			return dominantGemTypes;
		}

		private static bool CardIsLowCost(CardInfo card)
		{
			// Tier 0 with no bone cost, or tier 1 costing exactly one energy; shared by the blood
			// and bone source tests.
			return (card.CostTier == 0 && card.BonesCost == 0) || (card.CostTier == 1 && card.EnergyCost == 1);
		}

		private static void SortCardsByCostPowerRatio(List<CardInfo> cards, List<CardInfo> existingDeck)
		{
			cards.Sort(delegate(CardInfo a, CardInfo b) {
				// Descending order; synergy is recomputed for both cards on every comparison.
				return GetCostPowerRatio(b, GetSynergyBonus(b, existingDeck)) - GetCostPowerRatio(a, GetSynergyBonus(a, existingDeck));
			});
		}

		private static int GetAverageCostPowerRatioOfCards(List<CardInfo> cards)
		{
			int totalPower = 0;
			cards.ForEach(delegate(CardInfo x)
			{
				totalPower += GetCostPowerRatio(x, 0);
			});
			return Mathf.RoundToInt((float)totalPower / (float)cards.Count);
		}

		private static int GetCostPowerRatio(CardInfo c, int synergyBonus)
		{
			// Power and synergy are scaled by 100 and the squared cost tier subtracted: power 5,
			// synergy 1, tier 2 gives 600 - 400 = 200.
			return (c.PowerLevel + synergyBonus) * 100 - Mathf.RoundToInt(Mathf.Pow((float)c.CostTier, 2f) * 100f);
		}

		/// <summary>
		/// Combo abilities start with a penalty that matching partners among otherCards pay back;
		/// the last three rules give a small bonus while few other cards use the same resource.
		/// </summary>
		private static int GetSynergyBonus(CardInfo c, List<CardInfo> otherCards)
		{
			int synergy = 0;
			if (c.HasConduitAbility()) {
				synergy -= 4;
				if (c.Abilities.Contains(Ability.ConduitNull)) {
					synergy += otherCards.FindAll((CardInfo x) => {
						return x != c && x.HasConduitAbility() && !x.HasAbility(Ability.ConduitNull);
					}).Count * 2;
				} else {
					synergy += otherCards.FindAll((CardInfo x) => {
						return x != c && x.HasConduitAbility();
					}).Count * 2;
				}
			}
			if (c.BloodCost == 2) {
				synergy += otherCards.FindAll((CardInfo x) => {
					return x != c && x.HasAbility(Ability.Sacrificial);
				}).Count;
				// Mathf.RoundToInt rounds halves to even, so one TripleBlood card adds 0 here and
				// three add 2.
				synergy += Mathf.RoundToInt(otherCards.FindAll((CardInfo x) => {
					return x != c && x.HasAbility(Ability.TripleBlood);
				}).Count * 0.5f);
			}
			if (c.BloodCost >= 3) {
				synergy -= 2;
				synergy += otherCards.FindAll((CardInfo x) => {
					return x != c && x.HasAbility(Ability.TripleBlood);
				}).Count;
			}
			if (c.HasAbility(Ability.TripleBlood)) {
				synergy -= 2;
				synergy += otherCards.FindAll((CardInfo x) => {
					return x != c && x.BloodCost >= 3;
				}).Count;
				synergy += Mathf.RoundToInt(otherCards.FindAll((CardInfo x) => {
					return x != c && x.BloodCost == 2;
				}).Count * 0.5f);
			}
			if (c.HasAbility(Ability.Sacrificial)) {
				synergy -= 3;
				synergy += Mathf.RoundToInt(otherCards.FindAll((CardInfo x) => {
					return x != c && x.BloodCost >= 1;
				}).Count * 0.5f);
			}
			if (c.HasAbility(Ability.GainBattery)) {
				synergy += otherCards.FindAll((CardInfo x) => {
					return x != c && x.EnergyCost >= 4;
				}).Count;
				synergy += otherCards.FindAll((CardInfo x) => {
					// Integer division: one activated energy card adds nothing, two add 1. This
					// count has no x != c exclusion.
					return x.HasAbility(Ability.ActivatedEnergyToBones) || x.HasAbility(Ability.ActivatedRandomPowerEnergy) || x.HasAbility(Ability.ActivatedStatsUpEnergy);
				}).Count / 2;
			}
			if (c.EnergyCost >= 4) {
				synergy += otherCards.FindAll((CardInfo x) => {
					return x != c && x.HasAbility(Ability.GainBattery);
				}).Count;
			}
			if (c.HasAbility(Ability.GemDependant)) {
				synergy -= 4;
				synergy += otherCards.FindAll((CardInfo x) => {
					return x != c && x.HasTrait(Trait.Gem);
				}).Count;
			}
			if (c.EnergyCost > 1) {
				int numOtherEnergyCards = otherCards.FindAll((CardInfo x) => {
					return x.EnergyCost > 1;
				}).Count;
				// Up to +3 while few other cards cost energy: two others add 1, three or more add
				// 0.
				synergy += Mathf.Max(0, 3 - numOtherEnergyCards);
			}
			if (CardUsesBones(c)) {
				int numOtherBoneCards = otherCards.FindAll((CardInfo x) => {
					return CardUsesBones(x);
				}).Count;
				synergy += Mathf.Max(0, 3 - numOtherBoneCards);
			}
			if (c.BloodCost > 0) {
				int numOtherBloodcards = otherCards.FindAll((CardInfo x) => {
					return x.BloodCost > 0;
				}).Count;
				synergy += Mathf.Max(0, 2 - numOtherBloodcards);
			}
			return synergy;
		}
	}
}
