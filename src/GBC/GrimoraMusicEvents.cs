/*
 * Animates the board's card slots in time with the gbc_battle_grimora track by swapping each
 * slot's pair of sprites. Awake collects the board slots as PixelCardSlot entries. Each music
 * event then gives particular slots their eye, up, down or open sprite pair.
 */
using DiskCardGame;
using SonicBloom.Koreo;
using System.Collections.Generic;
using UnityEngine;

namespace GBC
{
    public class GrimoraMusicEvents : GBCMusicEvents
    {
        protected override string BGMId => "gbc_battle_grimora";

        [Header("Sprites")]
        [SerializeField]
        private Sprite eyesOnSprite1;

        [SerializeField]
        private Sprite eyesOnSprite2;

        [SerializeField]
        private Sprite upSprite1;

        [SerializeField]
        private Sprite upSprite2;

        [SerializeField]
        private Sprite downSprite1;

        [SerializeField]
        private Sprite downSprite2;

        [SerializeField]
        private Sprite openSprite1;

        [SerializeField]
        private Sprite openSprite2;

        private List<PixelCardSlot> cardSlots = new List<PixelCardSlot>();

        private void Awake()
        {
            // get card slots
            foreach (CardSlot cardSlot in Singleton<BoardManager>.Instance.AllSlotsCopy)
            {
                // The helpers below address indexes 0 to 7 and treat index i and i + 4 as a pair,
                // so they depend on the order of AllSlotsCopy.
                cardSlots.Add(cardSlot as PixelCardSlot);
            }
        }

        /// <summary>
        /// eyesOn1 to eyesOn4 light the pair at n - 1 and n + 3; for example, eyesOn3 sets slots 2
        /// and 6. Ids not listed here are ignored.
        /// </summary>
        public override void OnMusicEvent(string eventId)
        {
            switch (eventId)
            {
                case "eyesOn1":
                    EyesOn(0);
                    break;
                case "eyesOn2":
                    EyesOn(1);
                    break;
                case "eyesOn3":
                    EyesOn(2);
                    break;
                case "eyesOn4":
                    EyesOn(3);
                    break;

                // all cards bounce up
                case "bounce1":
                    SkullsUp(true, false);
                    break;
                case "bounce2":
                    SkullsUp(false, true);
                    break;

                // skulls all the way up
                case "allUp":
                    SkullsUp(true, true);
                    break;

                // skulls all the way open
                case "allOpen":
                    SkullsOpen();
                    break;
            }
        }

        /// <summary>
        /// Unlike the other helpers, this covers every collected slot, however many there are.
        /// </summary>
        private void SkullsOpen()
        {
            for (int i = 0; i < cardSlots.Count; i++)
            {
                cardSlots[i].SetSprites(openSprite1, openSprite2);
            }
        }

        /// <summary>
        /// firstHalf gives pairs (0,4) and (2,6) the up sprites, or the down sprites when false;
        /// secondHalf does the same for pairs (1,5) and (3,7). So bounce1 raises the first and
        /// third pairs and lowers the others, bounce2 reverses that, and allUp raises all eight
        /// slots.
        /// </summary>
        private void SkullsUp(bool firstHalf, bool secondHalf)
        {
            cardSlots[0].SetSprites(firstHalf ? upSprite1 : downSprite1, firstHalf ? upSprite2 : downSprite2);
            cardSlots[4].SetSprites(firstHalf ? upSprite1 : downSprite1, firstHalf ? upSprite2 : downSprite2);

            cardSlots[1].SetSprites(secondHalf ? upSprite1 : downSprite1, secondHalf ? upSprite2 : downSprite2);
            cardSlots[5].SetSprites(secondHalf ? upSprite1 : downSprite1, secondHalf ? upSprite2 : downSprite2);

            cardSlots[2].SetSprites(firstHalf ? upSprite1 : downSprite1, firstHalf ? upSprite2 : downSprite2);
            cardSlots[6].SetSprites(firstHalf ? upSprite1 : downSprite1, firstHalf ? upSprite2 : downSprite2);

            cardSlots[3].SetSprites(secondHalf ? upSprite1 : downSprite1, secondHalf ? upSprite2 : downSprite2);
            cardSlots[7].SetSprites(secondHalf ? upSprite1 : downSprite1, secondHalf ? upSprite2 : downSprite2);
        }

        /// <summary>
        /// index must be 0 to 3, so that index + 4 stays within the eight slots used here.
        /// </summary>
        private void EyesOn(int index)
        {
            cardSlots[index].SetSprites(eyesOnSprite1, eyesOnSprite2);
            cardSlots[index + 4].SetSprites(eyesOnSprite1, eyesOnSprite2);
        }
    }
}
