/*
 * Loads translations from semicolon-separated CSV text resources, one file per language, into one
 * shared list of Translation records. It answers lookups by English text or by row ID for the
 * current language, which is stored in GameOptions. Each language file adds its column to the
 * records by row position, so every file must list the same IDs in the same order. A row whose ID
 * ends in "_F" holds the female-avatar variant of the row before it. When no usable translation
 * exists, a lookup returns the English text it was given.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using TMPro;
using UnityEngine;

public class Localization
{
	/// <summary>
	/// One table row: the English source, its normalized lookup key, and per-language text with
	/// optional female-avatar variants.
	/// </summary>
	public class Translation
	{
		public string id;

		public string englishString;

		/// <summary>
		/// The English string after FormatString; English-text lookups match against this.
		/// </summary>
		public string englishStringFormatted;

		public Dictionary<Language, string> values = new Dictionary<Language, string>();

		public Dictionary<Language, string> femaleGenderValues = new Dictionary<Language, string>();
	}

	private const string LOCALIZATION_DATA_PATH = "Data/Localization/Translations/";

	/// <summary>
	/// Shared by all loaded languages. Record i is row i of every file, not counting "_F" rows.
	/// </summary>
	private static List<Translation> translations = new List<Translation>();

	public static Language CurrentLanguage
	{
		get
		{
			return GameOptions.Options.language;
		}
		set
		{
			// Stores the option first, then loads that language's column if it isn't loaded yet.
			GameOptions.Options.language = value;
			TryLoadLanguage(value);
		}
	}

	public static List<Translation> Translations => Localization.translations;

	public static void Initialize()
	{
		// English never loads a file, so the list stays empty and this block runs again on every
		// call. The first-play flag keeps the system-language step to once.
		if (!IsInitialized())
		{
			if (!GameOptions.Options.firstPlaySetSystemLanguage)
			{
				TrySetToSystemLanguage();
				GameOptions.Options.firstPlaySetSystemLanguage = true;
				GameOptions.SaveOptions();
			}
			TryLoadLanguage(CurrentLanguage);
		}
	}

	public static string ToUpper(string baseString)
	{
		if (CurrentLanguage == Language.English)
		{
			return baseString.ToUpperInvariant();
		}
		// The tr-TR culture maps i to İ, and the following Replace turns "SİZE" back into "SIZE".
		// Other non-English languages use the current culture.
		if (CurrentLanguage == Language.Turkish)
		{
			return baseString.ToUpper(new CultureInfo("tr-TR", false)).Replace("SİZE", "SIZE");
		}
		return baseString.ToUpper();
	}

	public static Font GetLocalizedFont(Font font)
	{
		return FontReplacementData.GetReplacement(font, CurrentLanguage);
	}

	public static TMP_FontAsset GetLocalizedFont(TMP_FontAsset font)
	{
		return FontReplacementData.GetReplacement(font, CurrentLanguage);
	}

	public static string Translate(string englishText)
	{
		return TranslateToLanguage(CurrentLanguage, englishText, null);
	}

	public static string TranslateWithID(string id)
	{
		return TranslateToLanguage(CurrentLanguage, null, id);
	}

	private static string TranslateToLanguage(Language language, string englishText, string id)
	{
        if (string.IsNullOrEmpty(englishText) && string.IsNullOrEmpty(id))
        {
            return string.Empty;
        }
        // For ID lookups englishText is null, so English returns null here.
        if (language == Language.English)
		{
			return englishText;
		}
		if (!IsInitialized())
		{
			Initialize();
		}
		Translation translation = null;
		if (englishText != null)
		{
			// Normalizing both sides lets text match despite changes in spacing, line breaks,
			// quotes or case. For example, "Hello\n World" and "hello world" both give
			// "helloworld".
			string formatted = FormatString(englishText);
			// Linear search in which the first match wins, so duplicate English strings share the
			// first record's translation.
			translation = translations.Find((Translation x) => x.englishStringFormatted == formatted);
		}
		else if (id != null)
		{
			translation = translations.Find((Translation x) => x.id == id);
		}
		// Empty translations, and translations identical to English, fall through to the English
		// text. For ID lookups that fallback is null.
		if (translation != null && translation.values.ContainsKey(language) && !TranslationIsEmptyOrTheSame(translation, language))
		{
			string translatedText;
			// The female variant is used when one exists for this language and the save file's
			// avatar is not male.
			if (translation.femaleGenderValues.ContainsKey(language) && !SaveManager.SaveFile.MalePlayerAvatar)
			{
				translatedText = translation.femaleGenderValues[language];
			}
			else
			{
				translatedText = translation.values[language];
			}
			// "<br>" in the data becomes a real line break.
			return translatedText.Replace("<br>", "\n");
		}
		return englishText;
	}

	private static void TrySetToSystemLanguage()
	{
		// Tries the 12 Language values and picks the one whose name equals the SystemLanguage
		// name. With no match, the stored option stays as it is. Assigning CurrentLanguage also
		// loads that language's file.
		for (int i = 0; i < 12; i++)
		{
			if (((Language)i).ToString() == Application.systemLanguage.ToString())
			{
				CurrentLanguage = (Language)i;
			}
		}
	}

	private static bool IsInitialized()
	{
		return translations.Count > 0;
	}

	private static bool TranslationIsEmptyOrTheSame(Translation translation, Language language)
	{
		string translatedText = translation.values[language];
		return string.IsNullOrEmpty(translatedText) || translation.englishString == translatedText;
	}

	private static string FormatString(string unformattedString)
	{
		// Strips line breaks, spaces and double quotes, then lowercases. For example, "\"Go
		// Now\"" becomes "gonow".
		return unformattedString.Replace("\n", "").Replace(" ", "").Replace("\"",
			"").ToLowerInvariant();
	}

	private static void TryLoadLanguage(Language language)
	{
		// Only the first record is checked to see whether this language's column is already
		// loaded.
		if (language != Language.English && (translations.Count == 0 || !translations[0].values.ContainsKey(language)))
		{
			ReadCSVFileIntoTranslationData(language);
		}
	}

	private static void ReadCSVFileIntoTranslationData(Language language)
	{
		// Loads the resource at Data/Localization/Translations/ plus the Language name, read as a
		// TextAsset.
		TextAsset textAsset = Resources.Load(LOCALIZATION_DATA_PATH + language.ToString()) as TextAsset;
		// Any exception is caught, including a missing asset (a null textAsset throws on .text).
		// Records filled before the failure are kept.
		try
		{
			using (StringReader textReader = new StringReader(textAsset.text))
			{
				CSVParser parser = new CSVParser(textReader, ';');
				List<string> fields = new List<string>();
				int rowIndex = 0;
				while (parser.NextLine(fields))
				{
					// Rows with fewer than three fields (ID, English, translation) are skipped.
					if (fields.Count < 3)
					{
						continue;
					}
					string rowId = fields[0];
					bool isFemaleVariant = rowId.EndsWith("_F");
					Translation translation;
					if (isFemaleVariant)
					{
						// A female row attaches to the last base row read and does not advance
						// rowIndex.
						translation = translations[rowIndex - 1];
					}
					else if (rowIndex < translations.Count)
					{
						translation = translations[rowIndex];
					}
					else
					{
						translation = new Translation();
						translations.Add(translation);
					}
					// Only the first file loaded fills in the ID and English text; later files
					// reuse them.
					if (string.IsNullOrEmpty(translation.id))
					{
						translation.id = rowId;
						translation.englishString = fields[1];
						translation.englishStringFormatted = FormatString(fields[1]);
					}
					if (isFemaleVariant)
					{
						// A female variant is kept only when it is non-empty and differs from the
						// base translation.
						if (!string.IsNullOrEmpty(fields[2]) && translation.values[language] != fields[2])
						{
							translation.femaleGenderValues.Add(language, fields[2]);
						}
					}
					else
					{
						// A mismatch is only logged; the value is still stored at this position.
						if (rowId != translation.id)
						{
							Debug.Log("Mismatched Translation! Starting at: " + translation.id);
						}
						translation.values.Add(language, fields[2]);
						rowIndex++;
					}
				}
			}
		}
		catch
		{
			Debug.Log("No Translation File for " + language.ToString());
		}
	}
}
