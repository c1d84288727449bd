using UnityEngine;
using Xunit;

namespace Tests.Start
{
    public class SaveOptionsTests : EngineTest
    {
        [Fact]
        public void OptionsStartAtTheirDefaultsAndComeBackFromPlayerPrefs()
        {
            OptionsSaveData options = GameOptions.Options;
            Assert.Equal(GameOptions.DEFAULT_GAMMA, options.gamma);
            Assert.Equal(0.75f, GameOptions.DialogueTextSpeed);
            Assert.Equal(new[] { 6, 6, 6 }, new[] { options.masterVolume, options.musicVolume, options.soundVolume });

            options.dialogueSpeed = 5;
            options.language = Language.German;
            GameOptions.SaveOptions();
            PlayerPrefs.Save();
            EngineHost.Reset();
            SetStatic(typeof(GameOptions), "optionsData", null);

            Assert.Contains("\"dialogueSpeed\": 5", PlayerPrefs.GetString("OptionsData"));
            Assert.Equal(0.25f, GameOptions.DialogueTextSpeed);
            Assert.Equal(Language.German, GameOptions.Options.language);
        }

        [Theory]
        [InlineData(0, GameOptions.QualityLevel.Low)]
        [InlineData(1, GameOptions.QualityLevel.Medium)]
        [InlineData(2, GameOptions.QualityLevel.High)]
        [InlineData(3, GameOptions.QualityLevel.Low)]
        public void TheQualityIndexGivesTheGraphicsLevel(int index, GameOptions.QualityLevel level)
        {
            int before = QualitySettings.GetQualityLevel();
            try
            {
                QualitySettings.SetQualityLevel(index);

                Assert.Equal(level, GameOptions.GraphicsQuality);
            }
            finally
            {
                QualitySettings.SetQualityLevel(before);
            }
        }
    }
}
