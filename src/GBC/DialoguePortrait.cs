/*
 * Shows a dialogue character's portrait, fading it in and out through an Animator and swapping its
 * sprite to match an emotion chosen from a serialized list.
 */
using System;
using System.Collections.Generic;
using DiskCardGame;
using Sirenix.OdinInspector;
using UnityEngine;

namespace GBC
{
	public class DialoguePortrait : ManagedBehaviour
	{
		public DialogueSpeaker.Character CharacterId {
			get {
				return this.characterId;
			}
		}

		public void Enter()
		{
			// Activated first because an Animator on an inactive object does not run; the fade-in
			// then restarts from its first frame at 1.5x speed.
			base.gameObject.SetActive(true);
			this.fadeAnim.speed = 1.5f;
			this.fadeAnim.Play("fade_in", 0, 0f);
		}

		public void Exit()
		{
			// Fades out faster than Enter fades in; the object is left active here.
			this.fadeAnim.speed = 4f;
			this.fadeAnim.Play("fade_out", 0, 0f);
		}

		public void SetEmotion(Emotion emotion)
		{
			if (this.emotionSprites != null) {
				// The first entry with a matching emotion wins; with no list or no match the
				// current sprite is kept.
				DialoguePortrait.EmotionSprite emotionSprite = this.emotionSprites.Find((DialoguePortrait.EmotionSprite x) => x.emotion == emotion);
				if (emotionSprite != null) {
					this.SetSprite(emotionSprite.sprite);
				}
			}
		}

		private void SetSprite(Sprite sprite)
		{
			if (this.separateFaceSprite) {
				this.faceRenderer.sprite = sprite;
			} else {
				// Without a separate face, the main and fade renderers get the same sprite so the
				// fade layer matches the portrait.
				this.mainRenderer.sprite = (this.fadeRenderer.sprite = sprite);
			}
		}

		[SerializeField]
		private DialogueSpeaker.Character characterId;

		[Header("References")]
		[SerializeField]
		private Animator fadeAnim;

		[SerializeField]
		private SpriteRenderer mainRenderer;

		[SerializeField]
		private SpriteRenderer fadeRenderer;

		[SerializeField]
		private bool separateFaceSprite;

		[ShowIf("separateFaceSprite", true)]
		[SerializeField]
		private SpriteRenderer faceRenderer;

		[Header("Emotions")]
		[SerializeField]
		private List<DialoguePortrait.EmotionSprite> emotionSprites;

		[Serializable]
		public class EmotionSprite
		{
			public Emotion emotion;

			public Sprite sprite;
		}
	}
}
