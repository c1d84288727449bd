/*
 * Sets the pixel camera's reference height from the screen size on Awake and then again every
 * frame. On screens narrower than 1.75:1 the height comes from the width; it is then divided by
 * whole factors toward 450–550, clamped to that range and made even.
 */
using UnityEngine;

public class ReferenceResolutionSetter : MonoBehaviour
{
	// Serialized Fields
	[SerializeField]
	private PixelCamera pixelCamera;

	// Constants
	public const int REFERENCE_HEIGHT_MIN = 450;

	public const int REFERENCE_HEIGHT_MAX = 550;

	private const float MIN_ASPECT_RATIO = 1.75f;

	// Methods
	private void Awake()
	{
		AssignCameraReferenceHeight();
	}

	private void Update()
	{
		AssignCameraReferenceHeight();
	}

	private void AssignCameraReferenceHeight()
	{
		pixelCamera.ReferenceHeight = CalculateReferenceHeight();
	}

	private int CalculateReferenceHeight()
	{
		int height = Screen.height;
		if ((float)Screen.width / (float)Screen.height < MIN_ASPECT_RATIO)
		{
			// A 1280×1024 screen is narrower than 1.75:1, giving 1280 / 1.75 ≈ 731; since 731 / 2
			// is below 450, no division happens and the clamp brings it to 550.
			height = Mathf.RoundToInt((float)Screen.width / MIN_ASPECT_RATIO);
		}
		int divisor = 1;
		// The divisor rises only while the result is above 550 and the next divisor stays at or
		// above 450. For 1440: divisor 2 gives 720, divisor 3 gives 480, and the loop stops there.
		while (height / divisor > REFERENCE_HEIGHT_MAX && height / (divisor + 1) >= REFERENCE_HEIGHT_MIN)
		{
			divisor++;
		}
		height /= divisor;
		int clampedHeight = Mathf.Clamp(height, REFERENCE_HEIGHT_MIN, REFERENCE_HEIGHT_MAX);
		return MakeEven(clampedHeight);
	}

	/// <summary>
	/// An odd value drops by one, e.g. 451 becomes 450, so a clamped input stays within 450–550.
	/// </summary>
	private int MakeEven(int num)
	{
		int result = num;
		int remainder;
		if (num % 2 == 0)
		{
			remainder = 0;
		}
		else
		{
			remainder = 1;
		}
		return result - remainder;
	}
}
