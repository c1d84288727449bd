/*
 * Moves a Rigidbody with directional input and jumps on the EndTurn button. While enabled, it
 * keeps the camera view locked and blocks the first-person transition; disabling it undoes both.
 * Each frame it adds movement force, and each physics step it clamps velocity per axis.
 */
using UnityEngine;

namespace DiskCardGame
{
	public class PlatformerPlayerController : ManagedBehaviour
	{
		protected override void OnEnable()
		{
			base.OnEnable();
			(Singleton<GameFlowManager>.Instance as Part3GameFlowManager).DisableTransitionToFirstPerson = true;
		}

		private void OnDisable()
		{
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
			(Singleton<GameFlowManager>.Instance as Part3GameFlowManager).DisableTransitionToFirstPerson = false;
		}

		public override void ManagedUpdate()
		{
			// The view is locked again every frame, so anything that unlocks it is overridden
			// while this controller is enabled.
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
			if (InputButtons.GetButtonDown(Button.EndTurn))
			{
				// Each press adds the impulse whether or not the body is grounded; rising speed is
				// limited only by the clamp in ManagedFixedUpdate.
				this.rigidBody.AddForce(Vector3.up * this.jumpHeight, ForceMode.Impulse);
			}
			this.UpdateVelocity();
		}

		public override void ManagedFixedUpdate()
		{
			// x and z are kept within plus or minus maxMoveVelocity, and y between minFallVelocity
			// and maxRiseVelocity, so minFallVelocity is the downward limit. For example, with a
			// maximum of 5, an x velocity of 8 becomes 5.
			this.rigidBody.velocity = new Vector3(Mathf.Clamp(this.rigidBody.velocity.x, -this.maxMoveVelocity, this.maxMoveVelocity), Mathf.Clamp(this.rigidBody.velocity.y, this.minFallVelocity, this.maxRiseVelocity), Mathf.Clamp(this.rigidBody.velocity.z, -this.maxMoveVelocity, this.maxMoveVelocity));
		}

		private void UpdateVelocity()
		{
			// Normalizing keeps diagonal input the same size, so (1,1) becomes about
			// (0.707,0.707). With no input the vector stays zero and no force is added.
			Vector2 moveDir = this.GetMoveDirection().normalized;
			Vector3 moveVelocity = new Vector3(moveDir.x, 0f, moveDir.y);
			// VelocityChange ignores mass, and this runs every frame, so speed keeps rising until
			// the physics-step clamp caps it.
			this.rigidBody.AddForce(moveVelocity * this.moveSpeed, ForceMode.VelocityChange);
		}

		private Vector2 GetMoveDirection()
		{
			bool left = GBC.PlayerMovementController.GetDirectionButton(LookDirection.West);
			bool right = GBC.PlayerMovementController.GetDirectionButton(LookDirection.East);
			bool down = GBC.PlayerMovementController.GetDirectionButton(LookDirection.South);
			bool up = GBC.PlayerMovementController.GetDirectionButton(LookDirection.North);
			// Opposite buttons cancel out, so left and right together give 0 on x.
			Vector2 result = Vector2.zero;
			if (left)
			{
				result += Vector2.left;
			}
			if (right)
			{
				result += Vector2.right;
			}
			if (down)
			{
				result += Vector2.down;
			}
			if (up)
			{
				result += Vector2.up;
			}
			return result;
		}

		[SerializeField]
		private Rigidbody rigidBody;

		[Header("Jump Params")]
		[SerializeField]
		private float jumpHeight;

		[SerializeField]
		private float maxRiseVelocity;

		[SerializeField]
		private float minFallVelocity;

		[Header("Move Params")]
		[SerializeField]
		private float moveSpeed;

		[SerializeField]
		private float maxMoveVelocity;
	}
}
