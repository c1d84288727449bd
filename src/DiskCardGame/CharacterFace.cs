/*
 * Animates a speaking character's face. SetEmotion looks up the sprite set for an emotion and
 * pushes its sprites to the eyes, mouth and face renderer. SpeakSyllable plays a 3D voice blip per
 * syllable with a slightly random pitch and a lilt that climbs near question marks, and flaps the
 * mouth at most once per 0.05 s.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public class CharacterFace : ManagedBehaviour
{
	public Animator Anim
	{
		get
		{
			return this.anim;
		}
	}

	public CharacterEyes Eyes
	{
		get
		{
			return this.eyes;
		}
	}

	public CharacterMouth Mouth
	{
		get
		{
			return this.mouth;
		}
	}

	private void Start()
	{
		this.SetEmotion(Emotion.Neutral);
	}

	public void SpeakSyllable(Transform source, string message, int index)
	{
		this.HandleVoiceLilt(message, index);
		// Random.Range with ints excludes 105, so the factor spans 0.95 to 1.04; for example, a
		// roll of 100 with voiceSoundPitch 1 and lilt 0.07 gives 1.07.
		float pitch = (float)UnityEngine.Random.Range(95, 105) * 0.01f * this.voiceSoundPitch + this.voiceLiltPitch;
		AudioSource audioSource = AudioController.Instance.PlaySound3D(this.voiceSoundId, MixerGroup.CardVoiceSFX, source.position, 1f, 0f, new AudioParams.Pitch(pitch), new AudioParams.Repetition(0.075f, ""), null, null, false);
		if (audioSource != null)
		{
			audioSource.dopplerLevel = 0f;
		}
		if (Time.time > this.MIN_MOUTH_CHANGE_FREQ + this.lastMouthChangeTime)
		{
			this.mouth.ToggleMouthOpen();
			this.lastMouthChangeTime = Time.time;
		}
	}

	private void HandleVoiceLilt(string message, int index)
	{
		// A null or empty message leaves the lilt unchanged.
		if (!string.IsNullOrEmpty(message))
		{
			bool questionMarkNear = false;
			// Looks at the current character and the next one; each syllable with a '?' there adds
			// 0.035, so in "why?" the 'y' and the '?' raise the lilt to 0.07, and any other
			// syllable resets it.
			for (int i = index; i < index + 2; i++)
			{
				if (message.Length > i && message[i] == '?')
				{
					questionMarkNear = true;
				}
			}
			if (questionMarkNear)
			{
				this.voiceLiltPitch += 0.035f;
				return;
			}
			this.voiceLiltPitch = 0f;
		}
	}

	public void SetEmotion(Emotion emotion)
	{
		if (this.currentEmotion != emotion)
		{
			// The emotion is recorded before the lookup, so a missing entry falls back to the
			// first list entry and a repeat call with the same emotion does nothing; with an empty
			// list no sprites change.
			this.currentEmotion = emotion;
			CharacterFace.EmotionSprites emotionSprites = this.emotionSprites.Find((CharacterFace.EmotionSprites x) => x.emotion == emotion);
			if (emotionSprites != null)
			{
				this.SetFaceSprites(emotionSprites);
				return;
			}
			if (this.emotionSprites.Count > 0)
			{
				this.SetFaceSprites(this.emotionSprites[0]);
			}
		}
	}

	private void SetFaceSprites(CharacterFace.EmotionSprites emote)
	{
		if (this.eyes != null)
		{
			this.eyes.EyesOpenSprite = emote.eyesOpen;
			this.eyes.EyesClosedSprite = emote.eyesClosed;
			this.eyes.EyesOpenEmissionSprite = emote.eyesOpenEmission;
			this.eyes.EyesClosedEmissionSprite = emote.eyesClosedEmission;
			// Reopens the eyes and re-enables blinking with the new sprites.
			this.eyes.SetEyesClosed(false);
		}
		if (this.mouth != null)
		{
			this.mouth.MouthOpenSprite = emote.mouthOpen;
			this.mouth.MouthClosedSprite = emote.mouthClosed;
			this.mouth.ToggleMouthOpen();
			this.mouth.ToggleMouthOpen();
		}
		if (this.face != null)
		{
			this.face.sprite = emote.face;
		}
	}

	[SerializeField]
	private Animator anim;

	[SerializeField]
	private CharacterEyes eyes;

	[SerializeField]
	private CharacterMouth mouth;

	[SerializeField]
	private SpriteRenderer face;

	[SerializeField]
	private List<CharacterFace.EmotionSprites> emotionSprites;

	private Emotion currentEmotion = Emotion.None;

	[SerializeField]
	private string voiceSoundId;

	[SerializeField]
	private float voiceSoundPitch = 1f;

	private float voiceLiltPitch;

	private float lastMouthChangeTime;

	private float MIN_MOUTH_CHANGE_FREQ = 0.05f;

	[Serializable]
	public class EmotionSprites
	{
		public Emotion emotion;

		public Sprite face;

		public Sprite eyesOpen;

		public Sprite eyesClosed;

		public Sprite eyesOpenEmission;

		public Sprite eyesClosedEmission;

		public Sprite mouthOpen;

		public Sprite mouthClosed;
	}
}
