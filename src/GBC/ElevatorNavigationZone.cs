/*
 * A navigation zone whose player position sits elevationDist above the zone's own transform.
 * Arriving opens the doors, lifts the player to 1.2 times that height, closes the doors, then
 * settles at the exact height. Departing opens the doors and lowers the player back to the zone's
 * transform before the controller walks them away. The shadow is hidden while the player rises or
 * falls and shown again once the tween's time has passed.
 */
using System.Collections;
using Pixelplacement;
using UnityEngine;

namespace GBC;

public class ElevatorNavigationZone : NavigationZone2D
{
    [Header("Elevator")]
    [SerializeField]
    private Animator elevatorDoors;

    [SerializeField]
    private float elevationDist;

    public override void OnSetZoneImmediate()
    {
        // Runs when the zone is set without travel, right after SetZone places the player on the
        // zone origin, so the player ends up at the raised height.
        OverworldPlayerController.Instance.transform.position = base.transform.position + Vector3.up * elevationDist;
    }

    protected override IEnumerator ZoneArriveSequence()
    {
        AudioController.Instance.PlaySound2D("crunch_blip", MixerGroup.None, 0.35f);
        elevatorDoors.Play("open", 0, 0f);
        yield return new WaitForSeconds(0.2f);
        OverworldPlayerController.Instance.Anim.SetShadowActive(active: false);
        // Height is measured from the player's current position, which after the walk tween is
        // this zone's transform position.
        Vector3 position = OverworldPlayerController.Instance.transform.position;
        Vector3 risenPosition = position + Vector3.up * elevationDist;
        // With elevationDist 2, the player first rises 2.4 units over 0.15s, then after the doors
        // close drops back to 2 units over 0.1s, giving a small overshoot bounce.
        Vector3 overshootPosition = position + Vector3.up * elevationDist * 1.2f;
        AudioController.Instance.PlaySound2D("laser_fade", MixerGroup.None, 0.3f);
        Tween.Position(OverworldPlayerController.Instance.transform, overshootPosition, 0.15f, 0f, Tween.EaseOut);
        yield return new WaitForSeconds(0.05f);
        AudioController.Instance.PlaySound2D("crunch_blip", MixerGroup.None, 0.35f);
        elevatorDoors.Play("close", 0, 0f);
        yield return new WaitForSeconds(0.1f);
        Tween.Position(OverworldPlayerController.Instance.transform, risenPosition, 0.1f, 0f, Tween.EaseOut);
        yield return new WaitForSeconds(0.1f);
        OverworldPlayerController.Instance.Anim.SetShadowActive(active: true);
    }

    protected override IEnumerator ZoneDepartSequence()
    {
        OverworldPlayerController.Instance.Anim.SetShadowActive(active: false);
        elevatorDoors.Play("open", 0, 0f);
        AudioController.Instance.PlaySound2D("crunch_blip", MixerGroup.None, 0.35f);
        yield return new WaitForSeconds(0.2f);
        // The target is the zone's own position, removing the raised offset before the controller
        // starts walking to the next zone.
        Vector3 position = base.transform.position;
        AudioController.Instance.PlaySound2D("laser_fade", MixerGroup.None, 0.3f);
        Tween.Position(OverworldPlayerController.Instance.transform, position, 0.3f, 0f, Tween.EaseInOut);
        yield return new WaitForSeconds(0.3f);
        OverworldPlayerController.Instance.Anim.SetShadowActive(active: true);
        yield return new WaitForSeconds(0.05f);
        AudioController.Instance.PlaySound2D("crunch_blip", MixerGroup.None, 0.35f);
        elevatorDoors.Play("close", 0, 0f);
    }
}
