using UnityEngine;

namespace GBC
{
    /// <summary>
    /// Keeps track of card battles in the pixel world across the scene change into a battle and
    /// back: whether one is running, and how far the overworld music had played before it began.
    /// </summary>
    public class GBCEncounterManager : Singleton<GBCEncounterManager>
    {
        public bool EncounterOccurring { get; set; }

        /// <summary>
        /// 0 when the music should start from the beginning.
        /// </summary>
        public float PreBattleBGMTimeNormalized { get; set; }

        private void Awake()
        {
            Object.DontDestroyOnLoad(base.gameObject);
        }
    }
}
