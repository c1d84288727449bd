using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Combat on the 3D table: the camera turns to the board before the first attack, so every
    /// strike is seen.
    /// </summary>
    public class CombatPhaseManager3D : CombatPhaseManager
    {
        protected override IEnumerator VisualizeStartOfAttacks()
        {
            Singleton<ViewManager>.Instance.SwitchToView(Singleton<BoardManager>.Instance.BoardView, false, false);
            yield return new WaitForSeconds(0.15f);
        }
    }
}
