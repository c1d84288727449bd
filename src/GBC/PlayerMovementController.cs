/*
 * Moves the overworld player from directional input and keeps the saved position and facing up to
 * date. Each ManagedUpdate turns button state into a cardinal moveDirection, then UpdateVelocity
 * sets the rigidbody velocity, the animator's facing and walk speed, and writes the position into
 * SaveData. AutoMove and DisableUntilInputUp are coroutines that take control away from input for
 * a while. The autoMoving flag makes SetEnabled ignore other callers until an auto-move ends.
 * Start restores the position and facing that the save data holds, including values written before
 * a scene load.
 */
using System.Collections;
using UnityEngine;

namespace GBC
{
    public class PlayerMovementController : Singleton<PlayerMovementController>
    {
        public MultiDirectionalCharacterAnimator Anim { get { return anim; } }
        public bool Moving { get { return moveDirection.magnitude > 0; } }
        public Vector3 MoveDir { get { return moveDirection; } }
        public LookDirection Facing { get { return anim.Facing; } }

        [SerializeField]
        private MultiDirectionalCharacterAnimator anim;

        /// <summary>
        /// Always a unit cardinal vector or zero when it comes from input; AutoMove can set any
        /// normalized direction.
        /// </summary>
        private Vector3 moveDirection = Vector2.zero;
        /// <summary>
        /// World units per second. Walk animation speed is velocity times 9, so walking at full
        /// speed gives 0.75 × 9 = 6.75.
        /// </summary>
        private float MOVE_SPEED = 0.75F;
        private bool autoMoving;

        private void Start()
        {
            anim.SetDirection(SaveData.Data.overworldIndoorLookDirection);

            // A zero vector is read as "no saved position", so a saved spot at exactly (0,0) is
            // not restored.
            if (SaveData.Data.overworldIndoorPosition != Vector2.zero)
            {
                transform.position = SaveData.Data.overworldIndoorPosition;
            }
        }

        /// <summary>
        /// Each direction is held if either its movement button or its matching look button is
        /// down. Every value other than North, East and West counts as South.
        /// </summary>
        public static bool GetDirectionButton(LookDirection dir)
        {
            switch (dir)
            {
                case LookDirection.North:
                    return InputButtons.GetButton(Button.DirUp) || InputButtons.GetButton(Button.LookUp);

                case LookDirection.East:
                    return InputButtons.GetButton(Button.DirRight) || InputButtons.GetButton(Button.LookRight);

                case LookDirection.West:
                    return InputButtons.GetButton(Button.DirLeft) || InputButtons.GetButton(Button.LookLeft);

                default:
                    return InputButtons.GetButton(Button.DirDown) || InputButtons.GetButton(Button.LookDown);
            }
        }

        /// <summary>
        /// Stops and disables the player, then re-enables once both buttons for dir are released.
        /// Both enable calls do nothing while an auto-move is running.
        /// </summary>
        public IEnumerator DisableUntilInputUp(LookDirection dir)
        {
            Stop();
            SetEnabled(false);
            yield return new WaitUntil(() => !GetDirectionButton(dir));
            SetEnabled(true);
        }

        /// <summary>
        /// Ignored during AutoMove, so nothing else can re-enable input mid-move. Disabling also
        /// zeroes velocity and ends the walk animation.
        /// </summary>
        public void SetEnabled(bool isEnabled)
        {
            if (!autoMoving)
            {
                enabled = isEnabled;

                if (!enabled)
                {
                    Stop();
                }
            }
        }

        public void SetCollisionEnabled(bool collisionEnabled)
        {
            GetComponent<Collider2D>().enabled = collisionEnabled;
        }

        public void Stop()
        {
            moveDirection = Vector2.zero;
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            anim.SetWalking(false);
        }

