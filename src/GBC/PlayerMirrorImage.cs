/*
 * Places a reflection of the player after each frame's movement and keeps its animator matched to
 * the player's motion.
 */
using UnityEngine;

namespace GBC;

public class PlayerMirrorImage : ManagedBehaviour
{
    [SerializeField]
    private Transform reflectionPointMarker;

    [SerializeField]
    private MultiDirectionalCharacterAnimator anim;

    public override void ManagedLateUpdate()
    {
        Transform transform = PlayerMovementController.Instance.transform;
        // Reflects across the marker's y. A player 1 unit below a marker at y=5 puts the image at
        // y=6. Because of Abs, a player above the marker gives an image at the player's own
        // height.
        float y = reflectionPointMarker.position.y + Mathf.Abs(reflectionPointMarker.position.y - transform.position.y);
        float x = transform.position.x;
        base.transform.position = new Vector2(x, y);
        UpdateAnimator();
    }

    private void UpdateAnimator()
    {
        Vector3 moveDir = PlayerMovementController.Instance.MoveDir;
        // Horizontal movement decides facing first; zero MoveDir leaves facing unchanged, and
        // positive y maps to South, flipping the vertical facing as a mirror would.
        if (Mathf.Abs(moveDir.x) > 0f)
        {
            anim.SetDirection((moveDir.x > 0f) ? LookDirection.East : LookDirection.West);
        }
        else if (Mathf.Abs(moveDir.y) > 0f)
        {
            anim.SetDirection((moveDir.y > 0f) ? LookDirection.South : LookDirection.North);
        }
        float magnitude = PlayerMovementController.Instance.GetComponent<Rigidbody2D>().velocity.magnitude;
        // The walk cycle follows real speed; a velocity of 2.5 gives 22.5 frames per second.
        anim.WalkSpeed = magnitude * 9f;
        anim.SetWalking(magnitude > 0f);
    }
}
