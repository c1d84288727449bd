/*
 * Plays the scene shown when a temple's boss is beaten. It hides the player and cursor, lights the
 * glow object for that temple with a beam sound, then fades the music and screen out. The whole
 * sequence takes about six seconds, and the player object is left inactive.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DiskCardGame;

namespace GBC
{
    public class ShowBossDefeatedSequencer : Singleton<ShowBossDefeatedSequencer>
    {
        /// <summary>
        /// Indexed by the CardTemple's integer value, so the order must match that enum and hold an
        /// entry for every temple used.
        /// </summary>
        [SerializeField]
        private List<GameObject> glowObjects = new List<GameObject>();

        public IEnumerator ShowBossDefeated(CardTemple temple)
        {
            Singleton<PlayerMovementController>.Instance.gameObject.SetActive(false);

            Singleton<InteractionCursor>.Instance.SetHidden(true);
            yield return new WaitForSeconds(2F);

            glowObjects[(int)temple].gameObject.SetActive(true);
            // The sound's GameObject is kept across scene loads so it is not cut off by a
            // following load.
            DontDestroyOnLoad(AudioController.Instance.PlaySound2D("island_beam_activate", MixerGroup.None, 0.35F).gameObject);

            yield return new WaitForSeconds(2F);

            AudioController.Instance.FadeOutLoop(2f);
            Singleton<CameraEffects>.Instance.FadeOut();
            yield return new WaitForSeconds(2F);
        }
    }
}
