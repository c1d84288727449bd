/*
 * Applies one board theme's sprites to the scene's board, card slots, queue slots and combat bell.
 * Themes are looked up by id in the serialized list. Per-slot overrides are matched by side and by
 * the slot's position in its list. Each call instantiates the theme's spawn objects again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DiskCardGame;
using Sirenix.OdinInspector;

namespace GBC
{
	public class PixelBoardSpriteSetter : Singleton<PixelBoardSpriteSetter>
	{
		public enum BoardTheme
		{
			Nature,
			Undead,
			Tech,
			Wizard,
			P03,
			Finale,
			/// <summary>
			/// NUM_THEMES counts the themes listed above it and is not a theme itself.
			/// </summary>
			NUM_THEMES
		}

		[Serializable]
		public class BoardThemeSpriteSet
		{
			public BoardTheme id;
			public Sprite boardMain;
			public Sprite boardFill;
			public Sprite slotDefault;
			public Sprite slotHighlight;
			public bool flipPlayerSlotSpriteY = false;
			public bool flipPlayerSlotSpriteX = false;
			public Sprite queueSlotDefault;
			public Sprite queueSlotHighlight;

			public Sprite combatBellNonInteractable;
			public Sprite combatBellDefault;
			public Sprite combatBellHighlighted;
			public Sprite combatBellPressed;

			public List<GameObject> spawnObjects = new List<GameObject>();

			[Serializable]
			public class SpecificSlotSprites
			{
				public bool playerSlot = false;
				/// <summary>
				/// The slot's position in playerSlots or in opponentSlots, depending on playerSlot.
				/// </summary>
				public int index;

				public Sprite slotDefault;
				public Sprite slotHighlight;
			}

			public List<SpecificSlotSprites> specificSlotSprites = new List<SpecificSlotSprites>();
		}

		[SerializeField] private List<BoardThemeSpriteSet> themeSpriteSets = new List<BoardThemeSpriteSet>();

		[HeaderAttribute("Scene References")]
		[SerializeField] private SpriteRenderer boardMain;
		[SerializeField] private SpriteRenderer boardFillLeft;
		[SerializeField] private SpriteRenderer boardFillRight;

		[SerializeField] private List<PixelCardSlot> playerSlots;
		[SerializeField] private List<PixelCardSlot> opponentSlots;
		[SerializeField] private List<PixelCardSlot> queueSlots;

		[SerializeField] private PixelCombatBell combatBell;

		[HeaderAttribute("Debug")]
		[SerializeField] private int debugThemeIndex = -1;

		public void SetSpritesForTheme(BoardTheme theme)
		{
			// Takes the first set whose id matches, so any later set with the same id is ignored.
			BoardThemeSpriteSet set = themeSpriteSets.Find(x => x.id == theme);

			boardMain.sprite = set.boardMain;
			boardFillLeft.sprite = boardFillRight.sprite = set.boardFill;

			foreach (PixelCardSlot slot in playerSlots)
			{
				// Overrides are matched by list position; for example, index 0 with playerSlot
				// true targets the first entry of playerSlots.
				BoardThemeSpriteSet.SpecificSlotSprites specificSlot = set.specificSlotSprites.Find(x => x.playerSlot && (x.index == playerSlots.IndexOf(slot)));

				if (specificSlot != null)
					slot.SetSprites(specificSlot.slotDefault, specificSlot.slotHighlight, set.flipPlayerSlotSpriteY);
				else
					slot.SetSprites(set.slotDefault, set.slotHighlight, set.flipPlayerSlotSpriteY);
			}

			foreach (PixelCardSlot slot in opponentSlots)
			{
				BoardThemeSpriteSet.SpecificSlotSprites specificSlot = set.specificSlotSprites.Find(x => !x.playerSlot && (x.index == opponentSlots.IndexOf(slot)));

				// An opponent slot with an override takes the theme's player Y-flip setting, while
				// one without an override is drawn unflipped.
				if (specificSlot != null)
					slot.SetSprites(specificSlot.slotDefault, specificSlot.slotHighlight, set.flipPlayerSlotSpriteY);
				else
					slot.SetSprites(set.slotDefault, set.slotHighlight, false);
			}

			foreach (PixelCardSlot slot in queueSlots)
			{
				slot.SetSprites(set.queueSlotDefault, set.queueSlotHighlight, false);
			}

			combatBell.SetSprites(set.combatBellNonInteractable, set.combatBellDefault, set.combatBellHighlighted, set.combatBellPressed);
			// The spawn objects are created on every call, and this method does not remove those
			// made by earlier calls.
			foreach (GameObject spawnObj in set.spawnObjects)
				Instantiate(spawnObj);
		}
	}
}
