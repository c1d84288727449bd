namespace DiskCardGame
{
    /// <summary>
    /// Base of objects hit by the alternate cursor (the second mouse button). InteractionCursor
    /// calls AlternateSelectStart on press and AlternateSelectEnd on release.
    /// </summary>
    public abstract class AlternateInputInteractable : InteractableBase
    {
        public virtual void AlternateSelectStart()
        {
        }

        public virtual void AlternateSelectEnd()
        {
        }
    }
}
