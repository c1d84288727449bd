using UnityEngine;

/// <summary>
/// Optional settings for AudioController.PlaySound2D and PlaySound3D.
/// </summary>
public class AudioParams
{
    /// <summary>
    /// The pitch a sound plays at, fixed when the object is made.
    /// </summary>
    public class Pitch
    {
        public enum Variation
        {
            VerySmall,
            Small,
            Medium
        }

        public Pitch(float pitch)
        {
            this.pitch = pitch;
        }

        /// <summary>
        /// A random pitch between min and max.
        /// </summary>
        public Pitch(float minPitch, float maxPitch)
        {
            this.pitch = Random.Range(minPitch, maxPitch);
        }

        /// <summary>
        /// A random pitch around 1: within 0.05 for VerySmall, 0.1 for Small and 0.2 for Medium.
        /// </summary>
        public Pitch(AudioParams.Pitch.Variation variation)
        {
            float range = 0.2f;
            if (variation == AudioParams.Pitch.Variation.VerySmall)
            {
                range = 0.05f;
            }
            else if (variation == AudioParams.Pitch.Variation.Small)
            {
                range = 0.1f;
            }
            this.pitch = Random.Range(1f - range, 1f + range);
        }

        public float pitch;
    }

    /// <summary>
    /// Keeps a sound from playing again within minRepetitionFrequency seconds. Sounds with the
    /// same non-empty entrySuffix share one timer; otherwise the sound id is the key.
    /// </summary>
    public class Repetition
    {
        public Repetition(float minRepetitionFrequency, string entrySuffix = "")
        {
            this.minRepetitionFrequency = minRepetitionFrequency;
            this.entrySuffix = entrySuffix;
        }

        public float minRepetitionFrequency;

        public string entrySuffix;
    }

    /// <summary>
    /// useRandomClip picks one of the sound's numbered variants ("id#1", "id#2"...);
    /// uniquePitch picks a pitch other than the one the sound played at last time;
    /// randomizePlayhead starts at a random point of the clip; randomizePitch varies the pitch
    /// by up to 10%.
    /// </summary>
    public class Randomization
    {
        public Randomization(bool useRandomClip = false, bool uniquePitch = false, bool randomizePlayhead = false, bool randomizePitch = false)
        {
            this.useRandomClip = useRandomClip;
            this.uniquePitch = uniquePitch;
            this.randomizePlayhead = randomizePlayhead;
            this.randomizePitch = randomizePitch;
        }

        public bool useRandomClip;

        public bool uniquePitch;

        public bool randomizePlayhead;

        public bool randomizePitch;
    }
}
