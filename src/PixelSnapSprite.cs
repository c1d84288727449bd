/*
 * Before each render, moves a sprite so that its world position falls on the sprite pixel grid,
 * measured from the main camera. OnWillRenderObject calls the base class's
 * TryAdjustPositionsForHierarchy, which reaches the SnapToPixelGrid override. That override
 * records the local position and sets shouldRestorePosition before it moves the transform.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class PixelSnapSprite : PixelSnapElement
{
	// Private Fields
	private Sprite sprite;

	private SpriteRenderer spriteRenderer;

	// Methods
	private void Start()
	{
		this.spriteRenderer = base.GetComponent<SpriteRenderer>();
	}

	private void OnWillRenderObject()
	{
		this.TryAdjustPositionsForHierarchy();
	}

	protected override void SnapToPixelGrid()
	{
		if (this.spriteRenderer != null)
		{
			this.sprite = this.spriteRenderer.sprite;
		}
		else
		{
			this.sprite = null;
		}
		Camera mainCamera = Camera.main;
		if (mainCamera != null && this.sprite != null)
		{
			this.shouldRestorePosition = true;
			this.cachedLocalPos = base.transform.localPosition;
			// For an orthographic camera the view is twice orthographicSize tall, so a 1080-pixel
			// screen at size 5.4 gives 100 screen pixels per unit.
			float screenPixelsPerUnit = (float)mainCamera.pixelHeight / (2f * mainCamera.orthographicSize);
			Vector3 position = base.transform.position;
			Vector2 cameraPos = (Vector2)mainCamera.transform.position;
			Vector2 spritePos = (Vector2)position;
			Vector2 offset = spritePos - cameraPos;
			Vector2 halfPixelOffset = new Vector2(0f, 0f);
			// An odd screen dimension puts the camera centre midway across a pixel, so a
			// half-pixel shift is applied on that axis; it is then converted from screen pixels
			// into sprite pixels.
			halfPixelOffset.x = (((float)mainCamera.pixelWidth % 2f == 0f) ? 0f : 0.5f);
			halfPixelOffset.y = (((float)mainCamera.pixelHeight % 2f == 0f) ? 0f : 0.5f);
			// Keeps only the pivot's fraction of a pixel: a pivot of (16.5, 8) gives (0.5, 0), so
			// a pivot lying between pixels stays offset.
			Vector2 pivotFraction = this.sprite.pivot - new Vector2(Mathf.Round(this.sprite.pivot.x), Mathf.Round(this.sprite.pivot.y));
			// A fixed 100 pixels per unit is used whatever the sprite's own setting.
			float pixelsPerUnit = 100f;
			float unitsPerPixel = 1f / pixelsPerUnit;
			float screenPixelsPerSpritePixel = screenPixelsPerUnit / pixelsPerUnit;
			halfPixelOffset.x /= screenPixelsPerSpritePixel;
			halfPixelOffset.y /= screenPixelsPerSpritePixel;
			// Rounds the camera-relative offset to whole sprite pixels: 0.237 units with no
			// half-pixel or pivot shift becomes 23.7, rounds to 24, and returns as 0.24 units.
			offset.x = (Mathf.Round(offset.x / unitsPerPixel - halfPixelOffset.x) + halfPixelOffset.x + pivotFraction.x) * unitsPerPixel;
			offset.y = (Mathf.Round(offset.y / unitsPerPixel - halfPixelOffset.y) + halfPixelOffset.y + pivotFraction.y) * unitsPerPixel;
			spritePos = offset + cameraPos;
			base.transform.position = new Vector3(spritePos.x, spritePos.y, position.z);
		}
	}
}
