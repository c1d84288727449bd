/*
 * Loop tracks and one-shot sounds are kept apart. Each of the LOOP_TRACKS track sources made in
 * Awake has a 0–1 volume in loopVolumes, which ApplyLoopVolume multiplies by the music tier. Each
 * one-shot is a Sound in sounds that keeps its unscaled volume and group, so the Update*Volume
 * methods can reapply the option tiers later. Every volume or mixer fade runs through
 * FadeSequence, with one coroutine remembered per track, source or parameter so that a new fade
 * stops the old one. Update advances each playing source's time itself and drops one-shots that
 * have stopped or been destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SonicBloom.Koreo;
using UnityEngine;

/// <summary>
/// Plays one-shot sounds and up to LOOP_TRACKS looping music tracks. Clips load from
/// Resources/Audio by sound id. Each one-shot gets its own root object, which is destroyed once
/// the sound has finished, so a caller can keep it across scene loads. Volumes follow the options
/// (sound, music and master tiers). Playback time of the sounds it plays is advanced here, in real
/// time, so a sound without looping stops at the end of its clip.
/// The controller is made on first use and kept across scene loads.
/// </summary>
public class AudioController : MonoBehaviour
{
    /// <summary>
    /// Reuses any AudioController already in a scene, or else creates one on a persistent object.
    /// AddComponent runs Awake, so the loop sources exist before the instance is returned.
    /// </summary>
    public static AudioController Instance
    {
        get
        {
            if (AudioController.instance == null)
            {
                AudioController.instance = UnityEngine.Object.FindObjectOfType<AudioController>();
                if (AudioController.instance == null)
                {
                    GameObject audioControllerObject = new GameObject("AudioController");
                    UnityEngine.Object.DontDestroyOnLoad(audioControllerObject);
                    AudioController.instance = audioControllerObject.AddComponent<AudioController>();
                }
            }
            return AudioController.instance;
        }
    }

    /// <summary>
    /// The source of loop track 0, the main music track.
    /// </summary>
    public AudioSource BaseLoopSource
    {
        get
        {
            return this.GetLoopSource(0);
        }
    }

    private float SFXVolume
    {
        get
        {
            return AudioController.VolumeForTier(GameOptions.Options.soundVolume);
        }
    }

    private float MusicVolume
    {
        get
        {
            return AudioController.VolumeForTier(GameOptions.Options.musicVolume);
        }
    }

    public static void UpdateMasterVolume()
    {
        AudioListener.volume = AudioController.VolumeForTier(GameOptions.Options.masterVolume);
    }

    /// <summary>
    /// Recomputes each live one-shot's volume as its stored unscaled volume times the current tier
    /// of its group.
    /// </summary>
    public void UpdateMasterSFXVolume()
    {
        foreach (AudioController.Sound sound in this.sounds)
        {
            if (sound.source != null)
            {
                sound.source.volume = sound.volume * this.GetGroupVolume(sound.group);
            }
        }
    }

    /// <summary>
    /// The one-shots are updated as well, because ExplorationBGM sounds such as a cross-fading old
    /// loop use the music tier.
    /// </summary>
    public void UpdateMasterBGMVolume()
    {
        for (int i = 0; i < LOOP_TRACKS; i++)
        {
            this.ApplyLoopVolume(i);
        }
        this.UpdateMasterSFXVolume();
    }

    public AudioSource PlaySound2D(string soundId, MixerGroup group = MixerGroup.None, float volume = 1f, float skipToTime = 0f, AudioParams.Pitch pitch = null, AudioParams.Repetition repetition = null, AudioParams.Randomization randomization = null, Transform parent = null, bool loop = false)
    {
        return this.PlaySound(soundId, group, Vector3.zero, volume, skipToTime, pitch, repetition, randomization, parent, loop);
    }

    public AudioSource PlaySound3D(string soundId, MixerGroup group, Vector3 position, float volume = 1f, float skipToTime = 0f, AudioParams.Pitch pitch = null, AudioParams.Repetition repetition = null, AudioParams.Randomization randomization = null, Transform parent = null, bool loop = false)
    {
        return this.PlaySound(soundId, group, position, volume, skipToTime, pitch, repetition, randomization, parent, loop);
    }

    /// <summary>
    /// Loads the clip with this sound id from Resources/Audio, or null when there is none (or no id).
    /// </summary>
    public AudioClip GetAudioClip(string soundId)
    {
        this.IndexClips();
        if (soundId == null)
        {
            return null;
        }
        // A clip that was not found is cached as null, so each later call for that id tries
        // Resources.Load again.
        if (!this.clips.TryGetValue(soundId, out AudioClip clip) || clip == null)
        {
            clip = Resources.Load<AudioClip>(AUDIO_PATH + soundId);
            this.clips[soundId] = clip;
        }
        return clip;
    }

    /// <summary>
    /// No range check: valid indexes are 0 to LOOP_TRACKS - 1.
    /// </summary>
    public AudioSource GetLoopSource(int loopIndex)
    {
        return this.loopSources[loopIndex];
    }

    /// <summary>
    /// Plays the loop on the given track from its start. loopPrevious sets whether the track
    /// loops (false plays it once). With startSilent the track starts at volume 0, otherwise at 1.
    /// </summary>
    public void SetLoopAndPlay(string loopId, int loopIndex = 0, bool loopPrevious = true, bool startSilent = false)
    {
        // A running fade is stopped first; otherwise its next step would overwrite the volume set
        // here.
        this.StopLoopFade(loopIndex);
        AudioSource source = this.loopSources[loopIndex];
        source.clip = this.GetAudioClip(loopId);
        source.loop = loopPrevious;
        // The time is reset before StartSource, because StartSource keeps whatever time the source
        // already has.
        source.time = 0f;
        this.loopVolumes[loopIndex] = startSilent ? 0f : 1f;
        this.ApplyLoopVolume(loopIndex);
        this.StartSource(source);
    }

    public void StopLoop(int loopIndex = 0)
    {
        this.StopLoopFade(loopIndex);
        this.loopSources[loopIndex].Stop();
        // Rewinding keeps a later StartSource from resuming mid-clip.
        this.loopSources[loopIndex].time = 0f;
    }

    public void StopAllLoops()
    {
        for (int i = 0; i < LOOP_TRACKS; i++)
        {
            this.StopLoop(i);
        }
    }

    public void SetLoopVolumeImmediate(float volume, int loopIndex = 0)
    {
        this.StopLoopFade(loopIndex);
        this.loopVolumes[loopIndex] = volume;
        this.ApplyLoopVolume(loopIndex);
    }

    public void SetLoopVolume(float volume, float duration, int loopIndex = 0, bool unscaledTime = false)
    {
        this.FadeLoop(loopIndex, volume, duration, unscaledTime, false);
    }

    /// <summary>
    /// Fades the given tracks (every track when none is given) to silence and then stops them.
    /// </summary>
    public void FadeOutLoop(float duration, params int[] loops)
    {
        // With no track given, all LOOP_TRACKS tracks fade out and stop; FadeInLoop instead
        // defaults to track 0 only.
        if (loops.Length == 0)
        {
            for (int i = 0; i < LOOP_TRACKS; i++)
            {
                this.FadeLoop(i, 0f, duration, false, true);
            }
            return;
        }
        foreach (int loopIndex in loops)
        {
            this.FadeLoop(loopIndex, 0f, duration, false, true);
        }
    }

    /// <summary>
    /// Fades the given tracks (track 0 when none is given) up to the volume.
    /// </summary>
    public void FadeInLoop(float duration, float volume, params int[] loops)
    {
        if (loops.Length == 0)
        {
            this.FadeLoop(0, volume, duration, false, false);
            return;
        }
        foreach (int loopIndex in loops)
        {
            this.FadeLoop(loopIndex, volume, duration, false, false);
        }
    }

    /// <summary>
    /// Track 0 changes to the loop, starting at timeNormalized of its length: the old clip fades
    /// out on a source of its own while the new one fades in to the volume. When the loop is
    /// already on track 0, only its volume fades.
    /// </summary>
    public void CrossFadeLoop(string loopId, float duration, float volume, float timeNormalized = 0f)
    {
        AudioSource source = this.BaseLoopSource;
        AudioClip clip = this.GetAudioClip(loopId);
        if (source.isPlaying && source.clip == clip)
        {
            this.SetLoopVolume(volume, duration, 0, false);
            return;
        }
        // The old clip continues on a temporary child source at its current time and volume. It is
        // registered in sounds, so Update advances its playback and pausing one-shots applies to
        // it.
        if (source.isPlaying && source.clip != null)
        {
            GameObject fadingObject = new GameObject("CrossFadeLoop");
            fadingObject.transform.SetParent(base.transform);
            AudioSource fadingSource = fadingObject.AddComponent<AudioSource>();
            fadingSource.clip = source.clip;
            fadingSource.loop = source.loop;
            fadingSource.pitch = source.pitch;
            fadingSource.time = source.time;
            fadingSource.volume = source.volume;
            this.StartSource(fadingSource);
            this.sounds.Add(new AudioController.Sound(fadingSource, MixerGroup.ExplorationBGM, this.loopVolumes[0]));
            this.FadeSourceVolume(fadingSource, 0f, duration, true);
        }
        this.StopLoopFade(0);
        source.clip = clip;
        source.loop = true;
        // Example: timeNormalized 0.5 on a 120 s clip starts at 60 s. Without a clip the time is 0
        // and StartSource plays nothing.
        source.time = (clip != null) ? (timeNormalized * clip.length) : 0f;
        // The new clip starts silent and fades up in unscaled time.
        this.loopVolumes[0] = 0f;
        this.ApplyLoopVolume(0);
        this.StartSource(source);
        this.FadeLoop(0, volume, duration, true, false);
    }

    public void SetLoopTimeNormalized(float normalizedTime, int loopIndex = 0)
    {
        AudioSource source = this.loopSources[loopIndex];
        if (source.clip != null)
        {
            source.time = normalizedTime * source.clip.length;
        }
    }

    /// <summary>
    /// Pausing stops the loop tracks where they are (isPlaying turns false); unpausing resumes
    /// the tracks that were playing.
    /// </summary>
    public void SetLoopPaused(bool paused)
    {
        // Repeated calls with the same state are ignored. A second pause would otherwise record
        // every track as not playing, and unpausing would resume nothing.
        if (paused == this.loopsPaused)
        {
            return;
        }
        this.loopsPaused = paused;
        for (int i = 0; i < LOOP_TRACKS; i++)
        {
            AudioSource source = this.loopSources[i];
            if (paused)
            {
                this.loopPlayingBeforePause[i] = source.isPlaying;
                this.PauseSource(source);
            }
            else if (this.loopPlayingBeforePause[i])
            {
                this.StartSource(source);
            }
        }
    }

    /// <summary>
    /// The same as SetLoopPaused, for the one-shot sounds.
    /// </summary>
    public void SetAllSoundsPaused(bool paused)
    {
        if (paused == this.soundsPaused)
        {
            return;
        }
        this.soundsPaused = paused;
        foreach (AudioController.Sound sound in this.sounds)
        {
            if (sound.source == null)
            {
                continue;
            }
            if (paused)
            {
                sound.playingBeforePause = sound.source.isPlaying;
                this.PauseSource(sound.source);
            }
            else if (sound.playingBeforePause)
            {
                this.StartSource(sound.source);
            }
        }
    }

    public void FadeSourceVolume(AudioSource source, float volume, float duration, bool unscaledTime = false)
    {
        // Only one fade per source runs at a time; the new fade starts from the source's current
        // volume, so it continues smoothly from where the old one stopped.
        if (this.sourceFades.TryGetValue(source, out Coroutine running) && running != null)
        {
            base.StopCoroutine(running);
        }
        this.sourceFades[source] = base.StartCoroutine(this.FadeSequence(source.volume, volume, duration, unscaledTime, delegate (float value)
        {
            // The source may be destroyed during the fade, so each step checks it first.
            if (source != null)
            {
                source.volume = value;
            }
        }, delegate
        {
            this.sourceFades.Remove(source);
        }));
    }

    /// <summary>
    /// Fades a parameter of the music mixer (such as "BGMLowpassFreq") to the value, in real
    /// time. The mixer values are held here.
    /// </summary>
    public void FadeBGMMixerParam(string parameter, float value, float duration)
    {
        // The first fade of a parameter starts at its target value, so it holds that value for the
        // duration instead of moving.
        if (!this.bgmMixerParams.TryGetValue(parameter, out float current))
        {
            current = value;
        }
        if (this.mixerFades.TryGetValue(parameter, out Coroutine running) && running != null)
        {
            base.StopCoroutine(running);
        }
        this.mixerFades[parameter] = base.StartCoroutine(this.FadeSequence(current, value, duration, true, delegate (float v)
        {
            this.bgmMixerParams[parameter] = v;
        }, delegate
        {
            this.mixerFades.Remove(parameter);
        }));
    }

    /// <summary>
    /// Registers the callback for the music events of the loop now on track 0.
    /// </summary>
    public void SubscribeToMusicEvent(KoreographyEventCallback callback)
    {
        // Events are registered under the clip's name. UnSubscribeToMusicEvent must be given that
        // same name to undo it.
        AudioClip clip = this.BaseLoopSource.clip;
        if (clip != null)
        {
            Koreographer.Instance.RegisterForEvents(clip.name, callback);
        }
    }

    public void UnSubscribeToMusicEvent(string loopId, KoreographyEventCallback callback)
    {
        Koreographer.Instance.UnregisterForEvents(loopId, callback);
    }

    /// <summary>
    /// Creates the LOOP_TRACKS child sources, looping by default, that every loop method indexes by
    /// track.
    /// </summary>
    private void Awake()
    {
        for (int i = 0; i < LOOP_TRACKS; i++)
        {
            GameObject loopObject = new GameObject("Loop" + i);
            loopObject.transform.SetParent(base.transform);
            AudioSource source = loopObject.AddComponent<AudioSource>();
            source.loop = true;
            this.loopSources[i] = source;
        }
    }

    /// <summary>
    /// Uses real time, so playback continues when timeScale is 0. Sources destroyed elsewhere are
    /// dropped before advancing, which keeps the isPlaying check below from touching a null source.
    /// FindAll returns a copy, so removing from sounds inside the loop is allowed.
    /// </summary>
    private void Update()
    {
        float deltaTime = Time.unscaledDeltaTime;
        if (!this.loopsPaused)
        {
            foreach (AudioSource source in this.loopSources)
            {
                AudioController.AdvancePlayback(source, deltaTime);
            }
        }
        this.sounds.RemoveAll((AudioController.Sound x) => x.source == null);
        if (!this.soundsPaused)
        {
            foreach (AudioController.Sound sound in this.sounds)
            {
                AudioController.AdvancePlayback(sound.source, deltaTime);
            }
            foreach (AudioController.Sound sound in this.sounds.FindAll((AudioController.Sound x) => !x.source.isPlaying))
            {
                this.sounds.Remove(sound);
                UnityEngine.Object.Destroy(sound.source.gameObject);
            }
        }
    }

    private AudioSource PlaySound(string soundId, MixerGroup group, Vector3 position, float volume, float skipToTime, AudioParams.Pitch pitch, AudioParams.Repetition repetition, AudioParams.Randomization randomization, Transform parent, bool loop)
    {
        if (repetition != null)
        {
            // A non-empty entrySuffix is used as the throttle key in place of the sound id, so
            // several ids can share one throttle.
            string key = string.IsNullOrEmpty(repetition.entrySuffix) ? soundId : repetition.entrySuffix;
            // Example: with minRepetitionFrequency 0.1, a second call 0.05 s after a played one
            // returns null and creates nothing. Only plays that go ahead update the stored time.
            if (this.lastPlayTimes.TryGetValue(key, out float lastPlayTime) && Time.unscaledTime - lastPlayTime < repetition.minRepetitionFrequency)
            {
                return null;
            }
            this.lastPlayTimes[key] = Time.unscaledTime;
        }
        AudioClip clip = (randomization != null && randomization.useRandomClip) ? this.GetRandomVariant(soundId) : this.GetAudioClip(soundId);
        GameObject soundObject = new GameObject("Sound_" + soundId);
        if (parent != null)
        {
            soundObject.transform.SetParent(parent);
        }
        soundObject.transform.position = position;
        AudioSource source = soundObject.AddComponent<AudioSource>();
        source.clip = clip;
        source.loop = loop;
        // The source gets the volume scaled by its group's tier, while Sound keeps the unscaled
        // volume so the scaling can be redone when the options change.
        source.volume = volume * this.GetGroupVolume(group);
        source.pitch = (pitch != null) ? pitch.pitch : 1f;
        source.time = skipToTime;
        if (randomization != null)
        {
            this.ApplyRandomization(soundId, source, randomization);
        }
        this.StartSource(source);
        AudioController.Sound sound = new AudioController.Sound(source, group, volume);
        // A sound started during a pause is stopped at once but marked as playing, so unpausing
        // starts it.
        if (this.soundsPaused)
        {
            sound.playingBeforePause = source.isPlaying;
            this.PauseSource(source);
        }
        this.sounds.Add(sound);
        return source;
    }

    private void ApplyRandomization(string soundId, AudioSource source, AudioParams.Randomization randomization)
    {
        if (randomization.randomizePitch)
        {
            // Scales pitch by a random factor between 0.9 and 1.1.
            source.pitch *= UnityEngine.Random.Range(0.9f, 1.1f);
        }
        if (randomization.uniquePitch)
        {
            this.lastPitchSteps.TryGetValue(soundId, out int lastStep);
            // The integer Range gives -2 to 1, and the bump skips the last step. With last step 0,
            // draws -2 and -1 stay as they are while 0 becomes 1 and 1 becomes 2. The result is a
            // step from -2 to 2 that never repeats the previous one, giving a pitch factor between
            // 0.9 and 1.1.
            int step = UnityEngine.Random.Range(-2, 2);
            if (step >= lastStep)
            {
                step++;
            }
            this.lastPitchSteps[soundId] = step;
            source.pitch *= 1f + step * UNIQUE_PITCH_STEP;
        }
        if (randomization.randomizePlayhead && source.clip != null)
        {
            // Starts playback at a random point within the clip.
            source.time = UnityEngine.Random.Range(0f, source.clip.length);
        }
    }

    /// <summary>
    /// One of the clips named "id#1", "id#2"... at random, or the clip named id when there are no
    /// numbered ones.
    /// </summary>
    private AudioClip GetRandomVariant(string soundId)
    {
        this.IndexClips();
        List<AudioClip> variants = new List<AudioClip>();
        foreach (KeyValuePair<string, AudioClip> entry in this.clips)
        {
            // For "hit", keys such as "hit#1" and "hit#2" match; only clips already in clips are
            // considered.
            if (entry.Value != null && entry.Key.StartsWith(soundId + "#"))
            {
                variants.Add(entry.Value);
            }
        }
        if (variants.Count == 0)
        {
            return this.GetAudioClip(soundId);
        }
        return variants[UnityEngine.Random.Range(0, variants.Count)];
    }

    /// <summary>
    /// Loads every clip under Resources/Audio once and keys each by its clip name. When names
    /// repeat, the first clip kept wins, and entries already cached are not replaced.
    /// </summary>
    private void IndexClips()
    {
        if (this.clipsIndexed)
        {
            return;
        }
        this.clipsIndexed = true;
        foreach (AudioClip clip in Resources.LoadAll<AudioClip>(AUDIO_FOLDER))
        {
            if (clip != null && !this.clips.ContainsKey(clip.name))
            {
                this.clips[clip.name] = clip;
            }
        }
    }

    private void FadeLoop(int loopIndex, float volume, float duration, bool unscaledTime, bool stopAfterFade)
    {
        this.StopLoopFade(loopIndex);
        // The fade starts from the track's stored 0–1 volume. Each step goes through
        // ApplyLoopVolume, so the music tier still applies while the fade runs.
        this.loopFades[loopIndex] = base.StartCoroutine(this.FadeSequence(this.loopVolumes[loopIndex], volume, duration, unscaledTime, delegate (float value)
        {
            this.loopVolumes[loopIndex] = value;
            this.ApplyLoopVolume(loopIndex);
        }, delegate
        {
            this.loopFades[loopIndex] = null;
            if (stopAfterFade)
            {
                this.loopSources[loopIndex].Stop();
            }
        }));
    }

    private void StopLoopFade(int loopIndex)
    {
        if (this.loopFades[loopIndex] != null)
        {
            base.StopCoroutine(this.loopFades[loopIndex]);
            this.loopFades[loopIndex] = null;
        }
    }

    private IEnumerator FadeSequence(float from, float to, float duration, bool unscaledTime, Action<float> setValue, Action onComplete)
    {
        float elapsed = 0f;
        // The first step comes a frame later. Example: with a duration of 2 s and half-second
        // frames, the value is 25% of the way after one frame. Lerp clamps, so a late frame cannot
        // overshoot. With a duration of 0 or less, the value is set to the target and onComplete
        // runs during the StartCoroutine call itself.
        while (elapsed < duration)
        {
            yield return null;
            elapsed += unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
            setValue(Mathf.Lerp(from, to, elapsed / duration));
        }
        setValue(to);
        onComplete();
        yield break;
    }

    private void ApplyLoopVolume(int loopIndex)
    {
        this.loopSources[loopIndex].volume = this.loopVolumes[loopIndex] * this.MusicVolume;
    }

    private float GetGroupVolume(MixerGroup group)
    {
        // Only ExplorationBGM follows the music tier; every other group, None included, follows
        // the sound tier.
        return (group == MixerGroup.ExplorationBGM) ? this.MusicVolume : this.SFXVolume;
    }

    /// <summary>
    /// Plays from the source's current time. A source without a clip does not play.
    /// </summary>
    private void StartSource(AudioSource source)
    {
        if (source.clip != null)
        {
            // The time set beforehand is put back after Play, so callers position the playhead
            // first and Play resumes from there.
            float time = source.time;
            source.Play();
            source.time = time;
        }
    }

    private void PauseSource(AudioSource source)
    {
        // Stop is used as a pause: the time is kept so that StartSource resumes from the same
        // point.
        float time = source.time;
        source.Stop();
        source.time = time;
    }

    private static void AdvancePlayback(AudioSource source, float deltaTime)
    {
        if (source == null || !source.isPlaying || source.clip == null)
        {
            return;
        }
        float length = source.clip.length;
        // Example: length 10, time 9.8, delta 0.5 and pitch 1 give 10.3, which wraps to 0.3 when
        // looping. Without looping the source stops and rewinds to 0. A zero-length looping clip
        // stays at 0.
        float time = source.time + deltaTime * Mathf.Abs(source.pitch);
        if (time >= length)
        {
            if (source.loop)
            {
                time = (length > 0f) ? (time % length) : 0f;
            }
            else
            {
                source.Stop();
                time = 0f;
            }
        }
        source.time = time;
    }

    private static float VolumeForTier(int tier)
    {
        // Half the maximum tier gives 0.5; tiers outside the range are clamped to 0 or 1.
        return Mathf.Clamp01((float)tier / (float)GameOptions.MAX_VOLUME_TIER);
    }

    private class Sound
    {
        public Sound(AudioSource source, MixerGroup group, float volume)
        {
            this.source = source;
            this.group = group;
            this.volume = volume;
        }

        public AudioSource source;

        public MixerGroup group;

        /// <summary>
        /// The volume before the group tier is applied.
        /// </summary>
        public float volume;

        /// <summary>
        /// Whether the source was playing when one-shots were paused; unpausing restarts only
        /// those.
        /// </summary>
        public bool playingBeforePause;
    }

    private const int LOOP_TRACKS = 5;

    private const string AUDIO_FOLDER = "Audio";

    private const string AUDIO_PATH = "Audio/";

    private const float UNIQUE_PITCH_STEP = 0.05f;

    private static AudioController instance;

    private readonly AudioSource[] loopSources = new AudioSource[LOOP_TRACKS];

    private readonly float[] loopVolumes = new float[LOOP_TRACKS];

    private readonly Coroutine[] loopFades = new Coroutine[LOOP_TRACKS];

    private readonly bool[] loopPlayingBeforePause = new bool[LOOP_TRACKS];

    private readonly List<AudioController.Sound> sounds = new List<AudioController.Sound>();

    /// <summary>
    /// Clips keyed by sound id or clip name; null entries mark failed loads.
    /// </summary>
    private readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

    /// <summary>
    /// Unscaled time of the last allowed play for each throttle key.
    /// </summary>
    private readonly Dictionary<string, float> lastPlayTimes = new Dictionary<string, float>();

    /// <summary>
    /// Last pitch step used per sound id, which stops uniquePitch from repeating a step twice in a
    /// row.
    /// </summary>
    private readonly Dictionary<string, int> lastPitchSteps = new Dictionary<string, int>();

    private readonly Dictionary<AudioSource, Coroutine> sourceFades = new Dictionary<AudioSource, Coroutine>();

    private readonly Dictionary<string, Coroutine> mixerFades = new Dictionary<string, Coroutine>();

    /// <summary>
    /// Current value of each BGM mixer parameter, as set by its last fade step.
    /// </summary>
    private readonly Dictionary<string, float> bgmMixerParams = new Dictionary<string, float>();

    private bool clipsIndexed;

    private bool loopsPaused;

    private bool soundsPaused;
}
