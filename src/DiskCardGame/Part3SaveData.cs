/*
 * Holds save state for a map-based mode, stored as the save file's part3Data: deck, currency,
 * lives, positions, reached checkpoints, a bloodstain, bounty and per-area progress. Initialize
 * creates the lists that the instance methods then read and change. Reaching a checkpoint or
 * respawning refills lives and rebuilds the item list from unlocked items. Respawning can also
 * move currency into a bloodstain, clears bounty and undoes battles cleared in the current zone.
 * Static helpers count defeated bosses from story events and look up the current world and area
 * from playerPos.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class Part3SaveData
	{
		public static Part3SaveData Data
		{
			get
			{
				return SaveManager.SaveFile.part3Data;
			}
		}

		/// <summary>
		/// Divides bounty by 45 as a float and floors it, so bounty 0 to 44 gives tier 0, 45 to 89
		/// gives tier 1 and 90 gives tier 2.
		/// </summary>
		public int BountyTier
		{
			get
			{
				return Mathf.FloorToInt((float)this.bounty / Part3SaveData.BOUNTY_TIER_AMOUNT);
			}
		}

		/// <summary>
		/// False while either index still holds its default of -1; both must be set to 0 or more.
		/// </summary>
		public bool ValidCanvasBossFace
		{
			get
			{
				return this.canvasBossEyeIndex >= 0 && this.canvasBossMouthIndex >= 0;
			}
		}

		/// <summary>
		/// Equals the defeated-boss count, so it ranges from 0 to 4.
		/// </summary>
		public static int GetDifficultyModifier()
		{
			return Part3SaveData.GetNumBossesDefeated();
		}

		/// <summary>
		/// Each of the four boss story events adds one when completed, in any order.
		/// </summary>
		public static int GetNumBossesDefeated()
		{
			int bossesDefeated = 0;
			if (StoryEventsData.EventCompleted(StoryEvent.PhotographerDefeated))
			{
				bossesDefeated++;
			}
			if (StoryEventsData.EventCompleted(StoryEvent.ArchivistDefeated))
			{
				bossesDefeated++;
			}
			if (StoryEventsData.EventCompleted(StoryEvent.TelegrapherDefeated))
			{
				bossesDefeated++;
			}
			if (StoryEventsData.EventCompleted(StoryEvent.CanvasDefeated))
			{
				bossesDefeated++;
			}
			return bossesDefeated;
		}

		public static HoloMapWorldData GetCurrentWorld()
		{
			return HoloMapDataLoader.GetWorldById(Part3SaveData.Data.playerPos.worldId);
		}

		/// <summary>
		/// Indexes the current world's area grid by the player's grid coordinates and returns the
		/// HoloMapArea component on that area's prefab, so playerPos must lie within that world's
		/// grid.
		/// </summary>
		public static HoloMapArea GetCurrentArea()
		{
			Part3SaveData.WorldPosition playerPos = Part3SaveData.Data.playerPos;
			return Part3SaveData.GetCurrentWorld().areas[playerPos.gridX, playerPos.gridY].prefab.GetComponent<HoloMapArea>();
		}

		public void Initialize()
		{
			this.deck = new DeckInfo();
			this.deckGemsDistribution = new int[]
			{
				3,
				3,
				4
			};
			this.sideDeckAbilities = new List<Ability>();
			this.areaData = new List<Part3SaveData.MapAreaStateData>();
			// The starting world id counts as reached from the start, so the zone checks below
			// never reset areas tagged with it.
			this.reachedCheckpoints = new List<string>
			{
				Part3SaveData.WORLD_START_POS.worldId
			};
			this.deck.Cards.Clear();
			this.deck.AddCard(CardLoader.GetCardByName("BatteryBot"));
			this.deck.AddCard(CardLoader.GetCardByName("Shieldbot"));
			this.deck.AddCard(CardLoader.GetCardByName("Sniper"));
			this.deck.AddCard(CardLoader.GetCardByName("CloserBot"));
			this.riggedDraws = new List<string>();
			// playerPos is a fresh copy of WORLD_START_POS, so moving the player leaves the shared
			// static start position unchanged; checkpointPos is a separate copy of that.
			this.playerPos = new Part3SaveData.WorldPosition(Part3SaveData.WORLD_START_POS.worldId, Part3SaveData.WORLD_START_POS.gridX, Part3SaveData.WORLD_START_POS.gridY);
			this.checkpointPos = new Part3SaveData.WorldPosition(this.playerPos);
			this.items = new List<string>();
			this.unlockedItems = new List<Part3SaveData.ItemUnlock>();
			this.playerMaxLives = 1;
			this.playerLives = 1;
			this.techAreaSatellitesOn = new bool[4];
			this.bountyHunterMods = new List<CardModificationInfo>();
			this.collectedTarots = new List<TraderTarotType>();
		}

		/// <summary>
		/// Refills lives to max and rebuilds items. Passing setCheckpointPos as false records the
		/// checkpoint id without moving the respawn position. An id is added to reachedCheckpoints
		/// at most once.
		/// </summary>
		public void OnReachedCheckpoint(string checkpointId, bool setCheckpointPos = true)
		{
			this.playerLives = this.playerMaxLives;
			this.RefreshItems();
			if (setCheckpointPos)
			{
				this.checkpointPos = new Part3SaveData.WorldPosition(this.playerPos);
			}
			if (!this.reachedCheckpoints.Contains(checkpointId))
			{
				this.reachedCheckpoints.Add(checkpointId);
			}
		}

		/// <summary>
		/// With createBloodstain, all current currency moves to a bloodstain at the player's
		/// position and replaces any earlier bloodstain and its amount; without it currency is
		/// kept. Bounty is cleared in either case, and battles cleared in the current zone are
		/// undone.
		/// </summary>
		public void OnRespawn(bool createBloodstain)
		{
			this.playerLives = this.playerMaxLives;
			this.RefreshItems();
			if (createBloodstain)
			{
				this.bloodstainPos = new Part3SaveData.WorldPosition(this.playerPos);
				this.bloodstainCurrency = this.currency;
				this.currency = 0;
			}
			this.bounty = 0;
			this.ResetBattlesInCurrentZone();
		}

		/// <summary>
		/// An area is in the current zone when its checkpointId equals the player's worldId and
		/// that id is not yet in reachedCheckpoints. For each such area, every direction in
		/// clearedBattles is removed from clearedDirections and then clearedBattles is emptied, so
		/// those directions are no longer marked cleared.
		/// </summary>
		public void ResetBattlesInCurrentZone()
		{
			foreach (Part3SaveData.MapAreaStateData mapAreaStateData in this.areaData)
			{
				if (!this.reachedCheckpoints.Contains(mapAreaStateData.checkpointId) && mapAreaStateData.checkpointId == this.playerPos.worldId)
				{
					mapAreaStateData.clearedBattles.ForEach(delegate(LookDirection x)
					{
						mapAreaStateData.clearedDirections.Remove(x);
					});
					mapAreaStateData.clearedBattles.Clear();
				}
			}
		}

		/// <summary>
		/// Uses the same zone test as ResetBattlesInCurrentZone and returns true at the first
		/// matching area with at least one cleared battle; an empty areaData gives false.
		/// </summary>
		public bool SomeBattlesCompletedInCurrentZone()
		{
			foreach (Part3SaveData.MapAreaStateData mapAreaStateData in this.areaData)
			{
				if (!this.reachedCheckpoints.Contains(mapAreaStateData.checkpointId) && mapAreaStateData.checkpointId == this.playerPos.worldId && mapAreaStateData.clearedBattles.Count > 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Clears the stored position and currency; returning the currency to the player is left to
		/// the caller.
		/// </summary>
		public void OnRetrieveBloodstain()
		{
			this.bloodstainPos = null;
			this.bloodstainCurrency = 0;
		}

		/// <summary>
		/// Until NorthNeutralPath is reached, bounty is capped at 44, one below BOUNTY_TIER_AMOUNT,
		/// so BountyTier stays 0; for example 40 plus 10 gives 44, not 50.
		/// </summary>
		public void IncreaseBounty(int amount)
		{
			this.bounty += amount;
			if (!this.reachedCheckpoints.Contains("NorthNeutralPath"))
			{
				this.bounty = Mathf.Min(this.bounty, 44);
			}
		}

		/// <summary>
		/// Rebuilds items from scratch with one entry per unlocked item, written as its enum name,
		/// so ItemUnlock.Battery becomes "Battery"; a repeated unlock gives a repeated item.
		/// </summary>
		private void RefreshItems()
		{
			this.items.Clear();
			using (List<Part3SaveData.ItemUnlock>.Enumerator enumerator = this.unlockedItems.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Part3SaveData.ItemUnlock unlockedItem = enumerator.Current;
					this.items.Add(unlockedItem.ToString());
				}
			}
		}

		/// <summary>
		/// Shared start position; Initialize copies it instead of keeping a reference to it.
		/// </summary>
		public static readonly Part3SaveData.WorldPosition WORLD_START_POS = new Part3SaveData.WorldPosition("StartingArea", 2, 0);

		public const int WIN_BATTLE_BASE_BOUNTY = 10;

		/// <summary>
		/// Bounty needed per tier in BountyTier.
		/// </summary>
		public const int BOUNTY_TIER_AMOUNT = 45;

		public DeckInfo deck;

		public List<string> riggedDraws;

		public int currency;

		public int shopNodeCostModifier;

		public int[] deckGemsDistribution;

		public List<Ability> sideDeckAbilities;

		public int playerLives;

		public int playerMaxLives;

		public List<string> items;

		public List<Part3SaveData.ItemUnlock> unlockedItems;

		public List<Part3SaveData.MapAreaStateData> areaData;

		public Part3SaveData.WorldPosition playerPos;

		public Part3SaveData.WorldPosition checkpointPos;

		public Part3SaveData.WorldPosition bloodstainPos;

		public int bloodstainCurrency;

		public int bounty;

		public int battlesSinceBountyHunter;

		public List<CardModificationInfo> bountyHunterMods;

		public List<string> reachedCheckpoints;

		public int nodesActivated;

		public int pelts;

		public List<TraderTarotType> collectedTarots;

		public int lukeFileIndex;

		/// <summary>
		/// -1 means no face part is chosen yet; see ValidCanvasBossFace.
		/// </summary>
		public int canvasBossEyeIndex = -1;

		public int canvasBossMouthIndex = -1;

		public string deletedFilePath;

		public bool foundUndeadTempleQuill;

		public bool wellDredgedQuill;

		public bool wellDredgedCoin;

		public bool undeadTempleSignedScroll;

		public bool[] techAreaSatellitesOn;

		public bool techElevatorOn;

		/// <summary>
		/// RefreshItems stores these values in items by their names.
		/// </summary>
		public enum ItemUnlock
		{
			Battery,
			ShieldGenerator,
			BombRemote
		}

		public class WorldPosition
		{
			public WorldPosition(string worldId, int gridX, int gridY)
			{
				this.worldId = worldId;
				this.gridX = gridX;
				this.gridY = gridY;
			}

			/// <summary>
			/// Copies each field, so a saved position does not share an object with the position it
			/// was taken from.
			/// </summary>
			public WorldPosition(Part3SaveData.WorldPosition pos)
			{
				this.worldId = pos.worldId;
				this.gridX = pos.gridX;
				this.gridY = pos.gridY;
			}

			public string worldId;

			public int gridX;

			public int gridY;
		}

		/// <summary>
		/// Progress for one map area, tagged with the checkpoint id that groups it into a zone; on
		/// respawn, directions listed in clearedBattles are taken out of clearedDirections.
		/// </summary>
		public class MapAreaStateData
		{
			public MapAreaStateData(HoloMapArea mapArea, string checkpointId)
			{
				// The id comes from the area's SaveId.
				this.id = mapArea.SaveId;
				this.clearedDirections = new List<LookDirection>();
				this.clearedBattles = new List<LookDirection>();
				this.completedNodesIds = new List<int>();
				this.checkpointId = checkpointId;
			}

			public string id;

			public List<LookDirection> clearedDirections;

			public List<LookDirection> clearedBattles;

			public List<int> completedNodesIds;

			public string checkpointId;

			public bool visited;

			public int lukeFileIndex;
		}
	}
}
