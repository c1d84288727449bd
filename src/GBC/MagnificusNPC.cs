/*
 * Hides an NPC's body and battle volume once its ObjectSaveState boolean is set, both on Start and
 * when GlitchOut runs. GlitchOut sets that flag, hides the body and saves the game. It then plays
 * a glitch sound and a screen glitch, freezes movement for three seconds and runs the
 * GainCardPacks sequence on the same object.
 */
using DiskCardGame;
using System.Collections;
using UnityEngine;

namespace GBC
{
    public class MagnificusNPC : ManagedBehaviour
    {
        [SerializeField]
        private CardBattleNPC npcVolume;

        [SerializeField]
        private SpriteRenderer bodyRenderer;

        [SerializeField]
        private Sprite backSprite;

        [SerializeField]
        private Sprite frontSprite;

        private void Start()
        {
            if (GetComponent<ObjectSaveState>().State.boolVal)
            {
                HideBody();
            }
        }

        public void FaceFront()
        {
            bodyRenderer.sprite = frontSprite;
        }

        public void GlitchOut()
        {
            StartCoroutine(GlitchOutSequence());
        }

        private void HideBody()
        {
            npcVolume.gameObject.SetActive(false);
            bodyRenderer.gameObject.SetActive(false);
        }

        private IEnumerator GlitchOutSequence()
        {
            // The flag is set and written to file before any effect plays, so the NPC stays hidden
            // on the next load even if the rest of the sequence does not finish.
            GetComponent<ObjectSaveState>().State.boolVal = true;
            HideBody();

            SaveManager.SaveToFile();

            AudioController.Instance.PlaySound2D("glitch", MixerGroup.None, 1f);
            Singleton<CameraEffects>.Instance.EffectsLayer
                .GetEffect<ScreenGlitchEffect>()
                .SetIntensity(1f, 0.3f);

            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            Singleton<PlayerMovementController>.Instance.SetEnabled(false);
            yield return new WaitForSeconds(3f);
            Singleton<PlayerMovementController>.Instance.SetEnabled(true);
            yield return GetComponent<GainCardPacks>().OpenPacksSequence();
        }
    }
}
