/*
 * Handles the ghoul battle NPC after its defeat. It grants an epitaph piece and freezes the player
 * for the give dialogue and two text boxes, the second of which shows the piece's text. It then
 * fades the ghoul into a defeated look that no longer blocks movement. Start restores that look
 * from the battle volume's defeated state. SetPuzzleSolved swaps the battle volume for a
 * post-puzzle dialogue volume.
 */
using DiskCardGame;
using Pixelplacement;
using System.Collections;
using UnityEngine;

namespace GBC
{
    public class GhoulNPC : ManagedBehaviour
    {
        [SerializeField]
        private string givePieceDialogueId;

        [SerializeField]
        private DialogueSpeaker speaker;

        [SerializeField]
        private GainEpitaphPiece gainPiece;

        [SerializeField]
        private CardBattleNPC npcVolume;

        [SerializeField]
        private DialogueNPC postPuzzleDialogueVolume;

        [SerializeField]
        private GameObject defaultAppearance;

        [SerializeField]
        private GameObject defeatedAppearance;

        [SerializeField]
        private BoxCollider2D blockingCollider;

        private void Start()
        {
            SetTransparent(npcVolume.Defeated);
        }

        public void SetPuzzleSolved()
        {
            npcVolume.gameObject.SetActive(false);
            postPuzzleDialogueVolume.gameObject.SetActive(true);
        }

        public void OnDefeated()
        {
            StartCoroutine(OnDefeatedSequence());
        }

        private IEnumerator OnDefeatedSequence()
        {
            // The piece is saved to file before any dialogue plays.
            gainPiece.GainPiece();
            // The battle volume stays disabled for the whole sequence and is re-enabled just
            // before the fade.
            npcVolume.enabled = false;

            yield return new WaitForSeconds(0.1f);

            Singleton<PlayerMovementController>.Instance.SetEnabled(false);
            yield return Singleton<DialogueHandler>.Instance.PlayDialogueEvent(givePieceDialogueId, TextBox.Style.Undead, speaker, null, TextBox.ScreenPosition.OppositeOfPlayer, true);
            yield return new WaitForSeconds(0.25f);
            yield return Singleton<TextBox>.Instance.ShowUntilInput("You found a piece of an epitaph...", TextBox.Style.Undead, null, TextBox.ScreenPosition.OppositeOfPlayer);
            // This reuses GainEpitaphPiece's formatted line, so the text matches what the pickup
            // volume shows.
            yield return Singleton<TextBox>.Instance.ShowUntilInput(gainPiece.GetTextBoxPickupLine(), TextBox.Style.Undead, null, TextBox.ScreenPosition.OppositeOfPlayer);
            yield return new WaitForSeconds(0.25f);
            npcVolume.enabled = true;
            Singleton<PlayerMovementController>.Instance.SetEnabled(true);

            AudioController.Instance.PlaySound2D("ghosty_fade", MixerGroup.None, 1f);

            SetTransparent(true);
            // A 0.015 unit, horizontal-only shake for 0.3 seconds marks the switch to the defeated
            // look.
            Tween.Shake(defeatedAppearance.transform, Vector3.zero, new Vector3(0.015f, 0), 0.3f, 0f);
        }

        private void SetTransparent(bool transparent)
        {
            defaultAppearance.SetActive(!transparent);
            defeatedAppearance.SetActive(transparent);
            // The collider is optional; without one, only the two appearance objects are swapped.
            if (blockingCollider != null)
                blockingCollider.enabled = !transparent;
        }
    }
}
