/*
 * One slider in a slider puzzle, which cycles an icon through a sprite list with left and right
 * buttons and stores its position at sliderIndex in a shared save state. A press plays a slide
 * animation and disables the buttons. An animation event at the midpoint steps the position,
 * re-enables the buttons and raises sliderChanged. CurrentSaveState must be set before OnShown or
 * any slide, since both read it.
 */
using System;
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;

namespace GBC;

public class SliderButtonsUI : MainInputInteractable
{
    public Action sliderChanged;

    [SerializeField]
    private int sliderIndex;

    [SerializeField]
    protected MainInputInteractable leftButton;

    [SerializeField]
    protected MainInputInteractable rightButton;

    [SerializeField]
    private Animator slideAnim;

    [SerializeField]
    private SpriteRenderer iconRenderer;

    [SerializeField]
    private List<Sprite> iconSprites;

    private bool slidingLeft;

    public TempleSaveData.SlidersSaveState CurrentSaveState { private get; set; }

    protected override bool CollisionIs2D => true;

    private void Start()
    {
        leftButton.CursorSelectStarted += delegate (MainInputInteractable i)
        {
            Slide(left: true);
        };
        rightButton.CursorSelectStarted += delegate (MainInputInteractable i)
        {
            Slide(left: false);
        };
    }

    /// <summary>
    /// With a gamepad the arrow buttons show only while the cursor rests on this slider, and
    /// directional or look inputs slide it; with other input they always show.
    /// </summary>
    public override void ManagedUpdate()
    {
        if (Singleton<GamepadInputHandler>.Instance.GamepadMode)
        {
            if (Singleton<InteractionCursor>.Instance.CurrentInteractable == this)
            {
                leftButton.gameObject.SetActive(value: true);
                rightButton.gameObject.SetActive(value: true);
                if (InputButtons.GetButtonDown(Button.DirLeft) || InputButtons.GetButtonDown(Button.LookLeft))
                {
                    Slide(left: true);
                }
                if (InputButtons.GetButtonDown(Button.DirRight) || InputButtons.GetButtonDown(Button.LookRight))
                {
                    Slide(left: false);
                }
            }
            else
            {
                leftButton.gameObject.SetActive(value: false);
                rightButton.gameObject.SetActive(value: false);
            }
        }
        else
        {
            leftButton.gameObject.SetActive(value: true);
            rightButton.gameObject.SetActive(value: true);
        }
    }

    public void OnShown()
    {
        SetInteractionEnabled(interactionEnabled: true);
        leftButton.GetComponent<AnimatingSprite>().StopImmediate();
        rightButton.GetComponent<AnimatingSprite>().StopImmediate();
        SetIcon();
    }

    public void SetInteractionEnabled(bool interactionEnabled)
    {
        leftButton.SetEnabled(interactionEnabled);
        rightButton.SetEnabled(interactionEnabled);
    }

    /// <summary>
    /// Reached from the slide animation; slidingLeft picks the direction, a left slide stepping
    /// backwards.
    /// </summary>
    private void OnSlideMidpointKeyframe()
    {
        SetInteractionEnabled(interactionEnabled: true);
        IncrementIcon(!slidingLeft);
        sliderChanged?.Invoke();
    }

    /// <summary>
    /// Wraps around the sprite count: with 4 sprites, position 3 stepping forwards becomes 0 and
    /// position 0 stepping backwards becomes 3.
    /// </summary>
    private void IncrementIcon(bool forwards)
    {
        CurrentSaveState.sliderPositions[sliderIndex] += (forwards ? 1 : (-1));
        if (CurrentSaveState.sliderPositions[sliderIndex] > iconSprites.Count - 1)
        {
            CurrentSaveState.sliderPositions[sliderIndex] = 0;
        }
        else if (CurrentSaveState.sliderPositions[sliderIndex] < 0)
        {
            CurrentSaveState.sliderPositions[sliderIndex] = iconSprites.Count - 1;
        }
        SetIcon();
    }

    private void SetIcon()
    {
        iconRenderer.sprite = iconSprites[CurrentSaveState.sliderPositions[sliderIndex]];
    }

    private void Slide(bool left)
    {
        (left ? leftButton : rightButton).GetComponent<AnimatingSprite>().StartFromBeginning();
        slideAnim.Play(left ? "slide_left" : "slide_right", 0, 0f);
        // The buttons stay disabled until the midpoint keyframe turns them back on.
        SetInteractionEnabled(interactionEnabled: false);
        slidingLeft = left;
        AudioController.Instance.PlaySound2D("toneless_longblip", MixerGroup.None, 0.1f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Small));
    }
}
