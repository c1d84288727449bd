/*
 * Opens each configured card pack in list order through the pack-opening UI while player movement
 * is disabled, then saves if saveAfter is set. TriggerPacksSequence starts the coroutine on this
 * component, and other coroutines can also yield OpenPacksSequence directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


using DiskCardGame;

namespace GBC
{
    public class GainCardPacks : ManagedBehaviour
    {
        [SerializeField]
        private List<CardTemple> packTypes;

        [SerializeField]
        private bool saveAfter = true;

        public void TriggerPacksSequence()
        {
            StartCoroutine(OpenPacksSequence());
        }

        public IEnumerator OpenPacksSequence()
        {
            Singleton<PlayerMovementController>.Instance.SetEnabled(false);

            foreach (var packType in packTypes)
            {
                // Each pack waits for the previous pack's UI to finish.
                yield return PackOpeningUI.instance.OpenPack(packType);
            }

            Singleton<PlayerMovementController>.Instance.SetEnabled(true);

            if (saveAfter)
            {
                SaveManager.SaveToFile();
            }
        }
    }
}
