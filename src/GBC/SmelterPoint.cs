/*
 * Conveyor point that switches each arriving parts rider to its melted sprite.
 */
using UnityEngine;

namespace GBC
{
    public class SmelterPoint : ConveyorBeltPoint
    {
        public override void OnRiderReachedPoint(ConveyorBeltRider rider)
        {
            (rider as PartsRider).ShowAsMelted();
        }
    }
}