        /// <summary>
        /// SetEnabled(false) must run before autoMoving is set, or it would be ignored. For the
        /// same reason, autoMoving is cleared before the final SetEnabled(true).
        /// </summary>
        public IEnumerator AutoMove(Vector2 amount)
        {
            SetEnabled(false);
            
            autoMoving = true;
            moveDirection = amount.normalized;
            Vector2 startPos = transform.position;

            // Moves until the position passes startPos + amount along the direction of travel.
            // Velocity is driven here directly, and collision stays off each frame so obstacles
            // cannot block the path.
            while (!CustomMath.PassedTargetPoint(transform.position, moveDirection, startPos + amount))
            {
                UpdateVelocity();
                SetCollisionEnabled(false);
                yield return new WaitForEndOfFrame();
            }

            Stop();
            
            autoMoving = false;
            SetEnabled(true);
            SetCollisionEnabled(true);
        }

        public override void ManagedUpdate()
        {
            UpdateInputMoveDirection();
            UpdateVelocity();
        }

        public void UpdatePositionInSaveFile()
        {
            SaveData.Data.overworldIndoorPosition = transform.position;
        }

        /// <summary>
        /// Because this also saves the position every frame, the saved spot follows the player,
        /// including during an auto-move.
        /// </summary>
        private void UpdateVelocity()
        {
            GetComponent<Rigidbody2D>().velocity = moveDirection * MOVE_SPEED;
            UpdateAnimator();
            UpdatePositionInSaveFile();
        }

        private void UpdateAnimator()
        {
            // Horizontal movement decides the facing ahead of vertical. A zero vector leaves the
            // facing unchanged.
            if (Mathf.Abs(moveDirection.x) > 0)
            {
                anim.SetDirection(moveDirection.x > 0 ? LookDirection.East : LookDirection.West);
            }
            else if (Mathf.Abs(moveDirection.y) > 0)
            {
                anim.SetDirection(moveDirection.y > 0 ? LookDirection.North : LookDirection.South);
            }

            float vel = GetComponent<Rigidbody2D>().velocity.magnitude;
            anim.WalkSpeed = vel * 9F;
            anim.SetWalking(vel > 0);
        }

        private void UpdateInputMoveDirection()
        {
            bool left = GetDirectionButton(LookDirection.West);
            bool right = GetDirectionButton(LookDirection.East);
            bool down = GetDirectionButton(LookDirection.South);
            bool up = GetDirectionButton(LookDirection.North);

            // When any direction is released, the move falls back to a direction that is still
            // held. Later checks overwrite earlier ones, so the order of preference is up, down,
            // right, left. Example: left and up held, right released gives up.
            if (InputButtons.GetButtonUp(Button.DirLeft) || InputButtons.GetButtonUp(Button.DirRight) ||
                InputButtons.GetButtonUp(Button.DirDown) || InputButtons.GetButtonUp(Button.DirUp) ||
                InputButtons.GetButtonUp(Button.LookLeft) || InputButtons.GetButtonUp(Button.LookRight) ||
                InputButtons.GetButtonUp(Button.LookDown) || InputButtons.GetButtonUp(Button.LookUp))
            {
                if (left)
                {
                    moveDirection = Vector2.left;
                }
                if (right)
                {
                    moveDirection = Vector2.right;
                }

                if (down)
                {
                    moveDirection = Vector2.down;
                }

                if (up)
                {
                    moveDirection = Vector2.up;
                }
            }

            // A new press overrides anything still held, so the most recent press wins. If several
            // are pressed in the same frame, the same up-over-down-over-right-over-left order
            // applies.
            if (InputButtons.GetButtonDown(Button.DirLeft) || InputButtons.GetButtonDown(Button.LookLeft))
            {
                moveDirection = Vector2.left;
            }
            if (InputButtons.GetButtonDown(Button.DirRight) || InputButtons.GetButtonDown(Button.LookRight))
            {
                moveDirection = Vector2.right;
            }

            if (InputButtons.GetButtonDown(Button.DirDown) || InputButtons.GetButtonDown(Button.LookDown))
            {
                moveDirection = Vector2.down;
            }

            if (InputButtons.GetButtonDown(Button.DirUp) || InputButtons.GetButtonDown(Button.LookUp))
            {
                moveDirection = Vector2.up;
            }

            // With nothing held, the player stops, even if a press or release was seen this frame.
            if (!left && !right && !up && !down)
            {
                moveDirection = Vector2.zero;
            }
        }
    }
}
