/*
 * Defines an editor-authored asset that describes an opponent encounter: the difficulty range it
 * is available in, the cards that must be unlocked first, per-turn card blueprints, random
 * replacement cards and tribe and ability parameters. Opponent.LoadBlueprint loads these assets by
 * resource path and hands them to EncounterBuilder.BuildOpponentTurnPlan to produce a turn plan.
 * Most attributes only shape how the Odin inspector shows and limits each field.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace DiskCardGame
{
	[CreateAssetMenu(fileName = "EncounterBlueprintData", menuName = "Encounter/BlueprintData", order = 1)]
	public class EncounterBlueprintData : SerializedScriptableObject
	{
		/// <summary>
		/// One card slot in a turn of the blueprint; the inspector shows difficultyReq and
		/// replacement only while difficultyReplace is ticked.
		/// </summary>
		public class CardBlueprint
		{
			public CardInfo card;

			[Title("Difficulty Replace")]
			public bool difficultyReplace;

			[ShowIf("difficultyReplace")]
			public int difficultyReq;

			[ShowIf("difficultyReplace")]
			public CardInfo replacement;

			[Title("Random Replace")]
			[PropertyRange(0, 100)]
			public int randomReplaceChance;
		}
		
		public class TurnModBlueprint
		{
			public int turn;

			public int applyAtDifficulty;

			public bool overlockCards;
		}

		/// <summary>
		/// Has a one-argument constructor only, so overclocked starts false.
		/// </summary>
		[Serializable]
		public class CardPreview
		{
			public CardInfo card;

			public bool overclocked;

			public CardPreview(CardInfo card)
			{
				this.card = card;
			}
		}


		[Title("Availability")]
		public bool regionSpecific;

		/// <summary>
		/// Edited through the DifficultyRange slider rather than directly.
		/// </summary>
		[HideInInspector]
		public int minDifficulty;

		[HideInInspector]
		public int maxDifficulty;

		private int oldPreviewDifficulty;

		/// <summary>
		/// Exposes the two stored ints as one inspector slider from 1 to 20; the setter casts each
		/// component to int, which truncates, so a slider value of (3.7, 12.2) stores 3 and 12.
		/// </summary>
		[ShowInInspector]
		[MinMaxSlider(1f, 20f)]
		[PropertyOrder(0)]
		private Vector2 DifficultyRange
		{
			get
			{
				return new Vector2(minDifficulty, maxDifficulty);
			}
			set
			{
				minDifficulty = (int)value.x;
				maxDifficulty = (int)value.y;
			}
		}

		[Title("Preview")]
		[ShowInInspector]
		[PropertyRange(1.0, 20.0)]
		[PropertyOrder(3)]
		public int PreviewDifficulty { get; set; }

		/// <summary>
		/// Returns true only when no listed prerequisite card is locked, so an empty
		/// unlockedCardPrerequisites list always passes.
		/// </summary>
		public bool PrerequisitesMet()
		{
			return !unlockedCardPrerequisites.Exists(delegate(CardInfo x)
			{
				return !ConceptProgressionTree.Tree.CardUnlocked(x, false);
			});
		}

		[Title("Modify Cards")]
		public List<TurnModBlueprint> turnMods = new List<TurnModBlueprint>();

		[Title("Encounter Params")]
		public List<Tribe> dominantTribes = new List<Tribe>();

		public List<Ability> redundantAbilities = new List<Ability>();

		[Title("Prerequisites")]
		public List<CardInfo> unlockedCardPrerequisites = new List<CardInfo>();

		[Title("Randomization")]
		[PropertyOrder(1)]
		public List<CardInfo> randomReplacementCards = new List<CardInfo>();

		[Title("Turns Blueprint")]
		[PropertyOrder(2)]
		public List<List<CardBlueprint>> turns = new List<List<CardBlueprint>>();

		/// <summary>
		/// Defaults to a one-row, five-column grid, drawn cell by cell through the method named in
		/// DrawElementMethod.
		/// </summary>
		[BoxGroup("Turns Preview"), PropertyOrder(4), TableMatrix(DrawElementMethod = "DrawPreview", HideColumnIndices = true, HideRowIndices = true, RowHeight = 30, SquareCells = true)]
		public CardPreview[,] turnsPreview = new CardPreview[1, 5];
	}
}
