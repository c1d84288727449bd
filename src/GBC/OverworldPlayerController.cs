/*
 * Moves the player between zones on the overworld grid in response to directional input. Input
 * picks a direction, the current zone's events fire and, if that direction is open, SetZone starts
 * a chain. The chain is the old zone's depart sequence, a linear walk tween, then the new zone's
 * arrive sequence, and input is ignored until it ends. The current zone's name is saved on each
 * change, and Start uses it to restore the player's position.
 */
using Pixelplacement;
using UnityEngine;

namespace GBC;

public class OverworldPlayerController : Singleton<OverworldPlayerController>
{
    [SerializeField]
    private NavigationZone2D startingZone;

    [SerializeField]
    private MultiDirectionalCharacterAnimator anim;

    /// <summary>
    /// When set, ManagedUpdate skips input; a move already underway still completes.
    /// </summary>
    public bool MovementLocked { private get; set; }

    public NavigationZone2D CurrentZone { get; private set; }

    public MultiDirectionalCharacterAnimator Anim => anim;

    /// <summary>
    /// True from the start of a non-immediate SetZone until the new zone's arrive sequence
    /// finishes, so moves cannot overlap.
    /// </summary>
    private bool movingBetweenZones;

    private const float BASE_MOVE_SPEED = 1.5f;

    private void Start()
    {
        if (!string.IsNullOrEmpty(SaveData.Data.overworldNode))
        {
            // A saved name that does not resolve to a 2D zone leaves the inspector's startingZone
            // in place.
            NavigationZone2D navigationZone2D = NavigationGrid.instance.GetZoneByName(SaveData.Data.overworldNode) as NavigationZone2D;
            if (navigationZone2D != null)
            {
                startingZone = navigationZone2D;
            }
        }
        // Must be immediate here: the non-immediate path calls CurrentZone's depart sequence, and
        // CurrentZone is still unset at this point.
        SetZone(startingZone, immediate: true);
        anim.SetDirection(LookDirection.South);
        anim.WalkSpeed = 22.5f;
    }

    public override void ManagedUpdate()
    {
        if (!MovementLocked)
        {
            UpdateMovement();
        }
    }

    public void SetZone(NavigationZone2D zone, bool immediate = false)
    {
        // A null zone, from no neighbour in that direction or a neighbour that is not a
        // NavigationZone2D, leaves position, CurrentZone and save data unchanged.
        if (zone != null)
        {
            Vector3 newPosition = zone.transform.position;
            if (immediate)
            {
                base.transform.position = newPosition;
                zone.OnSetZoneImmediate();
            }
            else
            {
                // Duration scales with distance at 1.5 units per second; a zone 3 units away takes
                // 2 seconds.
                float moveDuration = Vector3.Distance(base.transform.position, newPosition) / BASE_MOVE_SPEED;
                movingBetweenZones = true;
                // The depart sequence runs on the zone being left, because CurrentZone is only
                // reassigned below; the walk starts when that sequence ends.
                StartCoroutine(CurrentZone.CompleteDepartSequences(delegate
                {
                    StartMove(newPosition, moveDuration);
                }));
            }
            // Reassigned before the walk starts, so OnMoveComplete later runs the new zone's
            // arrive sequence.
            CurrentZone = zone;
            SaveData.Data.overworldNode = CurrentZone.gameObject.name;
        }
    }

    public void StopInPlace()
    {
        anim.SetWalking(walking: false);
        // Stops the transform's tweens by instance id, leaving the player where the walk reached.
        Tween.Stop(base.transform.GetInstanceID());
    }

    private void StartMove(Vector3 newPosition, float moveDuration)
    {
        anim.SetWalking(walking: true);
        Tween.Position(base.transform, newPosition, moveDuration, 0f, Tween.EaseLinear, Tween.LoopType.None, null, OnMoveComplete);
    }

    private void OnMoveComplete()
    {
        anim.SetWalking(walking: false);
        StartCoroutine(CurrentZone.CompleteArriveSequences(delegate
        {
            movingBetweenZones = false;
        }));
    }

    private void UpdateMovement()
    {
        if (movingBetweenZones)
        {
            return;
        }
        LookDirection direction = LookDirection.North;
        bool directionPressed = false;
        // Checks run North, South, West, East and each overwrites the previous, so with several
        // held the later one wins; Up plus Right gives East.
        if (InputButtons.GetButton(Button.LookUp) || InputButtons.GetButton(Button.DirUp))
        {
            direction = LookDirection.North;
            directionPressed = true;
        }
        if (InputButtons.GetButton(Button.LookDown) || InputButtons.GetButton(Button.DirDown))
        {
            direction = LookDirection.South;
            directionPressed = true;
        }
        if (InputButtons.GetButton(Button.LookLeft) || InputButtons.GetButton(Button.DirLeft))
        {
            direction = LookDirection.West;
            directionPressed = true;
        }
        if (InputButtons.GetButton(Button.LookRight) || InputButtons.GetButton(Button.DirRight))
        {
            direction = LookDirection.East;
            directionPressed = true;
        }
        if (directionPressed)
        {
            anim.SetDirection(direction);
            CurrentZone.TriggerNavigationEvents(direction);
            if (CurrentZone.CanMoveInDirection(direction))
            {
                NavigationZone2D zone = NavigationGrid.instance.GetZoneInDirection(direction, CurrentZone) as NavigationZone2D;
                SetZone(zone);
            }
        }
    }
}
