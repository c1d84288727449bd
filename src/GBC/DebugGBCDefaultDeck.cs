/*
 * Inspector settings picking a default starter temple and whether cards join the deck.
 */
using DiskCardGame;
using UnityEngine;

namespace GBC
{
	public class DebugGBCDefaultDeck : ManagedBehaviour
	{
		[SerializeField]
		private CardTemple defaultStarter = CardTemple.Undead;

		[SerializeField]
		private bool addCardsToDeck = true;
	}
}
