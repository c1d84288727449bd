using System;
using TMPro;
using UnityEngine;

/// <summary>
/// One language's replacement for one font: the font (or text-mesh font) to use instead, and the
/// factor for the font size.
/// </summary>
[Serializable]
public class FontReplacement
{
    public Font Font
    {
        get
        {
            return this.font;
        }
    }

    public TMP_FontAsset TMPFont
    {
        get
        {
            return this.tmpFont;
        }
    }

    public float FontSizeModifier
    {
        get
        {
            return this.fontSizeModifier;
        }
    }

    public Language language;

    public Font originalFont;

    public TMP_FontAsset originalTMPFont;

    [SerializeField]
    private Font font;

    [SerializeField]
    private TMP_FontAsset tmpFont;

    [SerializeField]
    private float fontSizeModifier = 1f;
}
