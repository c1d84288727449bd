/*
 * Conveyor belt rider that adds two assignable sprites; nothing here reads them.
 */
using UnityEngine;

namespace GBC
{
	public class BotRider : ConveyorBeltRider
	{
		public Sprite scannerSprite;

		public Sprite deadSprite;
	}
}
