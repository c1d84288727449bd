namespace DiskCardGame
{
    /// <summary>
    /// Holds the screen effects of a camera or UI as its children.
    /// </summary>
    public class ScreenEffectsLayer : ManagedBehaviour
    {
        /// <summary>
        /// Inactive children are searched too, so an effect can be found while it is switched off.
        /// Returns null when no child has the effect.
        /// </summary>
        public T GetEffect<T>() where T : ScreenEffect
        {
            return base.GetComponentInChildren<T>(true);
        }
    }
}
