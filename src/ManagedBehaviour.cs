using DiskCardGame;
using UnityEngine;

/// <summary>
/// Base of the game's behaviours. The engine's Update, LateUpdate and FixedUpdate hand on to
/// ManagedUpdate, ManagedLateUpdate and ManagedFixedUpdate, which are skipped while the frame loop
/// is paused (FrameLoopManager.SetIterationDisabled) unless UpdateWhenPaused is true.
/// </summary>
public abstract class ManagedBehaviour : MonoBehaviour
{
    /// <summary>
    /// Lower values are meant to update first. The default is 0.
    /// </summary>
    public virtual int ExecutionOrder
    {
        get
        {
            return 0;
        }
    }

    public virtual bool UpdateWhenPaused
    {
        get
        {
            return false;
        }
    }

    private bool ShouldUpdate
    {
        get
        {
            return this.UpdateWhenPaused || !FrameLoopManager.Instance.IterationDisabled;
        }
    }

    public virtual void ManagedUpdate()
    {
    }

    public virtual void ManagedLateUpdate()
    {
    }

    public virtual void ManagedFixedUpdate()
    {
    }

    /// <summary>
    /// Engine callback hook for subclasses; the base does nothing.
    /// </summary>
    protected virtual void OnEnable()
    {
    }

    private void Update()
    {
        if (this.ShouldUpdate)
        {
            this.ManagedUpdate();
        }
    }

    private void LateUpdate()
    {
        if (this.ShouldUpdate)
        {
            this.ManagedLateUpdate();
        }
    }

    private void FixedUpdate()
    {
        if (this.ShouldUpdate)
        {
            this.ManagedFixedUpdate();
        }
    }
}
