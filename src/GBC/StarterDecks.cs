/*
 * Maps each card temple to a fixed 20-card starter list of card names, falling back to the nature
 * list for any other temple value.
 */
using System.Collections.Generic;

namespace GBC
{
	public class StarterDecks
	{
		/// <summary>
		/// The readonly modifier fixes only the field's reference; the list contents can still be
		/// changed.
		/// </summary>
		private static readonly List<string> UNDEAD_STARTER = new List<string> {
			"Skeleton", "Skeleton", "Skeleton", "Skeleton", "Skeleton", "Skeleton", "Skeleton", 
			"Gravedigger", "Gravedigger", "Gravedigger", "Gravedigger", "Gravedigger",
			"Draugr", "Draugr", "Draugr",
			"Zombie", "Zombie", "Zombie",
			"FrankNStein", "FrankNStein"
		};

		private static readonly List<string> NATURE_STARTER = new List<string> {
			"Squirrel", "Squirrel", "Squirrel", "Squirrel", "Squirrel", "Squirrel", "Squirrel", 
			"Warren", "Warren", "Warren", "Warren", "Warren",
			"Stoat", "Stoat", "Stoat",
			"Hawk", "Hawk", "Hawk",
			"Adder", "Adder"
		};

		private static readonly List<string> TECH_STARTER = new List<string> {
			"LeapBot", "LeapBot", "LeapBot", "LeapBot", "Automaton", "Automaton", 
			"Automaton", "Automaton", "Automaton", "Thickbot", "Thickbot", "Thickbot", 
			"Thickbot", "MineCart", "MineCart", "MineCart", "MineCart", "Steambot", 
			"Steambot", "Steambot"
		};

		private static readonly List<string> WIZARD_STARTER = new List<string> {
			"MoxSapphire", "MoxSapphire", "MoxSapphire", "MoxRuby", "MoxRuby", "MoxRuby", 
			"MoxEmerald", "MoxEmerald", "MoxEmerald", "Pupil", "Pupil", "Pupil", "Pupil", 
			"Pupil", "MageKnight", "MageKnight", "JuniorSage", "JuniorSage", "BlueMage", "BlueMage"
		};

		/// <summary>
		/// Returns the shared static list itself rather than a copy, so a caller that edits the
		/// result alters that starter for every later call.
		/// </summary>
		public static List<string> GetDeck(CardTemple temple)
		{
			switch (temple)
			{
				case CardTemple.Undead:
					return UNDEAD_STARTER;
				case CardTemple.Nature:
					return NATURE_STARTER;
				case CardTemple.Tech:
					return TECH_STARTER;
				case CardTemple.Wizard:
					return WIZARD_STARTER;
				default:
					return NATURE_STARTER;
			}
		}
	}
}
