/*
 * Links one epitaph piece's data to the overworld. On start it appends the piece's translated text
 * to a display-text volume on the same object, if there is one. GainPiece marks the piece found in
 * save data and writes the save.
 */
using DiskCardGame;
using UnityEngine;

namespace GBC
{
    public class GainEpitaphPiece : ManagedBehaviour
    {
        [SerializeField]
        private EpitaphPieceData piece;

        private void Start()
        {
            DisplayTextVolume displayText = GetComponent<DisplayTextVolume>();
            if (displayText != null)
            {
                displayText.AppendLines(GetTextBoxPickupLine());
            }
        }

        public string GetTextBoxPickupLine()
        {
            string line1 = Localization.Translate(piece.descriptionLine1);
            string line2 = Localization.Translate(piece.descriptionLine2);
            // Example: lines "A" and "B" give It reads: [c:gray]"A B", and an empty second line
            // drops the joining space, giving "A". The gray tag is passed through inside the text.
            return string.Format(Localization.Translate("It reads:") + " [c:gray]\"{0}\"", line1 + (string.IsNullOrEmpty(line2) ? "" : " " + line2));
        }

        public void GainPiece()
        {
            SaveData.Data.undeadTemple.epitaphPieces[piece.index].found = true;
            SaveManager.SaveToFile(true);
        }
    }
}
