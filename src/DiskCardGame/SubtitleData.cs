/*
 * Subtitle asset holding timed lines, which FootageController looks up each frame by playback
 * time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

[CreateAssetMenu(fileName = "SubtitleData", menuName = "Misc/SubtitleData", order = 1)]
public class SubtitleData : ScriptableObject
{
	[Serializable]
	public class SubtitleLine
	{
		[TextArea]
		public string line;

		public string locId;

		public float startTime;

		public float endTime;
	}

	public List<SubtitleLine> lines = new List<SubtitleLine>();

	public SubtitleLine GetLineAtTime(float time)
	{
		// Scans from the last line to the first, so a later entry wins where time ranges overlap.
		// With lines at 1–4 s and 3–6 s, time 3.5 returns the second. Both bounds are exclusive,
		// null entries are skipped, and the method returns null when no line matches.
		for (int lineIndex = lines.Count - 1; lineIndex >= 0; lineIndex--)
		{
			SubtitleLine subtitleLine = lines[lineIndex];
			if (subtitleLine != null && time > subtitleLine.startTime && time < subtitleLine.endTime)
			{
				return subtitleLine;
			}
		}
		return null;
	}
}
