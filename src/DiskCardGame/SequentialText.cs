/*
 * Types a message into a TextMeshPro one character at a time. The box is first filled with a
 * transparent copy of each visible character. The coroutine then walks the raw message, handing
 * bracketed codes to ConsumeCode and swapping the first hidden character for a coloured visible
 * one before waiting a per-character delay. Codes change colour, size, speed and voice pitch or
 * raise events for subscribers, and SkipToEnd collapses every remaining wait.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using System.Collections;

namespace DiskCardGame;

public class SequentialText : ManagedBehaviour
{
	public bool PlayingMessage { get; private set; }

	public bool EndOfVisibleCharacters { get; private set; }

	public event Action<float> Shake;

	public event Action<string> Animation;

	public event Action CompletedLine;

	public event Action ForceEndLine;

	public event Action<Emotion> EmotionChange;

	public event Action<string, int> DisplayCharacter;

	public float VoicePitchAdjust { get; private set; }

	private void Awake()
	{
		this.textMesh = base.GetComponent<TextMeshPro>();
		if (this.textMesh != null)
		{
			// Captured once so [size] codes and later messages can restore the serialized maximum
			// font size.
			this.defaultMaxSize = this.textMesh.fontSizeMax;
		}
		this.currentColor = this.defaultColor;
	}

	public void PlayMessage(string message)
	{
		this.SetToDefaults();
		// Styles are reset even when the text is inactive, in which case nothing plays and
		// PlayingMessage stays as it was.
		if (this.TextActive())
		{
			base.StartCoroutine(this.PlayMessageSequence(message));
		}
	}

	public void Clear()
	{
		// Stopping all coroutines ends any message midway, so CompletedLine does not fire for it.
		base.StopAllCoroutines();
		this.PlayingMessage = false;
		this.SetText("");
	}

	public void SkipToEnd()
	{
		this.skipToEnd = true;
	}

	public virtual void SetText(string text)
	{
		if (this.textMesh != null)
		{
			this.textMesh.text = text;
		}
	}

	protected virtual bool TextActive()
	{
		return this.textMesh != null && this.textMesh.gameObject.activeInHierarchy;
	}

	protected virtual string GetText()
	{
		return this.textMesh.text;
	}

	private void AppendText(string appendText)
	{
		this.SetText(this.GetText() + appendText);
	}

	private void SetToDefaults()
	{
		this.VoicePitchAdjust = 0f;
		this.currentColor = this.defaultColor;
		this.characterFrequency = 7.5f;
		if (this.textMesh != null)
		{
			this.textMesh.fontSizeMax = this.defaultMaxSize;
		}
		this.skipToEnd = false;
		// Listeners get Neutral at the start of each message, so an emotion from a previous line
		// does not carry over.
		Action<Emotion> emotionChange = this.EmotionChange;
		if (emotionChange == null)
		{
			return;
		}
		emotionChange(Emotion.Neutral);
	}

	private IEnumerator ConsumeCode(string code)
	{
		// "[end" must be tested before "[e", because the end code also starts with "[e" and would
		// otherwise be parsed as an emotion.
		if (code.StartsWith("[end"))
		{
			Action forceEndLine = this.ForceEndLine;
			if (forceEndLine != null)
			{
				forceEndLine();
			}
		}
		else if (code.StartsWith("[e"))
		{
			string stringValue = DialogueParser.GetStringValue(code, "e");
			// Enum.Parse throws if the value is not an Emotion name.
			Emotion emotion = (Emotion)Enum.Parse(typeof(Emotion), stringValue);
			Action<Emotion> emotionChange = this.EmotionChange;
			if (emotionChange != null)
			{
				emotionChange(emotion);
			}
		}
		else if (code.StartsWith("[w"))
		{
			float waitTimer = 0f;
			float waitLength = DialogueParser.GetFloatValue(code, "w");
			// A wait code pauses typing for its value in seconds, accumulated per frame, unless
			// SkipToEnd has been called.
			while (!this.skipToEnd && waitTimer < waitLength)
			{
				waitTimer += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
		}
		else if (code.StartsWith("[size"))
		{
			this.textMesh.fontSizeMax = DialogueParser.GetFloatValue(code, "size");
			// A size of 0 restores the default captured in Awake.
			if (this.textMesh.fontSizeMax == 0f)
			{
				this.textMesh.fontSizeMax = this.defaultMaxSize;
			}
		}
		else if (code.StartsWith("[t"))
		{
			this.characterFrequency = DialogueParser.GetFloatValue(code, "t");
			// A value of 0 restores the default of 7.5.
			if (this.characterFrequency == 0f)
			{
				this.characterFrequency = 7.5f;
			}
		}
		else if (code.StartsWith("[c"))
		{
			this.currentColor = DialogueParser.GetColorFromCode(code, this.defaultColor);
		}
		else if (code.StartsWith("[leshy:"))
		{
			string text = DialogueParser.GetStringValue(code, "leshy");
			// Started on TextDisplayer and not awaited, so typing continues while that text shows
			// for 3 s.
			Singleton<TextDisplayer>.Instance.StartCoroutine(Singleton<TextDisplayer>.Instance.ShowThenClear(text, 3f, 0f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null));
		}
		else if (code.StartsWith("[shake:"))
		{
			float shakeAmount = DialogueParser.GetFloatValue(code, "shake");
			Action<float> shake = this.Shake;
			if (shake != null)
			{
				shake(shakeAmount);
			}
		}
		else if (code.StartsWith("[anim:"))
		{
			string animationName = DialogueParser.GetStringValue(code, "anim");
			Action<string> animation = this.Animation;
			if (animation != null)
			{
				animation(animationName);
			}
		}
		else if (code.StartsWith("[p"))
		{
			this.VoicePitchAdjust = DialogueParser.GetFloatValue(code, "p");
		}
		// Codes matching none of the prefixes are skipped without effect.
		yield break;
	}

	private void FillTextBoxWithHiddenChars(string message)
	{
		for (int i = 0; i < message.Length; i++)
		{
			this.AppendText(GameColors.ColorCharacter(message[i], new Color(0f, 0f, 0f, 0f)));
		}
	}

	private int RemoveFirstHiddenChar()
	{
		// Removes 26 characters: the 17-character tag searched for plus 9 more, which must match
		// the length of one hidden character written by FillTextBoxWithHiddenChars.
		int index = this.GetText().IndexOf("<color=#00000000>");
		this.SetText(this.GetText().Remove(index, 26));
		return index;
	}

	private IEnumerator PlayMessageSequence(string message)
	{
		this.PlayingMessage = true;
		this.EndOfVisibleCharacters = false;
		this.SetText("");
		string unformattedMessage = DialogueParser.GetUnformattedMessage(message, "[", "]");
		string shownUnformatted = "";
		// Placeholders come from the unformatted message, so one is consumed for each non-code
		// character typed below.
		this.FillTextBoxWithHiddenChars(unformattedMessage);
		int index = 0;
		while (message.Length > index)
		{
			string dialogueCode = DialogueParser.GetDialogueCode(message, index);
			if (!string.IsNullOrEmpty(dialogueCode))
			{
				index += dialogueCode.Length;
				yield return this.ConsumeCode(dialogueCode);
			}
			else
			{
				// Spaces are typed but raise no DisplayCharacter event.
				if (message[index] != ' ' && this.DisplayCharacter != null)
				{
					this.DisplayCharacter(message, index);
				}
				shownUnformatted += message[index].ToString();
				if (unformattedMessage == shownUnformatted)
				{
					this.EndOfVisibleCharacters = true;
				}
				int hiddenIndex = this.RemoveFirstHiddenChar();
				string text = GameColors.ColorCharacter(message[index], this.currentColor);
				this.SetText(this.GetText().Insert(hiddenIndex, text));
				index++;
				// Example: the default 7.5 with a DialogueTextSpeed of 1 gives 0.075 s per
				// character; a speed of 4 would give 0.3, which is clamped to 0.2.
				float adjustedFrequency = Mathf.Clamp(this.characterFrequency * 0.01f * (float)GameOptions.DialogueTextSpeed, 0.01f, 0.2f);
				float waitTimer = 0f;
				while (!this.skipToEnd && waitTimer < adjustedFrequency)
				{
					waitTimer += Time.deltaTime;
					yield return new WaitForEndOfFrame();
				}
			}
		}
		Action completedLine = this.CompletedLine;
		if (completedLine != null)
		{
			completedLine();
		}
		this.PlayingMessage = false;
		yield break;
	}

	private Color currentColor = Color.black;

	[SerializeField]
	private Color defaultColor = Color.black;

	private TextMeshPro textMesh;

	private float characterFrequency;

	private bool skipToEnd;

	private float defaultMaxSize;

	private const float DEFAULT_FREQUENCY = 7.5f;
}
