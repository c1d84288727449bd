using UnityEngine;

namespace GBC
{
	/// <summary>
	/// Switches the conveyor sprite animation on or off by enabling its AnimatingSprite.
	/// </summary>
	public class P03BossConveyorAnim : Singleton<P03BossConveyorAnim>
	{
		public void SetPlaying(bool playing)
		{
			this.anim.enabled = playing;
		}

		[SerializeField]
		private AnimatingSprite anim;
	}
}
