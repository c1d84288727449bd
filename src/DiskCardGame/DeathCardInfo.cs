/*
 * Appearance data for a death card: head type, lost-eye flag, and mouth and eye indices, either
 * rolled from 0 to 5 or passed in.
 */
using UnityEngine;

namespace DiskCardGame
{
	public class DeathCardInfo
	{
		public CompositeFigurine.FigurineType headType;

		public int mouthIndex;

		public int eyesIndex;

		public bool lostEye;

		public DeathCardInfo(CompositeFigurine.FigurineType headType, bool lostEye)
		{
			this.headType = headType;
			this.lostEye = lostEye;
			mouthIndex = Random.Range(0, 6);
			eyesIndex = Random.Range(0, 6);
		}

		/// <summary>
		/// This overload sets no lostEye value, leaving it false.
		/// </summary>
		public DeathCardInfo(CompositeFigurine.FigurineType headType, int mouthIndex, int eyesIndex)
		{
			this.headType = headType;
			this.mouthIndex = mouthIndex;
			this.eyesIndex = eyesIndex;
		}
	}
}
