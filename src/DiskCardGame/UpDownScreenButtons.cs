/*
 * An up/down pair of screen buttons that steps an integer between minValue and maxValue and
 * reports each change through ValueChanged. Both buttons share the same hover and select handlers,
 * which tell the two apart by comparing the sender with upButton. The handlers color the matching
 * sprite and play sounds at the buttons' parent.
 */
using System;
using UnityEngine;

namespace DiskCardGame;

public class UpDownScreenButtons : ManagedBehaviour
{
	public Action<int> ValueChanged;

	[SerializeField]
	private int startValue;

	[SerializeField]
	private int minValue;

	[SerializeField]
	private int maxValue;

	[SerializeField]
	private bool wrapValue;

	[SerializeField]
	private Color defaultColor;

	[SerializeField]
	private Color highlightedColor;

	[Header("Refs")]
	[SerializeField]
	private GenericMainInputInteractable upButton;

	[SerializeField]
	private GenericMainInputInteractable downButton;

	[SerializeField]
	private SpriteRenderer upSprite;

	[SerializeField]
	private SpriteRenderer downSprite;

	/// <summary>
	/// Value starts at startValue in Start without clamping and without firing ValueChanged.
	/// </summary>
	public int Value { get; private set; }

	private void Start()
	{
		Value = startValue;
		upButton.CursorEntered += delegate(MainInputInteractable i)
		{
			OnCursorEnteredButton((i == upButton) ? upSprite : downSprite);
		};
		upButton.CursorExited += delegate(MainInputInteractable i)
		{
			OnCursorExitedButton((i == upButton) ? upSprite : downSprite);
		};
		upButton.CursorSelectEnded += delegate(MainInputInteractable i)
		{
			OnCursorSelectedButton(i as GenericMainInputInteractable);
		};
		downButton.CursorEntered += delegate(MainInputInteractable i)
		{
			OnCursorEnteredButton((i == upButton) ? upSprite : downSprite);
		};
		downButton.CursorExited += delegate(MainInputInteractable i)
		{
			OnCursorExitedButton((i == upButton) ? upSprite : downSprite);
		};
		downButton.CursorSelectEnded += delegate(MainInputInteractable i)
		{
			OnCursorSelectedButton(i as GenericMainInputInteractable);
		};
	}

	/// <summary>
	/// Clamps to the range and always fires ValueChanged, even if the value did not change; it
	/// never wraps.
	/// </summary>
	public void SetValue(int value)
	{
		Value = Mathf.Clamp(value, minValue, maxValue);
		ValueChanged?.Invoke(Value);
	}

	private void OnCursorEnteredButton(SpriteRenderer sr)
	{
		AudioController.Instance.PlaySound3D("holomap_node_mouseover", MixerGroup.TableObjectsSFX, upButton.transform.parent.position, 0.2f);
		sr.color = highlightedColor;
	}

	private void OnCursorExitedButton(SpriteRenderer sr)
	{
		sr.color = defaultColor;
	}

	/// <summary>
	/// Steps by one and handles overflow. Example with min 0, max 3: up from 3 gives 4, which
	/// becomes 0 if wrapValue is set or stays 3 if not. Down from 0 gives 3 or 0 the same way.
	/// ValueChanged fires even when the clamp leaves the value unchanged.
	/// </summary>
	private void OnCursorSelectedButton(GenericMainInputInteractable button)
	{
		if (button == upButton)
		{
			Value++;
			if (Value > maxValue)
			{
				Value = ((wrapValue == true) ? minValue : maxValue);
			}
		}
		else
		{
			Value--;
			if (Value < minValue)
			{
				Value = ((wrapValue == true) ? maxValue : minValue);
			}
		}
		// Without wrapping, pitch rises with the value: 0.8 + Value × 0.05, so Value 4 plays at
		// 1.0 and Value 0 at 0.8. Wrapping ranges use a small random pitch variation instead.
		AudioParams.Pitch pitch = ((!wrapValue) ? new AudioParams.Pitch(0.8f + (float)Value * 0.05f) : new AudioParams.Pitch(AudioParams.Pitch.Variation.VerySmall));
		AudioController.Instance.PlaySound3D("holomap_change_areas", MixerGroup.TableObjectsSFX, upButton.transform.parent.position, 0.5f, 0f, pitch);
		ValueChanged?.Invoke(Value);
	}
}
