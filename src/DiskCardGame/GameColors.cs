/*
 * Shared palette asset of named colors. It is loaded lazily from Data/GameColors on first access
 * to Instance and cached in a static field. It also provides helpers that wrap text in rich-text
 * color tags.
 */
using UnityEngine;

namespace DiskCardGame
{
	[CreateAssetMenu(fileName = "GameColors", menuName = "Colors/GameColors", order = 1)]
	public class GameColors : ScriptableObject
	{
		private static GameColors instance;

		public static GameColors Instance
		{
			get
			{
				// If the load yields null, the lookup runs again on the next access.
				if (instance == null)
				{
					instance = ResourceBank.Get<GameColors>("Data/GameColors");
				}

				return instance;
			}
		}

		public Color nearBlack;

		public Color gray;
		public Color lightGray;

		public Color darkPurple;
		public Color purple;
		public Color lightPurple;

		public Color darkFuschia;
		public Color fuschia;

		public Color darkRed;
		public Color red;
		public Color brightRed;
		public Color glowRed;

		public Color brown;
		public Color lightBrown;
		public Color brownOrange;

		public Color orange;

		public Color darkGold;
		public Color gold;
		public Color brightGold;

		public Color yellow;
		public Color marigold;

		public Color nearWhite;
		public Color brightNearWhite;

		public Color darkLimeGreen;
		public Color limeGreen;
		public Color brightLimeGreen;

		public Color darkSeafoam;
		public Color seafoam;
		public Color brightSeafoam;
		public Color glowSeafoam;
		
		public Color darkBlue;
		public Color blue;
		public Color brightBlue;
		
		public static string ColorString(string str, Color c)
		{
			// For opaque red this gives <color=#FF0000FF>text</color>; the hex includes alpha, so
			// the color's transparency carries into the tag.
			return "<color=#" + ColorUtility.ToHtmlStringRGBA(c) + ">" + str + "</color>";
		}

		public static string ColorCharacter(char character, Color c)
		{
			return ColorString(character.ToString(), c);
		}
	}
}
