/*
 * Grants a card through the single-card gain UI with player movement disabled, then saves.
 * TriggerCardsSequence runs the coroutine on the shared CustomCoroutine instance rather than on
 * this component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


using DiskCardGame;

namespace GBC
{
    public class GainSingleCards : ManagedBehaviour
    {
        [SerializeField]
        private List<CardInfo> cards;

        [SerializeField]
        private bool adjustAudioVolume = true;

        public void TriggerCardsSequence()
        {
            CustomCoroutine.Instance.StartCoroutine(GainCardsSequence());
        }

        public IEnumerator GainCardsSequence()
        {
            Singleton<PlayerMovementController>.Instance.SetEnabled(false);

            // Only the first entry of cards is granted; an empty list throws here.
            yield return SingleCardGainUI.instance.GainCard(cards[0], adjustAudioVolume);

            Singleton<PlayerMovementController>.Instance.SetEnabled(true);

            SaveManager.SaveToFile();
        }
    }
}
