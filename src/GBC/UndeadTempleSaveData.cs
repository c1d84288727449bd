/*
 * Undead temple save data tracking nine epitaph pieces, each with found and placed flags and a
 * tombstone index.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;

namespace GBC;

public class UndeadTempleSaveData : TempleSaveData
{
    public class EpitaphPieceState
    {
        public int index;

        public bool found;

        public bool placed;

        public int tombstoneIndex;

        public EpitaphPieceState(int index)
        {
            this.index = index;
        }
    }

    public List<EpitaphPieceState> epitaphPieces;

    protected override void InitializeTempleSpecific()
    {
        // Pieces get indexes 0 through 8 matching their list positions; found and placed start
        // false and tombstoneIndex 0.
        epitaphPieces = new List<EpitaphPieceState>
    {
        new EpitaphPieceState(0),
        new EpitaphPieceState(1),
        new EpitaphPieceState(2),
        new EpitaphPieceState(3),
        new EpitaphPieceState(4),
        new EpitaphPieceState(5),
        new EpitaphPieceState(6),
        new EpitaphPieceState(7),
        new EpitaphPieceState(8)
    };
    }
}
