/*
 * Asset for one epitaph piece: its text lines, its type, the tombstone it belongs on, and the
 * index of its entry in the undead temple save data.
 */
using UnityEngine;

namespace GBC;

[CreateAssetMenu(fileName = "EpitaphPieceData", menuName = "Misc/EpitaphPieceData", order = 0)]
public class EpitaphPieceData : ScriptableObject
{
    public int index;

    public int goalTombstoneIndex;

    public TombstoneUI.EpitaphPieceType pieceType;

    [TextArea]
    public string descriptionLine1;

    [TextArea]
    public string descriptionLine2;

    [TextArea]
    public string descriptionLine2Short;

    public UndeadTempleSaveData.EpitaphPieceState SaveState => SaveData.Data.undeadTemple.epitaphPieces[index];
}
