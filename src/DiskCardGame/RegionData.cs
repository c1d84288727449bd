/*
 * Holds a map region's settings: predefined nodes and scenery, a boss-prep encounter, ambient
 * sound, lighting, fog and map textures, card and encounter pools, bosses, and the scenery entries
 * MapGenerator reads. Its methods choose an encounter blueprint for a battle node and fade the
 * region's ambient loop in or out on audio loop slot 4.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using VolumetricFogAndMist;

namespace DiskCardGame
{
	[CreateAssetMenu(fileName = "RegionData", menuName = "Map/RegionData", order = 1)]
	public class RegionData : ScriptableObject
	{
		[Title("Map Nodes", null, TitleAlignments.Left, true, true)]
		public PredefinedNodes predefinedNodes;

		[Title("Boss Prep Node", null, TitleAlignments.Left, true, true)]
		public EncounterBlueprintData bossPrepEncounter;

		public StoryEventCondition bossPrepCondition;

		public PredefinedScenery predefinedScenery;

		[Title("Sound", null, TitleAlignments.Left, true, true)]
		public string ambientLoopId;

		public bool silenceCabinAmbience;

		[Title("Aesthetics", null, TitleAlignments.Left, true, true)]
		public Color boardLightColor;

		public Color cardsLightColor;

		public bool dustParticlesDisabled;

		[BoxGroup("Fog", true, false, 0)]
		public bool fogEnabled;

		/// <summary>
		/// Shown in the inspector only while fogEnabled is set.
		/// </summary>
		[BoxGroup("Fog", true, false, 0)]
		[ShowIf("fogEnabled", true)]
		public VolumetricFogProfile fogProfile;

		[BoxGroup("Fog", true, false, 0)]
		[ShowIf("fogEnabled", true)]
		public float fogAlpha;

		[FoldoutGroup("Map Textures", 0)]
		public Texture mapAlbedo;

		[FoldoutGroup("Map Textures", 0)]
		public Texture mapEmission;

		[FoldoutGroup("Map Textures", 0)]
		public Color mapEmissionColor;

		[Title("Card Game", null, TitleAlignments.Left, true, true)]
		public List<CardInfo> terrainCards = new List<CardInfo>();

		public List<ConsumableItemData> consumableItems = new List<ConsumableItemData>();

		public List<EncounterBlueprintData> encounters = new List<EncounterBlueprintData>();

		public List<Opponent.Type> bosses = new List<Opponent.Type>();

		[Title("Card Choices", null, TitleAlignments.Left, true, true)]
		public List<CardInfo> likelyCards = new List<CardInfo>();

		public List<Tribe> dominantTribes = new List<Tribe>();

		[Title("Map Scenery", null, TitleAlignments.Left, true, true)]
		public List<ScarceSceneryEntry> scarceScenery = new List<ScarceSceneryEntry>();

		public List<FillerSceneryEntry> fillerScenery = new List<FillerSceneryEntry>();

		public List<GameObject> mapParticlesPrefabs = new List<GameObject>();

		private const int AMBIENT_SOURCE_INDEX = 4;

		/// <summary>
		/// Returns the boss-prep encounter when it is set, its condition is met and the node lies
		/// in the last four rows. Otherwise it picks among encounters whose prerequisites pass,
		/// seeded by the save's current random seed, so the same seed and pool give the same pick.
		/// The pool is copied first, so filtering leaves the encounters list untouched.
		/// </summary>
		public EncounterBlueprintData GetBlueprintForNode(CardBattleNodeData nodeData)
		{
			if (bossPrepEncounter != null && bossPrepCondition != null && bossPrepCondition.IsMet() && IsPreBossNode(nodeData))
			{
				return bossPrepEncounter;
			}
			List<EncounterBlueprintData> list = new List<EncounterBlueprintData>(encounters);
			list.RemoveAll((EncounterBlueprintData x) => !x.PrerequisitesMet());
			int difficulty = nodeData.difficulty;
			int difficultyModifier = RunState.Run.difficultyModifier;
			return list[SeededRandom.Range(0, list.Count, SaveManager.SaveFile.GetCurrentRandomSeed())];
		}

		public void FadeInAmbientAudio()
		{
			if (!string.IsNullOrEmpty(ambientLoopId))
			{
				// Volume drops to zero right after the loop starts, so the fade begins from
				// silence.
				AudioController.Instance.SetLoopAndPlay(ambientLoopId, 4, true, false);
				AudioController.Instance.SetLoopVolumeImmediate(0f, 4);
				AudioController.Instance.FadeInLoop(2f, 0.125f, new int[]
				{
					4
				});
			}
		}

		public void FadeOutAmbientAudio()
		{
			// Both fades do nothing when no ambient loop id is set.
			if (!string.IsNullOrEmpty(ambientLoopId))
			{
				AudioController.Instance.FadeOutLoop(2f, new int[]
				{
					4
				});
			}
		}

		/// <summary>
		/// True from row gridLength - 4 onward: with 13 rows that is rows 9 to 12, covering the
		/// battles on rows 9 and 12.
		/// </summary>
		private bool IsPreBossNode(CardBattleNodeData nodeData)
		{
			return nodeData.gridY >= RunState.Run.map.gridLength - 3 - 1;
		}
	}
}
