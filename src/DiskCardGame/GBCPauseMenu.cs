using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// The pause menu of the pixel scenes. Its menu controller has camera shake turned off, so the
    /// menu shakes itself instead.
    /// </summary>
    public class GBCPauseMenu : PauseMenu
    {
        public void OnMenuControllerShake()
        {
            this.Shake();
        }

        /// <summary>
        /// Runs on unscaled time, since the game is paused while the menu is open.
        /// </summary>
        protected override void Shake()
        {
            Tween.Shake(base.transform, this.defaultPosition, new Vector3(0.02f, 0.02f, 0f), 0.2f, 0f, Tween.LoopType.None, null, null, false);
        }
    }
}
