// Stand-in for UnityEngine.QualitySettings: holds the quality level index (0 low, 1 medium, 2 high).
namespace UnityEngine
{
    public static class QualitySettings
    {
        private static int level = 2;

        public static int GetQualityLevel()
        {
            return level;
        }

        public static void SetQualityLevel(int index)
        {
            level = index;
        }
    }
}
