/*
 * Toggles the pause-menu controls hint object on request.
 */
using UnityEngine;
using DiskCardGame;

namespace GBC
{
	public class GBCUIManager : Singleton<GBCUIManager>
	{
		public void SetPauseMenuHintShown(bool shown)
		{
			pauseMenuControlsHint.gameObject.SetActive(shown);
		}

		[SerializeField]
		private GameObject pauseMenuControlsHint;
	}
}
