// Stand-in for Galaxy.Api.IStats: the store's stats and achievements. It records what the game
// asks for: whether stats were requested, which achievements were set and which were stored.
using System.Collections.Generic;

namespace Galaxy.Api
{
    public class IStats
    {
        private readonly List<string> setAchievements = new List<string>();

        private readonly List<string> storedAchievements = new List<string>();

        public bool StatsAndAchievementsRequested { get; private set; }

        /// <summary>
        /// Achievement keys that were set before the last StoreStatsAndAchievements call.
        /// </summary>
        public IReadOnlyList<string> StoredAchievements => storedAchievements;

        public void RequestUserStatsAndAchievements()
        {
            StatsAndAchievementsRequested = true;
        }

        public void SetAchievement(string name)
        {
            if (!setAchievements.Contains(name))
            {
                setAchievements.Add(name);
            }
        }

        public void StoreStatsAndAchievements()
        {
            storedAchievements.Clear();
            storedAchievements.AddRange(setAchievements);
        }
    }
}
