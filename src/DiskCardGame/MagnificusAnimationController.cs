using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// The wizard host across the table, with the glitches his body and brush show as his scene
    /// breaks down.
    /// </summary>
    public class MagnificusAnimationController : OpponentAnimationController
    {
        /// <summary>
        /// The 'as' cast yields null when the shared opponent controller is of another type.
        /// </summary>
        public static new MagnificusAnimationController Instance
        {
            get
            {
                return Singleton<OpponentAnimationController>.Instance as MagnificusAnimationController;
            }
        }

        /// <summary>
        /// The body flickers out and back.
        /// </summary>
        public void GlitchBody()
        {
            GlitchOutAssetEffect.GlitchModel(this.body, true, false);
        }

        /// <summary>
        /// The brush glitches away for good.
        /// </summary>
        public void GlitchOutBrush()
        {
            GlitchOutAssetEffect.GlitchModel(this.brush, false, true);
        }

        [Header("Magnificus")]
        [SerializeField]
        private Transform body;

        [SerializeField]
        private Transform brush;
    }
}
