/*
 * Base for objects that react to Koreographer events from one background track, named by BGMId.
 * Start waits until the base loop clip's name matches BGMId before subscribing, and OnDisable
 * unsubscribes by that id. Events with a text payload are trimmed of trailing spaces and passed to
 * the virtual OnMusicEvent(string) that subclasses override.
 */
using DiskCardGame;
using SonicBloom.Koreo;
using System;
using System.Collections;
using UnityEngine;

namespace GBC
{
    public abstract class GBCMusicEvents : ManagedBehaviour
    {
        protected abstract string BGMId { get; }

        protected virtual void Start()
        {
            StartCoroutine(WaitThenSubscribe());
        }

        private void OnDisable()
        {
            AudioController.Instance.UnSubscribeToMusicEvent(BGMId, OnMusicEvent);
        }

        public virtual void OnBeat() { }

        public virtual void OnMusicEvent(string eventId) { }

        private IEnumerator WaitThenSubscribe()
        {
            // Checked every frame; if the matching track never becomes the base loop clip, the
            // subscription never happens.
            yield return new WaitUntil(() => AudioController.Instance.BaseLoopSource.clip.name == BGMId);

            AudioController.Instance.SubscribeToMusicEvent(OnMusicEvent);
        }

        private void OnMusicEvent(KoreographyEvent e)
        {
            // ignore other custom events, GBC events are text-payload only
            if (e.HasTextPayload())
            {
                OnMusicEvent(e.GetTextValue().TrimEnd(' '));
            }
        }
    }
}
