/*
 * Adapts SequentialText to draw into a PixelText. Null or empty text clears it, which also
 * destroys spawned additive objects. Any other text is set without parsing dialogue codes.
 */
using DiskCardGame;
using UnityEngine;

namespace GBC;

public class PixelSequentialText : SequentialText
{
	[SerializeField]
	private PixelText pixelText;

	public override void SetText(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			pixelText.Clear();
		}
		else
		{
			pixelText.SetText(text);
		}
	}

	protected override string GetText()
	{
		return pixelText.Text;
	}

	protected override bool TextActive()
	{
		return ((Behaviour)pixelText).isActiveAndEnabled;
	}
}
