/*
 * A grid node for the 2D overworld. It can block movement in chosen directions and run actions
 * when the player presses a direction while standing on it. It also plays optional arrive and
 * depart coroutines that subclasses override. The controller waits on CompleteDepartSequences
 * before walking and on CompleteArriveSequences afterwards. In both cases the callback fires only
 * after the zone's own sequence has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GBC;

public class NavigationZone2D : NavigationZone
{
    public class NavigationEvent
    {
        public LookDirection direction;

        public Action action;
    }

    [SerializeField]
    private List<NavigationEvent> navigationEvents = new List<NavigationEvent>();

    [SerializeField]
    private List<LookDirection> blockedDirections = new List<LookDirection>();

    public void TriggerNavigationEvents(LookDirection direction)
    {
        // Runs every event whose direction matches, in list order; the controller calls this
        // before checking whether the move is blocked, so events fire even for blocked directions.
        foreach (NavigationEvent navigationEvent in navigationEvents)
        {
            if (navigationEvent.direction == direction)
            {
                navigationEvent.action();
            }
        }
    }

    /// <summary>
    /// Hook for when the player is placed here without travel; empty unless a subclass overrides
    /// it.
    /// </summary>
    public virtual void OnSetZoneImmediate()
    {
    }

    public bool CanMoveInDirection(LookDirection dir)
    {
        return !blockedDirections.Contains(dir);
    }

    public IEnumerator CompleteArriveSequences(Action sequencesCompletedCallback)
    {
        yield return ZoneArriveSequence();
        sequencesCompletedCallback();
    }

    public IEnumerator CompleteDepartSequences(Action sequencesCompletedCallback)
    {
        yield return ZoneDepartSequence();
        sequencesCompletedCallback();
    }

    protected virtual IEnumerator ZoneArriveSequence()
    {
        yield break;
    }

    protected virtual IEnumerator ZoneDepartSequence()
    {
        yield break;
    }
}
