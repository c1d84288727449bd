using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Steps the sprite of a SpriteRenderer or UI Image on this object through frames, or the texture
/// of its Renderer through textureFrames. It animates while enabled; blinkFrames, when set, play
/// through once every few seconds in place of frames.
/// </summary>
public class AnimatingSprite : ManagedBehaviour
{
    public List<Sprite> frames = new List<Sprite>();

    public List<Sprite> blinkFrames = new List<Sprite>();

    public List<Texture> textureFrames = new List<Texture>();

    /// <summary>
    /// The share of the whole animation played per sixtieth of a second: 0.02 plays it in under a
    /// second, 0.005 takes four times as long.
    /// </summary>
    [SerializeField]
    private float animSpeed = 0.05f;

    [SerializeField]
    private bool loop = true;

    [SerializeField]
    private float minBlinkWait = 2f;

    [SerializeField]
    private float maxBlinkWait = 5f;

    private bool animating = true;

    private bool stopAfterCycle;

    private float framePosition;

    private bool blinking;

    private float blinkTimer;

    public float AnimSpeed
    {
        get
        {
            return this.animSpeed;
        }
        set
        {
            this.animSpeed = value;
        }
    }

    /// <summary>
    /// Plays from the last frame back to the first.
    /// </summary>
    public bool Reversed { get; set; }

    private int FrameCount
    {
        get
        {
            if (this.textureFrames.Count > 0)
            {
                return this.textureFrames.Count;
            }
            return this.blinking ? this.blinkFrames.Count : this.frames.Count;
        }
    }

    /// <summary>
    /// Carries on from the current frame in the current direction.
    /// </summary>
    public void StartAnimating()
    {
        base.enabled = true;
        this.animating = true;
        this.stopAfterCycle = false;
    }

    public void StartFromBeginning()
    {
        this.ShowStartFrame();
        this.StartAnimating();
    }

    /// <summary>
    /// Shows the frame the current direction ends on and stops there.
    /// </summary>
    public void SkipToEnd()
    {
        this.blinking = false;
        this.stopAfterCycle = false;
        this.framePosition = this.Reversed ? 0f : this.LastPosition;
        this.animating = false;
        this.ShowCurrentFrame();
    }

    /// <summary>
    /// Lets the current cycle finish, then stops on the frame the current direction starts on.
    /// </summary>
    public void StopAnimating()
    {
        if (this.animating)
        {
            this.stopAfterCycle = true;
        }
        else
        {
            this.ShowStartFrame();
        }
    }

    /// <summary>
    /// Stops at once on the frame the current direction starts on.
    /// </summary>
    public void StopImmediate()
    {
        this.animating = false;
        this.ShowStartFrame();
    }

    /// <summary>
    /// Stops on the frame shown now.
    /// </summary>
    public void Stop()
    {
        this.animating = false;
        this.blinking = false;
    }

    public override void ManagedUpdate()
    {
        if (!this.animating)
        {
            return;
        }
        this.UpdateBlink();
        int frameCount = this.FrameCount;
        if (frameCount == 0)
        {
            return;
        }
        float step = this.animSpeed * frameCount * Time.deltaTime * 60f;
        this.framePosition += this.Reversed && !this.blinking ? -step : step;
        if (this.framePosition >= frameCount || this.framePosition < 0f)
        {
            if (this.blinking)
            {
                this.blinking = false;
                this.framePosition = 0f;
            }
            else if (this.stopAfterCycle)
            {
                this.StopImmediate();
                return;
            }
            else if (this.loop)
            {
                this.framePosition = this.Reversed ? this.framePosition + frameCount : this.framePosition - frameCount;
            }
            else
            {
                this.framePosition = Mathf.Clamp(this.framePosition, 0f, this.LastPosition);
                this.animating = false;
                // A finished one-shot switches itself off; callers wait on that.
                base.enabled = false;
            }
        }
        this.ShowCurrentFrame();
    }

    private void ShowStartFrame()
    {
        this.blinking = false;
        this.stopAfterCycle = false;
        this.framePosition = this.Reversed ? this.LastPosition : 0f;
        this.ShowCurrentFrame();
    }

    private float LastPosition
    {
        get
        {
            return Mathf.Max(0, this.FrameCount - 1);
        }
    }

    private void UpdateBlink()
    {
        if (this.blinkFrames.Count == 0 || this.blinking)
        {
            return;
        }
        this.blinkTimer -= Time.deltaTime;
        if (this.blinkTimer <= 0f)
        {
            this.blinkTimer = Random.Range(this.minBlinkWait, this.maxBlinkWait);
            this.blinking = true;
            this.framePosition = 0f;
        }
    }

    private void ShowCurrentFrame()
    {
        int frameCount = this.FrameCount;
        if (frameCount == 0)
        {
            return;
        }
        int index = Mathf.Clamp(Mathf.FloorToInt(this.framePosition), 0, frameCount - 1);
        if (this.textureFrames.Count > 0)
        {
            Renderer textureRenderer = base.GetComponent<Renderer>();
            if (textureRenderer != null)
            {
                textureRenderer.material.mainTexture = this.textureFrames[index];
            }
            return;
        }
        Sprite sprite = this.blinking ? this.blinkFrames[index] : this.frames[index];
        SpriteRenderer spriteRenderer = base.GetComponent<SpriteRenderer>();
        if (spriteRenderer != null)
        {
            spriteRenderer.sprite = sprite;
            return;
        }
        Image image = base.GetComponent<Image>();
        if (image != null)
        {
            image.sprite = sprite;
        }
    }
}
