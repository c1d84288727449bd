using UnityEngine;
using UnityEngine.Events;

namespace DiskCardGame
{
    /// <summary>
    /// A clickable thing on the map that stays where it is: clicking runs its event instead of
    /// moving the player. Completion is saved like a node's.
    /// </summary>
    public class HoloMapGenericInteractable : HoloMapNode
    {
        [SerializeField]
        private UnityEvent onInteracted = new UnityEvent();

        protected override void OnCursorSelectEnd()
        {
            if (!Singleton<HoloMapAreaManager>.Instance.MovingAreas && HoloGameMap.Instance.FullyUnrolled)
            {
                this.SetHoveringEffectsShown(false);
                this.onInteracted.Invoke();
            }
        }
    }
}
