/*
 * Helpers that fit translated text into space sized for the English original. One shrinks a
 * TextMesh's character size by the ratio of the two lengths. The other inserts one line break when
 * the translation's longest line exceeds the English one's.
 */
using UnityEngine;

public class LocalizationUtils
{
	public static void AdjustCharacterSize(TextMesh textMesh, string originalText, string localizedText, float sizeAdjust)
	{
		// Example: an English length of 10, a translated length of 20 and a factor of 0.94 give
		// 0.47. The cap at 1 means shorter translations never enlarge the text.
		textMesh.characterSize = Mathf.Min(1.0f, (float)originalText.Length / (float)localizedText.Length * sizeAdjust);
	}

	public static string WrapText(string original, string localized)
	{
		// At most one break is inserted, and only when the translation already contains a space or
		// a line break.
		if (GetLongestLineLength(localized) > GetLongestLineLength(original) && (localized.Contains(" ") || localized.Contains("\n")))
		{
			int overflowBreakIndex = GetOverflowBreakIndex(localized, GetLongestLineLength(original));
			return localized.Insert(overflowBreakIndex, "\n");
		}
		return localized;
	}

	private static int GetLongestLineLength(string text)
	{
		string[] lines = text.Split("\n"[0]);
		int longestLength = 0;
		for (int i = 0; i < lines.Length; i++)
		{
			if (lines[i].Length > longestLength)
			{
				longestLength = lines[i].Length;
			}
		}
		return longestLength;
	}

	private static int GetOverflowBreakIndex(string text, int maxLength)
	{
		// With no space in the text, the break falls at maxLength, inside a word.
		if (!text.Contains(" "))
		{
			return maxLength;
		}
		string left = text.Substring(0, maxLength);
		string right = text.Substring(maxLength);
		// When the last character before maxLength is a space, the break goes there.
		if (!string.IsNullOrEmpty(left) && left[left.Length - 1] == " "[0])
		{
			return maxLength;
		}
		int nextSpaceIndex = int.MaxValue;
		if (right.Contains(" "))
		{
			int spaceOffset = right.IndexOf(" ");
			nextSpaceIndex = maxLength + spaceOffset;
		}
		int previousSpaceIndex = int.MaxValue;
		if (left.Contains(" "))
		{
			previousSpaceIndex = left.LastIndexOf(" ");
		}
		int middleIndex = text.Length / 2;
		// Picks whichever candidate space is closer to the text's middle. Example: "aaaa bbbb
		// cccc" with maxLength 6 gives a next space at 9 and a previous space at 4. The middle is
		// 7, so 9 is returned and the break goes before the second space.
		if (Mathf.Abs(middleIndex - nextSpaceIndex) < Mathf.Abs(middleIndex - previousSpaceIndex))
		{
			return nextSpaceIndex;
		}
		return previousSpaceIndex;
	}
}
