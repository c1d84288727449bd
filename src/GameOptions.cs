/*
 * Gives static access to player options stored in PlayerPrefs as JSON. They are loaded lazily on
 * the first read of Options and written back only when SaveOptions is called. Lookups turn stored
 * settings into usable values.
 */
using UnityEngine;

public class GameOptions
{
	public static QualityLevel GraphicsQuality
	{
		get
		{
			// Quality level 1 maps to Medium and 2 to High; 0 or any other index maps to Low.
			switch (QualitySettings.GetQualityLevel())
			{
			case 1:
				return QualityLevel.Medium;
			case 2:
				return QualityLevel.High;
			default:
				return QualityLevel.Low;
			}
		}
	}

	public static float DialogueTextSpeed
	{
		get
		{
			// dialogueSpeed indexes DIALOGUE_TIERS, so it must lie in 0–5. The default of 3 gives
			// 0.75.
			return GameOptions.DIALOGUE_TIERS[GameOptions.Options.dialogueSpeed];
		}
	}

	public static OptionsSaveData Options
	{
		get
		{
			GameOptions.LoadOptions();
			return GameOptions.optionsData;
		}
	}

	public static void SaveOptions()
	{
		PlayerPrefs.SetString("OptionsData", SaveManager.ToJSON(GameOptions.optionsData));
	}

	private static void LoadOptions()
	{
		// Loads only once. An absent or empty preference yields fresh defaults.
		if (GameOptions.optionsData == null)
		{
			string @string = PlayerPrefs.GetString("OptionsData");
			if (string.IsNullOrEmpty(@string))
			{
				GameOptions.optionsData = new OptionsSaveData();
				return;
			}
			GameOptions.optionsData = SaveManager.FromJSON<OptionsSaveData>(@string);
		}
	}

	public static readonly float[] DIALOGUE_TIERS = new float[]
	{
		2.25f,
		1.5f,
		1f,
		0.75f,
		0.5f,
		0.25f
	};

	public const int DEFAULT_GAMMA = 0;

	public const int MAX_GAMMA = 6;

	public const int MAX_VOLUME_TIER = 6;

	public const int DEFAULT_DIALOGUE_TIER = 3;

	public enum QualityLevel
	{
		Low,
		Medium,
		High
	}

	private static OptionsSaveData optionsData;

	private const string PLAYERPREF_ID = "OptionsData";
}
