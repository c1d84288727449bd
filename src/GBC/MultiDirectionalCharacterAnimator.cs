/*
 * Drives a sprite character that faces one of several directions and swaps between an idle sprite
 * and two alternating walk frames for each direction. Callers set the facing and toggle walking.
 * While walking, ManagedUpdate flips the foot every 1/WalkSpeed seconds. Every sprite change is
 * repeated on each overlay sprite so layered parts stay matched. Facing changes can also be stored
 * in save data, and a coroutine spins the character through the directions as it drops into place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace GBC;

public class MultiDirectionalCharacterAnimator : ManagedBehaviour
{
    [Serializable]
    public class DirectionSprites
    {
        public LookDirection direction;
        public Sprite idle;
        public Sprite walk1;
        public Sprite walk2;
    }

    [SerializeField]
    private SpriteRenderer character;

    [SerializeField]
    private SpriteRenderer shadow;

    /// <summary>
    /// Looked up with Find, so each direction the character can face needs an entry; with
    /// duplicates the first match wins, and a missing one yields null.
    /// </summary>
    public List<DirectionSprites> sprites;

    [SerializeField]
    private List<MultiDirectionalOverlaySprite> overlaySprites;

    /// <summary>
    /// Walk frames per second; at 22.5, as OverworldPlayerController sets it, the foot flips about
    /// every 0.044 seconds.
    /// </summary>
    public float WalkSpeed { private get; set; }

    [SerializeField]
    private bool saveLookDirection = true;

    /// <summary>
    /// Holds the last state given to SetWalking, which returns early when asked for the state it
    /// already has.
    /// </summary>
    private bool walking;

    private float walkTimer;

    private bool leftFootForward;

    private LookDirection lookDirection = LookDirection.South;

    public LookDirection Facing => lookDirection;

    public override void ManagedUpdate()
    {
        if (walking)
        {
            walkTimer += Time.deltaTime;
            // The timer resets to zero rather than subtracting the period, so time past the
            // threshold is dropped.
            if (walkTimer > 1f / WalkSpeed)
            {
                leftFootForward = !leftFootForward;
                SetFootForward(leftFootForward);
                walkTimer = 0f;
            }
        }
    }

    /// <summary>
    /// Forces walking to true so the SetWalking(false) call below does not hit its no-change
    /// return, which refreshes the idle sprite and overlays for the current direction.
    /// </summary>
    public void UpdateSprites()
    {
        walking = true;
        SetWalking(walking: false);
    }

    public void SetShadowActive(bool active)
    {
        shadow.gameObject.SetActive(active);
    }

    public void SetDirection(LookDirection direction)
    {
        // No sprite or save change when the direction is already current; while walking, a change
        // shows the idle sprite until the next foot flip.
        if (lookDirection != direction)
        {
            lookDirection = direction;
            character.sprite = GetSpritesForDirection(direction).idle;
            SyncOverlaySprites(lookDirection, idle: true, leftFootForward: false);
            if (saveLookDirection)
            {
                SaveData.Data.overworldIndoorLookDirection = direction;
            }
        }
    }

    public void SetWalking(bool walking)
    {
        if (this.walking == walking)
        {
            return;
        }
        this.walking = walking;
        if (!walking)
        {
            character.sprite = GetSpritesForDirection(lookDirection).idle;
            SyncOverlaySprites(lookDirection, idle: true, leftFootForward: false);
        }
        else
        {
            SetFootForward(leftFootForward);
        }
    }

    public IEnumerator DropAnimation(float duration)
    {
        // Sort order is computed once and per-frame sorting paused during the animation, then
        // re-enabled on the last line.
        GetComponent<SetOverworldSortOrder>().SetSortOrder();
        GetComponent<SetOverworldSortOrder>().enabled = false;
        Vector2 startPosition = character.transform.localPosition;
        // The character starts 3 units above its resting local position and eases down over the
        // full duration, while the shadow goes transparent and fades back in over the last
        // quarter.
        character.transform.localPosition = startPosition + Vector2.up * 3f;
        Tween.LocalPosition(character.transform, startPosition, duration, 0f, Tween.EaseOut);
        Color originalColor = shadow.color;
        shadow.color = new Color(shadow.color.r, shadow.color.g, shadow.color.b, 0f);
        Tween.Color(shadow, originalColor, duration * 0.25f, duration * 0.75f, Tween.EaseOut);
        for (int i = 0; i < 4; i++)
        {
            for (LookDirection lookDirection = LookDirection.North; lookDirection <= LookDirection.West; lookDirection++)
            {
                SetDirection(lookDirection);
                // Each step waits duration * 0.8 / 16 seconds; for a duration of 2 that is 0.1
                // seconds per step.
                yield return new WaitForSeconds(duration * 0.8f / 16f);
            }
        }
        // Ends facing North wherever the loop stopped.
        SetDirection(LookDirection.North);
        GetComponent<SetOverworldSortOrder>().enabled = true;
    }

    private void SetFootForward(bool leftFoot)
    {
        DirectionSprites spritesForDirection = GetSpritesForDirection(lookDirection);
        character.sprite = (leftFoot ? spritesForDirection.walk1 : spritesForDirection.walk2);
        SyncOverlaySprites(lookDirection, idle: false, leftFoot);
        // Footstep pitch alternates with the foot, 1.5 for walk1 and 2 for walk2, so consecutive
        // steps sound different.
        AudioController.Instance.PlaySound2D("crunch_blip", MixerGroup.None, 0.075f, 0f, new AudioParams.Pitch(leftFoot ? 1.5f : 2f), new AudioParams.Repetition(0.1f, ""));
    }

    private void SyncOverlaySprites(LookDirection dir, bool idle, bool leftFootForward)
    {
        overlaySprites.ForEach(delegate (MultiDirectionalOverlaySprite x)
        {
            x.MatchCharacter(dir, idle, leftFootForward);
        });
    }

    private DirectionSprites GetSpritesForDirection(LookDirection dir)
    {
        return sprites.Find((DirectionSprites x) => x.direction == dir);
    }
}
