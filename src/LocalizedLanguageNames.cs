/// <summary>
/// Two tables of 12 labels, each written in its own language: language display names, and the
/// captions for buttons that reset the game in that language. Both use the same order, and their
/// length matches the 12 values Localization iterates over.
/// </summary>
public class LocalizedLanguageNames
{
	public static readonly string[] NAMES = new string[12]
	{
		"English",
		"Français",
		"Italiano",
		"Deutsch",
		"Español",
		"Português BR",
		"Türkçe",
		"Русский",
		"日本語",
		"한국어",
		"简体中文",
		"繁體中文"
	};

	public static readonly string[] SET_LANGUAGE_BUTTON_TEXT = new string[12]
	{
		"Reset with English",
		"Relancer en Français",
		"Resettare con l'italiano",
		"Auf Deutsch umstellen",
		"Reiniciar con Español",
		"Redefinir como Português",
		"Türkçe ile sıfırla",
		"Выбрать Русский",
		"日本語でリセット",
		"한국어로 리셋",
		"切换为简体中文",
		"切換為繁體中文"
	};
}
