/*
 * Plays a given clip through the camera rig's video player, without playback controls or captions.
 */
using UnityEngine;

namespace DiskCardGame;

public class AutoPlayVideo : Singleton<AutoPlayVideo>
{
	[SerializeField]
	private VideoClipData debugPlayClip;

	public void PlayClip(VideoClipData clip)
	{
		Singleton<VideoCameraRig>.Instance.PlayVideo(clip, withControls: false, withCC: false);
	}
}
