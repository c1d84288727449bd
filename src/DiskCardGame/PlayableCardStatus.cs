/*
 * Holds one card's battle status: damage taken, lost shield and tail flags, a hooked flag and
 * hidden abilities. The copy constructor copies damage and the shield and tail flags and gives the
 * copy its own ability list.
 */
using System.Collections.Generic;

namespace DiskCardGame
{
	public class PlayableCardStatus
	{
		public PlayableCardStatus()
		{
			this.hiddenAbilities = new List<Ability>();
		}

		public PlayableCardStatus(PlayableCardStatus status)
		{
			this.damageTaken = status.damageTaken;
			this.lostShield = status.lostShield;
			this.lostTail = status.lostTail;
			this.hiddenAbilities = new List<Ability>(status.hiddenAbilities);
		}

		public int damageTaken;

		public bool lostShield;

		public bool lostTail;

		public bool anglerHooked;

		public List<Ability> hiddenAbilities;
	}
}
