/*
 * Conveyor point that scans a bot rider. It restarts the scanner and printer animations, shows the
 * rider's scanner sprite on the scanner and swaps the rider to its dead sprite. It plays two
 * sounds only when the tech temple's saved room id matches this room's name or is null or empty.
 */
using UnityEngine;

namespace GBC
{
    public class ScannerPoint : ConveyorBeltPoint
    {
        [SerializeField]
        private Transform room;

        [SerializeField]
        private AnimatingSprite scannerAnim;

        [SerializeField]
        private AnimatingSprite printerAnim;

        [SerializeField]
        private SpriteRenderer scannerSpriteRenderer;

        public override void OnRiderReachedPoint(ConveyorBeltRider rider)
        {
            scannerAnim.StartFromBeginning();
            printerAnim.StartFromBeginning();

            // The rider is cast to BotRider, and both sprites are read from that cast.
            scannerSpriteRenderer.sprite = (rider as BotRider).scannerSprite;
            rider.GetComponent<SpriteRenderer>().sprite = (rider as BotRider).deadSprite;

            // A saved room id that equals the room object's name plays the sounds, and so does a
            // null or empty id. Any other id stays silent.
            if (SaveData.Data.GetTempleData(CardTemple.Tech).roomId == room.gameObject.name ||
                string.IsNullOrEmpty(SaveData.Data.GetTempleData(CardTemple.Tech).roomId))
            {
                AudioController.Instance.PlaySound2D("intense_mid", MixerGroup.None, 0.2f);
                CustomCoroutine.WaitThenExecute(0.25f, () =>
                {
                    AudioController.Instance.PlaySound2D("toneless_ring", MixerGroup.None, 0.2f);
                });
            }
        }
    }
}
