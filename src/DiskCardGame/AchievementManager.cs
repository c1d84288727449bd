using System.Collections.Generic;

namespace DiskCardGame
{
    /// <summary>
    /// Records unlocked achievements in the save file and passes each unlock to the store
    /// platform's handler, which is made and initialized on the first unlock.
    /// </summary>
    public static class AchievementManager
    {
        public static void Unlock(Achievement achievement)
        {
            SaveFile saveFile = SaveManager.SaveFile;
            if (saveFile.unlockedAchievements == null)
            {
                saveFile.unlockedAchievements = new List<Achievement>();
            }
            if (!saveFile.unlockedAchievements.Contains(achievement))
            {
                saveFile.unlockedAchievements.Add(achievement);
            }
            AchievementManager.PlatformHandler.Unlock(achievement);
        }

        private static AchievementPlatformHandler PlatformHandler
        {
            get
            {
                if (AchievementManager.platformHandler == null)
                {
                    AchievementManager.platformHandler = new GogAchievementHandler();
                    AchievementManager.platformHandler.Initialize();
                }
                return AchievementManager.platformHandler;
            }
        }

        private static AchievementPlatformHandler platformHandler;
    }
}
