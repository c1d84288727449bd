/*
 * Holds one epitaph piece, shows it only once save data marks it found, and refreshes its text for
 * the given tombstone.
 */
using DiskCardGame;
using UnityEngine;

namespace GBC;

public class EpitaphPiecePanel : ManagedBehaviour
{
    [SerializeField]
    private EpitaphPiece piece;

    public EpitaphPiece Piece => piece;

    public void UpdatePiece(int tombstoneIndex)
    {
        Piece.gameObject.SetActive(Piece.Data.SaveState.found);
        piece.DisplayEpitaph(tombstoneIndex);
    }
}
