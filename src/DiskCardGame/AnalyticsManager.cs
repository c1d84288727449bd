using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Reports gameplay events. There is no analytics service here, so each event goes to the log
    /// with the save file's play time.
    /// </summary>
    public static class AnalyticsManager
    {
        public static void SendEventWithPlaytime(string eventName)
        {
            Debug.Log("ANALYTICS EVENT: " + eventName + " (PLAYTIME: " + SaveManager.SaveFile.playTime + ")");
        }

        public static void SendFailedEncounterEvent(EncounterBlueprintData blueprint, int difficulty, int turnNumber)
        {
            AnalyticsManager.SendEventWithPlaytime("FAILED ENCOUNTER: " + blueprint.name + " DIFFICULTY: " + difficulty + " TURN: " + turnNumber);
        }
    }
}
