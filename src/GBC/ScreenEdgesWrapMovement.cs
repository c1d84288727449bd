/*
 * Wraps the player from one screen edge to the opposite one, like a torus, and reports which side
 * was crossed. Each ManagedUpdate compares the player's position with four edge markers. A player
 * past an edge is moved just inside the opposite edge, then wrappedFromDirection is raised with
 * the side that was crossed. PositionPlayerAtEdge is public, so other code can place the player
 * against any edge.
 */
using System;
using UnityEngine;

namespace GBC
{
    public class ScreenEdgesWrapMovement : ManagedBehaviour
    {
        /// <summary>
        /// Receives the side the player left through, not the side they come out on.
        /// </summary>
        public Action<LookDirection> wrappedFromDirection;

        [SerializeField]
        private Transform topEdge;
        [SerializeField]
        private Transform bottomEdge;
        [SerializeField]
        private Transform leftEdge;
        [SerializeField]
        private Transform rightEdge;

        /// <summary>
        /// Keeps the player this far inside the target edge so the next frame does not wrap them
        /// straight back.
        /// </summary>
        private const float BUFFER_AMOUNT = 0.05F;

        public override void ManagedUpdate()
        {
            // Every check uses the position read here, so crossing a corner wraps both axes in one
            // frame. Example: edges at x=±1; a player at x=-1.01 is moved to x=0.95 and the event
            // reports West.
            Vector2 playerPosition = Singleton<PlayerMovementController>.Instance.transform.position;

            if (playerPosition.x < leftEdge.position.x)
            {
                PositionPlayerAtEdge(LookDirection.East);
                wrappedFromDirection?.Invoke(LookDirection.West);
            }

            if (playerPosition.x > rightEdge.position.x)
            {
                PositionPlayerAtEdge(LookDirection.West);
                wrappedFromDirection?.Invoke(LookDirection.East);
            }

            if (playerPosition.y < bottomEdge.position.y)
            {
                PositionPlayerAtEdge(LookDirection.North);
                wrappedFromDirection?.Invoke(LookDirection.South);
            }

            if (playerPosition.y > topEdge.position.y)
            {
                PositionPlayerAtEdge(LookDirection.South);
                wrappedFromDirection?.Invoke(LookDirection.North);
            }
        }

        /// <summary>
        /// dir names the edge to place the player at; the other coordinate is read fresh, so it
        /// keeps any wrap already made this frame. Values outside the four cases change nothing.
        /// </summary>
        public void PositionPlayerAtEdge(LookDirection dir)
        {
            Vector2 playerPosition = Singleton<PlayerMovementController>.Instance.transform.position;

            switch (dir)
            {
                case LookDirection.East:
                    Singleton<PlayerMovementController>.Instance.transform.position =
                        new Vector2(rightEdge.position.x - BUFFER_AMOUNT, playerPosition.y);
                    break;

                case LookDirection.West:
                    Singleton<PlayerMovementController>.Instance.transform.position =
                        new Vector2(leftEdge.position.x + BUFFER_AMOUNT, playerPosition.y);
                    break;

                case LookDirection.North:
                    Singleton<PlayerMovementController>.Instance.transform.position =
                        new Vector2(playerPosition.x, topEdge.position.y - BUFFER_AMOUNT);
                    break;

                case LookDirection.South:
                    Singleton<PlayerMovementController>.Instance.transform.position =
                        new Vector2(playerPosition.x, bottomEdge.position.y + BUFFER_AMOUNT);
                    break;
            }
        }
    }
}
