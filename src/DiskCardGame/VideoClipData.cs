/*
 * Asset that groups a video clip with its menu thumbnail, date label and optional subtitles.
 */
using UnityEngine;
using UnityEngine.Video;

namespace DiskCardGame;

[CreateAssetMenu(fileName = "VideoClipData", menuName = "Misc/VideoClipData", order = 0)]
public class VideoClipData : ScriptableObject
{
	public VideoClip clip;

	public Sprite thumbnail;

	public string date;

	public SubtitleData subtitles;
}
