using UnityEngine;

/// <summary>
/// Base of the elements that snap to the pixel grid when drawn. A subclass's SnapToPixelGrid
/// stores the authored local position in cachedLocalPos and sets shouldRestorePosition before
/// moving the element; the next adjustment first puts that position back, so snaps never add up.
/// </summary>
public abstract class PixelSnapElement : MonoBehaviour
{
    protected abstract void SnapToPixelGrid();

    protected void TryAdjustPositionsForHierarchy()
    {
        this.RestorePosition();
        this.SnapToPixelGrid();
    }

    /// <summary>
    /// Game code in Update sees the authored position again once the frame has been drawn.
    /// </summary>
    private void Update()
    {
        this.RestorePosition();
    }

    private void RestorePosition()
    {
        if (this.shouldRestorePosition)
        {
            base.transform.localPosition = this.cachedLocalPos;
            this.shouldRestorePosition = false;
        }
    }

    protected Vector3 cachedLocalPos;

    protected bool shouldRestorePosition;
}
