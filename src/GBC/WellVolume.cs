/*
 * A well whose bucket toggles up or down on each interaction, stored in the save state's boolean;
 * lowering the bucket only plays a sound. Raising it plays the message from bucketUpLines at the
 * save state's integer, until every line has been used. The first message also grants an epitaph
 * piece, the second triggers single cards, and the integer advances after each message.
 */
using DiskCardGame;
using System.Collections.Generic;
using UnityEngine;

namespace GBC
{
    public class WellVolume : DisplayTextVolume
    {
        [Header("Well")]
        [SerializeField]
        private ObjectSaveState saveState;

        [SerializeField]
        private SpriteRenderer wellRenderer;

        [SerializeField]
        private Sprite bucketDownSprite;

        [SerializeField]
        private Sprite bucketUpSprite;

        [SerializeField]
        private List<string> bucketUpLines;

        [SerializeField]
        private GainEpitaphPiece gainEpitaphPiece;

        [SerializeField]
        private GainSingleCards gainCards;

        private void Start()
        {
            SetBucketUp(saveState.State.boolVal);
        }

        protected override void OnPlayerInput()
        {
            if (!PlayingMessage)
            {
                if (saveState.State.boolVal)
                {
                    saveState.State.boolVal = false;
                    SetBucketUp(false);
                    AudioController.Instance.PlaySound2D("toneless_plonklow", MixerGroup.None, 0.35f);
                }
                else
                {
                    saveState.State.boolVal = true;
                    SetBucketUp(true);
                    AudioController.Instance.PlaySound2D("toneless_plonk", MixerGroup.None, 0.35f);

                    // With three lines, raises at intVal 0, 1 and 2 show a message; from intVal 3
                    // on, AtEndOfEvents is true and the bucket just rises with the plonk sound.
                    if (!AtEndOfEvents())
                    {
                        base.OnPlayerInput();
                    }
                }
            }
        }

        protected override void OnPreMessage()
        {
            // The shared textLines are rebuilt each time, so the message depends only on intVal:
            // the line at intVal, plus the epitaph pickup line when intVal is 0.
            textLines.Clear();
            textLines.Add(bucketUpLines[saveState.State.intVal]);

            if (saveState.State.intVal == 0)
            {
                textLines.Add(gainEpitaphPiece.GetTextBoxPickupLine());
            }
        }

        protected override void OnPostMessage()
        {
            switch (saveState.State.intVal)
            {
                case 0:
                    gainEpitaphPiece.GainPiece();
                    break;
                case 1:
                    gainCards.TriggerCardsSequence();
                    break;
            }

            saveState.State.intVal++;
        }

        private bool AtEndOfEvents()
        {
            return saveState.State.intVal > bucketUpLines.Count - 1;
        }

        private void SetBucketUp(bool bucketUp)
        {
            wellRenderer.sprite = bucketUp ? bucketUpSprite : bucketDownSprite;
        }
    }
}
