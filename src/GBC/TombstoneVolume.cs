/*
 * Interactable tombstone that shows its placed epitaph pieces. On start, and whenever the
 * tombstone UI closes, it hides every piece renderer and re-enables those for pieces saved as
 * placed on this tomb. Input opens the UI for this tomb unless the tomb is solved. SolveSequence
 * saves, hides the pieces and plays a sink animation. SetPassable then turns the tomb into a
 * walkable background sprite.
 */
using DiskCardGame;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GBC
{
    public class TombstoneVolume : PlayerCollisionVolume
    {
        [SerializeField]
        private TombstoneUI tombstoneUI;

        [SerializeField]
        private int tombIndex;

        [SerializeField]
        private List<EpitaphPieceData> pieceDatas = new List<EpitaphPieceData>();

        [SerializeField]
        private SpriteRenderer[] epitaphPieces;

        [SerializeField]
        private SpriteRenderer baseRenderer;

        [SerializeField]
        private Collider2D blockingCollider;

        [SerializeField]
        private AnimatingSprite sinkAnimation;

        [SerializeField]
        private Sprite passableSprite;

        /// <summary>
        /// Set only by SetPassable and SolveSequence. While true, input is ignored and UpdatePieces
        /// shows nothing.
        /// </summary>
        private bool solved;

        private void Start()
        {
            UpdatePieces();
            // Subscribing to Closed makes pieces placed through the UI appear as soon as it
            // closes.
            tombstoneUI.Closed += OnTombstoneUIClosed;
        }

        protected override void OnPlayerInput()
        {
            if (!tombstoneUI.Active && !solved)
            {
                tombstoneUI.Show();
                tombstoneUI.DisplayEpitaphsForTomb(tombIndex);
            }
        }

        public void SetPassable()
        {
            HidePieces();
            blockingCollider.enabled = false;
            SetCollisionEnabled(false);

            // The overworld sort component is turned off and the sorting group is fixed to the
            // Default layer at order -5, giving the sunk tomb a fixed sort order.
            baseRenderer.GetComponent<SetOverworldSortOrder>().enabled = false;
            baseRenderer.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingLayerName = "Default";
            baseRenderer.GetComponent<UnityEngine.Rendering.SortingGroup>().sortingOrder = -5;

            baseRenderer.sprite = passableSprite;

            solved = true;
        }

        public IEnumerator SolveSequence()
        {
            // The save is written and the flag set before the animation starts, and collision
            // turns off at once.
            SaveManager.SaveToFile(true);
            solved = true;
            SetCollisionEnabled(false);

            HidePieces();
            sinkAnimation.StartFromBeginning();
            // This waits until the sink animation component disables itself.
            yield return new WaitWhile(() => sinkAnimation.enabled);

            SetPassable();
        }

        private void OnTombstoneUIClosed()
        {
            UpdatePieces();
        }

        private void HidePieces()
        {
            for (int i = 0; i < epitaphPieces.Length; i++)
            {
                epitaphPieces[i].enabled = false;
            }
        }

        private void UpdatePieces()
        {
            HidePieces();

            if (!solved)
            {
                // Only pieces that are both placed and assigned to this tomb's index are shown;
                // found but unplaced pieces stay hidden.
                List<UndeadTempleSaveData.EpitaphPieceState> pieces = SaveData.Data.undeadTemple.epitaphPieces.FindAll(x => x.placed && x.tombstoneIndex == tombIndex);

                foreach (UndeadTempleSaveData.EpitaphPieceState piece in pieces)
                {
                    EpitaphPieceData data = pieceDatas.Find(x => x.index == piece.index);
                    // The piece type selects the renderer slot, so a piece whose type casts to 2
                    // lights epitaphPieces[2].
                    epitaphPieces[(int)data.pieceType].enabled = true;
                }
            }
        }
    }
}
