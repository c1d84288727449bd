/*
 * Plays 3D sounds set up in the inspector when an animation keyframe calls FireKeyframeEvent with
 * an entry's id, placing each sound at this object's position at the moment it fires.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Sounds fired by animation keyframes. FireKeyframeEvent plays the event with the given id at
    /// this object's position, unless Muted.
    /// </summary>
    public class AudioKeyframeEvents : ManagedBehaviour
    {
        [Serializable]
        public class KeyframeEvent
        {
            public void Play(Transform source)
            {
                AudioController.Instance.PlaySound3D(this.soundId, this.mixerGroup, source.position, this.volume);
            }

            public string id;

            public string soundId;

            public MixerGroup mixerGroup = MixerGroup.TableObjectsSFX;

            public float volume = 1f;
        }

        public bool Muted
        {
            get;
            set;
        }

        public void FireKeyframeEvent(string eventId)
        {
            // Muting drops events outright; nothing is queued for later.
            if (this.Muted)
            {
                return;
            }
            // Find yields the first entry with a matching id, so later duplicates never play; an
            // unknown id gives null and no sound.
            AudioKeyframeEvents.KeyframeEvent keyframeEvent = this.events.Find((AudioKeyframeEvents.KeyframeEvent x) => x.id == eventId);
            if (keyframeEvent != null)
            {
                keyframeEvent.Play(base.transform);
            }
        }

        [SerializeField]
        private List<AudioKeyframeEvents.KeyframeEvent> events = new List<AudioKeyframeEvents.KeyframeEvent>();
    }
}
