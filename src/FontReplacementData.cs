using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The font replacements per language, held in the asset Resources/Data/FontReplacementData. A font
/// without a replacement for the language is kept.
/// </summary>
public class FontReplacementData : ScriptableObject
{
    public static Font GetReplacement(Font font, Language language)
    {
        FontReplacement replacement = FontReplacementData.GetReplacementData(font, language);
        return (replacement != null) ? replacement.Font : font;
    }

    public static TMP_FontAsset GetReplacement(TMP_FontAsset font, Language language)
    {
        FontReplacementData data = FontReplacementData.Data;
        FontReplacement replacement = (data != null) ? data.replacements.Find((FontReplacement x) => x.language == language && x.originalTMPFont == font && x.TMPFont != null) : null;
        return (replacement != null) ? replacement.TMPFont : font;
    }

    /// <summary>
    /// The replacement for the font in the language, or null when there is none.
    /// </summary>
    public static FontReplacement GetReplacementData(Font font, Language language)
    {
        FontReplacementData data = FontReplacementData.Data;
        if (data == null)
        {
            return null;
        }
        return data.replacements.Find((FontReplacement x) => x.language == language && x.originalFont == font && x.Font != null);
    }

    private static FontReplacementData Data
    {
        get
        {
            return ResourceBank.Get<FontReplacementData>(DATA_PATH);
        }
    }

    private const string DATA_PATH = "Data/FontReplacementData";

    [SerializeField]
    private List<FontReplacement> replacements = new List<FontReplacement>();
}
