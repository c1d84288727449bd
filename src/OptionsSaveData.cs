/// <summary>
/// Player options serialized as JSON by GameOptions. dialogueSpeed indexes DIALOGUE_TIERS and
/// defaults to 3, and the volumes default to the top tier of 6.
/// </summary>
public class OptionsSaveData
{
	public int gamma;

	public int dialogueSpeed = 3;

	public float mouseSensitivity = 1f;

	public bool flickeringDisabled;

	public bool screenshakeDisabled;

	public bool runInBackground;

	public bool unlockCursorFromWindow;

	public bool noiseEnabled = true;

	public int masterVolume = 6;

	public int musicVolume = 6;

	public int soundVolume = 6;

	public Language language;

	public bool firstPlaySetSystemLanguage;

	public bool videoSubtitles = true;
}
