/*
 * Holds the state of a single run, stored as the save file's currentRun, with static accessors for
 * the run, its deck, its current region and a per-node random seed. Initialize sets up a new run:
 * lives depend on a story event, the avatar figurine parts and skull teeth are random, and the
 * starting deck, consumables, totem tops and rigged draws depend on completed story events.
 * NextRegion raises the tier, picks a region for it, generates a map and puts the player on its
 * root node.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class RunState
	{
		/// <summary>
		/// Combines node id and tier, so node 7 in tier 2 gives 7 + 2 × 100 = 207.
		/// </summary>
		public static int RandomSeed
		{
			get
			{
				return RunState.Run.currentNodeId + RunState.Run.regionTier * 100;
			}
		}

		public static RunState Run
		{
			get
			{
				return SaveManager.SaveFile.currentRun;
			}
		}

		public static List<CardInfo> DeckList
		{
			get
			{
				return RunState.Run.playerDeck.Cards;
			}
		}

		/// <summary>
		/// Part 3 and Grimora saves always get one fixed region loaded through ResourceBank; other
		/// saves look the region up by tier and index in RegionProgression.
		/// </summary>
		public static RegionData CurrentMapRegion
		{
			get
			{
				if (SaveManager.SaveFile.IsPart3 || SaveManager.SaveFile.IsGrimora)
				{
					return ResourceBank.Get<RegionData>("Data/Map/Regions/!TEST_PART3");
				}
				return RegionProgression.Instance.regions[RunState.Run.regionTier][RunState.Run.regionIndex];
			}
		}

		public static int CurrentRegionTier
		{
			get
			{
				return RunState.Run.regionTier;
			}
		}

		public void Initialize()
		{
			this.playerDeck = new DeckInfo();
			// Lives and max lives are both 3 once CandleArmFound is completed, otherwise 2.
			this.playerLives = (this.maxPlayerLives = (StoryEventsData.EventCompleted(StoryEvent.CandleArmFound) ? 3 : 2));
			this.difficultyModifier = 1;
			this.playerAvatarHead = CompositeFigurine.RandomType();
			this.playerAvatarBody = CompositeFigurine.RandomType();
			this.playerAvatarArms = CompositeFigurine.RandomType();
			this.riggedDraws = new List<string>();
			this.storyEventsCompleted = new List<StoryEvent>();
			this.consumables = new List<string>();
			this.totems = new List<TotemDefinition>();
			this.totemTops = new List<Tribe>();
			this.totemBottoms = new List<Ability>();
			this.skullTeeth = FreeTeethSkull.GetRandomNumTeeth();
			// Must follow the list creation above, because these helpers add to consumables,
			// totemTops and riggedDraws.
			this.InitializeStarterDeckAndItems();
			this.InitializeRiggedDraws();
		}

		/// <summary>
		/// The tier is raised before the index is picked, and both are set before generating,
		/// because CurrentMapRegion reads them.
		/// </summary>
		public void NextRegion()
		{
			this.regionTier++;
			this.regionIndex = RegionProgression.GetRandomRegionIndexForTier(this.regionTier);
			this.map = MapGenerator.GenerateMap(RunState.CurrentMapRegion, 3, 13, null, null);
			this.currentNodeId = this.map.RootNode.id;
		}

		/// <summary>
		/// Picks the starting deck by story progress. After Part3Completed, a completed last run's
		/// deck is reused without its TalkingCardChooser and RandomConsumable cards and without
		/// boons, and a deck that ends up with fewer than 5 cards is replaced by random cards.
		/// After the tutorial run, the standard player deck is used along with starting
		/// consumables. Before that, a fixed four-card deck is used.
		/// </summary>
		private void InitializeStarterDeckAndItems()
		{
			if (StoryEventsData.EventCompleted(StoryEvent.Part3Completed))
			{
				if (SaveManager.SaveFile.LastRun != null && SaveManager.SaveFile.LastRun.completed)
				{
					this.playerDeck = SaveManager.SaveFile.LastRun.playerDeck;
					// Cards to drop are collected first and then removed by checking membership in
					// that list.
					List<CardInfo> cardsToRemove = this.playerDeck.Cards.FindAll((CardInfo x) => x.SpecialAbilities.Contains(SpecialTriggeredAbility.TalkingCardChooser) || x.HasAbility(Ability.RandomConsumable));
					this.playerDeck.Cards.RemoveAll((CardInfo x) => cardsToRemove.Contains(x));
					this.playerDeck.ClearBoons();
				}
				if (this.playerDeck.Cards.Count < 5)
				{
					this.playerDeck = new DeckInfo();
					this.playerDeck.FillWithRandomPart1Cards(3);
				}
			}
			else if (StoryEventsData.EventCompleted(StoryEvent.TutorialRunCompleted))
			{
				this.playerDeck.InitializeAsPlayerDeck();
				this.consumables.Add("SquirrelBottle");
				// SpecialDagger replaces Pliers once it has been discovered; FishHook is added on
				// top when unlocked.
				if (StoryEventsData.EventCompleted(StoryEvent.SpecialDaggerDiscovered))
				{
					this.consumables.Add("SpecialDagger");
				}
				else
				{
					this.consumables.Add("Pliers");
				}
				if (StoryEventsData.EventCompleted(StoryEvent.FishHookUnlocked))
				{
					this.consumables.Add("FishHook");
				}
			}
			else
			{
				this.playerDeck.Cards.Clear();
				this.playerDeck.AddCard(CardLoader.GetCardByName("Stoat_Talking"));
				this.playerDeck.AddCard(CardLoader.GetCardByName("Wolf"));
				this.playerDeck.AddCard(CardLoader.GetCardByName("Wolf"));
				this.playerDeck.AddCard(CardLoader.GetCardByName("Snapper"));
			}
			// Totem tops are added on every path; Insect also needs SquirrelHeadDiscovered.
			if (StoryEventsData.EventCompleted(StoryEvent.SquirrelHeadDiscovered))
			{
				this.totemTops.Add(Tribe.Squirrel);
				if (StoryEventsData.EventCompleted(StoryEvent.BeeFigurineFound))
				{
					this.totemTops.Add(Tribe.Insect);
				}
			}
		}

		/// <summary>
		/// At most one talking-card pair is rigged, with the stinkbug pair checked first; each pair
		/// is used only while its reunion event is incomplete.
		/// </summary>
		private void InitializeRiggedDraws()
		{
			if (StoryEventsData.EventCompleted(StoryEvent.StinkbugCardDiscovered) && !StoryEventsData.EventCompleted(StoryEvent.StinkbugStoatReunited))
			{
				this.riggedDraws.Add("Stinkbug_Talking");
				this.riggedDraws.Add("Stoat_Talking");
				return;
			}
			if (StoryEventsData.EventCompleted(StoryEvent.TalkingWolfCardDiscovered) && !StoryEventsData.EventCompleted(StoryEvent.StoatWolfReunited))
			{
				this.riggedDraws.Add("Wolf_Talking");
				this.riggedDraws.Add("Stoat_Talking");
			}
		}

		private const int DEFAULT_PLAYER_LIVES = 2;

		private const int DEFAULT_DIFFICULTY_MOD = 1;

		public DeckInfo playerDeck;

		public List<TotemDefinition> totems;

		public List<Tribe> totemTops;

		public List<Ability> totemBottoms;

		public List<string> consumables;

		public int currency;

		public int playerLives;

		public int maxPlayerLives;

		public int difficultyModifier;

		public List<StoryEvent> storyEventsCompleted;

		public EyeballState eyeState;

		public bool runIntroCompleted;

		public bool leshyBossBattle;

		public List<string> riggedDraws;

		public bool bonelordPuzzleActive;

		public int skullTeeth;

		public bool survivorsDead;

		public MapData map;

		public int currentNodeId;

		public int regionTier;

		public int regionIndex;

		public CompositeFigurine.FigurineType playerAvatarHead;

		public CompositeFigurine.FigurineType playerAvatarArms;

		public CompositeFigurine.FigurineType playerAvatarBody;

		public RunState.CauseOfDeath causeOfDeath;

		public bool completed;

		public string deathcardName;

		/// <summary>
		/// Records which opponent type ended the run.
		/// </summary>
		public class CauseOfDeath
		{
			public CauseOfDeath(Opponent.Type opponent)
			{
				this.opponentType = opponent;
			}

			public Opponent.Type opponentType;
		}
	}
}
