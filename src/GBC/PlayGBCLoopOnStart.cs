/*
 * Starts the scene's background loop on load. It plays the default loop, or a per-room override
 * chosen by the saved room of the given temple, then restores the playback position saved before a
 * battle. A nonzero position fades the loop in to 0.55 over 1.5 s; otherwise the loop starts at
 * 0.55 at once.
 */
using System.Collections.Generic;
using UnityEngine;


using DiskCardGame;

namespace GBC
{
    public class PlayGBCLoopOnStart : ManagedBehaviour
    {
        [System.Serializable]
        public class RoomBGMOverride
        {
            public Transform room;
            public string audioId;

            /// <summary>
            /// Applied only when this override is chosen; the default loop's pitch is left as it
            /// is.
            /// </summary>
            public float pitch;
        }

        [SerializeField]
        private CardTemple temple;

        [SerializeField]
        private string defaultLoopId;

        [SerializeField]
        private List<RoomBGMOverride> roomOverrides = new List<RoomBGMOverride>();

        private void Start()
        {
            AudioController.Instance.SetLoopAndPlay(defaultLoopId);

            if (roomOverrides.Count > 0)
            {
                var data = SaveData.Data.GetTempleData(temple);
                // Matched by the room GameObject's name against the saved roomId; the first match
                // wins, and no match keeps the default loop.
                var overridedLoop = roomOverrides.Find(x => x.room.gameObject.name == data.roomId);
                if (overridedLoop != null)
                {
                    AudioController.Instance.SetLoopAndPlay(overridedLoop.audioId);
                    AudioController.Instance.BaseLoopSource.pitch = overridedLoop.pitch;
                }
            }
            // Applied to whichever loop was chosen above.
            AudioController.Instance.SetLoopTimeNormalized(GBCEncounterManager.Instance.PreBattleBGMTimeNormalized);
            if (GBCEncounterManager.Instance.PreBattleBGMTimeNormalized > 0f)
            {
                AudioController.Instance.SetLoopVolumeImmediate(0f);
                AudioController.Instance.FadeInLoop(1.5f, 0.55f);
            }
            else
            {
                AudioController.Instance.SetLoopVolumeImmediate(0.55f);
            }
        }
    }
}
