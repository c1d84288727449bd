/// <summary>
/// The mixer group a sound plays through. ExplorationBGM is music and follows the music volume;
/// every other group follows the sound volume.
/// </summary>
public enum MixerGroup
{
    None,
    TableObjectsSFX,
    GBCSFX,
    ExplorationSFX,
    ExplorationBGM,
    VideoCam,
    CardPaperSFX,
    CardVoiceSFX,
    OpponentVoiceSFX,
    RulebookSFX,
    VoiceOver
}
