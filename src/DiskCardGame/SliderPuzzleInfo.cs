/*
 * An asset that describes a puzzle layout as tracks of slider entries, four of each by default.
 * Each entry is either empty or names a card and whether it is locked.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace DiskCardGame
{
	[CreateAssetMenu(fileName = "SliderPuzzleInfo", menuName = "Misc/SliderPuzzleInfo", order = 0)]
	public class SliderPuzzleInfo : ScriptableObject
	{
		[System.Serializable]
		public class Track
		{
			public Slider[] sliders = new Slider[4];
		}

		[System.Serializable]
		public class Slider
		{
			public bool empty;

			[HideIf("empty", true)]
			public CardInfo cardInfo;

			[HideIf("empty", true)]
			public bool positionLocked;
		}

		public Track[] tracks = new Track[4];
	}
}
