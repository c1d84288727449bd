/*
 * Conveyor point that plays the stamp animation and, 0.15 seconds later, shows the parts rider as
 * stamped. A sound plays only when the tech temple's saved room is this room.
 */
using UnityEngine;

namespace GBC
{
    public class StamperPoint : ConveyorBeltPoint
    {
        [SerializeField]
        private Transform room;

        [SerializeField]
        private Animator stampAnim;

        public override void OnRiderReachedPoint(ConveyorBeltRider rider)
        {
            stampAnim.Play("stamp", 0, 0f);
            CustomCoroutine.WaitThenExecute(0.15f, (rider as PartsRider).ShowStamped);

            // Unlike ScannerPoint, a null or empty saved room id does not play the sound here.
            if (SaveData.Data.GetTempleData(CardTemple.Tech).roomId == room.gameObject.name)
            {
                AudioController.Instance.PlaySound2D("toneless_shot", MixerGroup.None, 0.25f);
            }
        }
    }
}
