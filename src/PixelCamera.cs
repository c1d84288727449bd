using UnityEngine;

/// <summary>
/// A camera drawn at a reference pixel height with 100 pixels per unit: setting ReferenceHeight
/// sizes the orthographic camera on the same object to show that many pixels vertically.
/// </summary>
[RequireComponent(typeof(Camera))]
public class PixelCamera : MonoBehaviour
{
    public int ReferenceHeight
    {
        get
        {
            return this.referenceHeight;
        }
        set
        {
            this.referenceHeight = value;
            base.GetComponent<Camera>().orthographicSize = (float)value / (2f * PIXELS_PER_UNIT);
        }
    }

    private const float PIXELS_PER_UNIT = 100f;

    [SerializeField]
    private int referenceHeight = 540;
}
