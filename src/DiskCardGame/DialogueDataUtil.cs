using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Access to the dialogue data. The loading screen loads it; the first read loads it too.
    /// </summary>
    public static class DialogueDataUtil
    {
        private const string DATA_PATH = "Data/Dialogue/DialogueData";

        private static DialogueData data;

        public static DialogueData Data
        {
            get
            {
                if (data == null)
                {
                    LoadData();
                }
                return data;
            }
        }

        public static void LoadData()
        {
            data = Resources.Load<DialogueData>(DATA_PATH);
        }
    }
}
