/*
 * Footage menu button that shows a clip's thumbnail and date, with a translated ERROR label in
 * angle brackets when the date is empty.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DiskCardGame;

public class VideoFootageButton : MonoBehaviour
{
	[SerializeField]
	private Image image;

	[SerializeField]
	private TextMeshProUGUI text;

	public void ShowClipData(VideoClipData data)
	{
		image.sprite = data.thumbnail;
		if (string.IsNullOrEmpty(data.date))
		{
			text.SetText($"<{Localization.Translate("ERROR")}>");
		}
		else
		{
			text.SetText(data.date);
		}
	}
}
