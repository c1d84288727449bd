/*
 * Plays the "save" animation on a serialized Animator whenever SaveManager raises SavedGame, but
 * only if the current animation hasn't started or has finished playing, so overlapping saves don't
 * restart it midway.
 */
using UnityEngine;

namespace DiskCardGame
{
	public class AutoSaveUI : Singleton<AutoSaveUI>
	{
		private void Awake()
		{
			SaveManager.SavedGame += ShowSave;
		}

		private void OnDestroy()
		{
			SaveManager.SavedGame -= ShowSave;
		}

		private void ShowSave()
		{
			if (this.anim != null)
			{
				var normalizedTime = this.anim.GetCurrentAnimatorStateInfo(0).normalizedTime;
				if (normalizedTime == 0 || normalizedTime >= 1)
				{
					this.anim.Play("save", 0, 0);
				}
			}
		}

		[SerializeField]
		private Animator anim;
	}
}
