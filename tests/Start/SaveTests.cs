using System.IO;
using DiskCardGame;
using Xunit;

namespace Tests.Start
{
    public class SaveTests : EngineTest
    {
        [Fact]
        public void SaveFileRoundTripsAndKeepsABackupOfThePreviousSave()
        {
            SaveManager.SaveFile.currentScene = "Part1_Cabin";
            SaveManager.SaveToFile(false);
            SaveManager.SaveFile.currentScene = "Part3_Cabin";
            SaveManager.SaveToFile(false);

            SaveManager.LoadFromFile();

            Assert.Equal("Part3_Cabin", SaveManager.SaveFile.currentScene);
            string backup = Path.Combine(Path.GetDirectoryName(SaveManager.SaveFilePath), "SaveFile-Backup.gwsave");
            Assert.Contains("Part1_Cabin", File.ReadAllText(backup));
        }
    }
}
