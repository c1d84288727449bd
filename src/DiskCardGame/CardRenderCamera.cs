/*
 * Renders cards into textures for RenderStatsLayer objects in two ways. In snapshot mode,
 * QueueStatsLayerForRender starts a coroutine that waits for its layer to reach the head of a
 * shared static queue. It then shows the card on the single shared cardDisplayer, waits a frame,
 * and copies the snapshot render textures into the layer's material. In live mode, LiveRenderCard
 * lazily creates a dedicated camera for each layer, with its own render textures that are handed
 * to the layer once and then keep updating. StopLiveRenderCard destroys that camera and its
 * textures, and liveRenderCameras is the only record linking a layer to its camera.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;

namespace DiskCardGame;

public class CardRenderCamera : Singleton<CardRenderCamera> {
	[SerializeField]
	private CardDisplayer cardDisplayer;

	[SerializeField]
	private RenderTexture snapshotRenderTexture;

	[SerializeField]
	private RenderTexture snapshotEmissionRenderTexture;

	[SerializeField]
	[Sirenix.OdinInspector.Title("Live Render", null, Sirenix.OdinInspector.TitleAlignments.Left, true, true)]
	private GameObject liveCardCameraPrefab;

	[SerializeField]
	private GameObject giantLiveCardCameraPrefab;

	[SerializeField]
	private RenderTexture liveRenderTexture;

	[SerializeField]
	private RenderTexture liveEmissionRenderTexture;

	[SerializeField]
	private RenderTexture giantLiveRenderTexture;

	/// <summary>
	/// Counts every live camera ever created and is never decremented, so each new camera gets a
	/// fresh x offset. For example, the third camera created sits 40 units from the prefab
	/// position.
	/// </summary>
	private int totalLiveCamerasCreated;

	/// <summary>
	/// Static list shared across instances, with the layer currently being snapshotted at index 0.
	/// A layer is added once per pending request, so it can appear more than once.
	/// </summary>
	private static List<RenderStatsLayer> renderQueue = new List<RenderStatsLayer>();

	private const float LIVE_CAMERA_SPACING = 20f;

	private const string LIVE_EMISSION_RENDER_CAMERA_NAME = "EmissionRenderCamera";

	private Dictionary<RenderStatsLayer, Camera> liveRenderCameras = new Dictionary<RenderStatsLayer, Camera>();

	public void LiveRenderCard(CardRenderInfo info, RenderStatsLayer layer, PlayableCard playableCard)
	{
		GetLiveRenderCamera(layer).GetComponentInChildren<CardDisplayer3D>().DisplayInfo(info, playableCard);
		// The emission child camera is switched on or off for each card, so it only renders when
		// the card actually shows emission.
		GetLiveRenderCamera(layer).transform.Find("EmissionRenderCamera").gameObject.SetActive(CardDisplayer3D.EmissionEnabledForCard(info, playableCard));
	}

	public Camera GetLiveRenderCamera(RenderStatsLayer layer)
	{
		TryCreateCameraForLiveRender(layer);
		return liveRenderCameras[layer];
	}

	public void StopLiveRenderCard(RenderStatsLayer layer)
	{
		if (liveRenderCameras.ContainsKey(layer))
		{
			// Includes both the root camera and the EmissionRenderCamera child. Each target is
			// detached before its texture is destroyed, so no camera keeps a reference to a
			// destroyed texture.
			Camera[] cameras = liveRenderCameras[layer].GetComponentsInChildren<Camera>();
			foreach (Camera camera in cameras)
			{
				RenderTexture targetTexture = camera.targetTexture;
				camera.targetTexture = null;
				Object.Destroy(targetTexture);
			}
			Object.Destroy(liveRenderCameras[layer].gameObject);
			// Removing the entry lets a later GetLiveRenderCamera call build a fresh camera for
			// the same layer.
			liveRenderCameras.Remove(layer);
		}
	}

	public void QueueStatsLayerForRender(CardRenderInfo info, RenderStatsLayer layer, PlayableCard playableCard, bool updateMain, bool updateEmission)
	{
		StartCoroutine(UpdateTextureWhenReady(info, layer, playableCard, updateMain, updateEmission));
	}

	private void TryCreateCameraForLiveRender(RenderStatsLayer layer)
	{
		if (liveRenderCameras.ContainsKey(layer))
		{
			return;
		}
		// Only a RenderLiveStatsLayer flagged Giant uses the giant prefab and giant texture
		// template. The emission template is the same for both sizes.
		bool giant = layer is RenderLiveStatsLayer && (layer as RenderLiveStatsLayer).Giant;
		GameObject cameraObject = Object.Instantiate(giant ? giantLiveCardCameraPrefab : liveCardCameraPrefab, base.transform.parent);
		cameraObject.transform.localPosition += new Vector3(totalLiveCamerasCreated * LIVE_CAMERA_SPACING, 0f, 0f);
		totalLiveCamerasCreated++;
		Camera liveCamera = cameraObject.GetComponent<Camera>();
		// Builds a new texture from the serialized asset's settings, so every live camera renders
		// into its own target with point filtering.
		RenderTexture renderTexture = new RenderTexture(giant ? giantLiveRenderTexture : liveRenderTexture);
		renderTexture.filterMode = FilterMode.Point;
		liveCamera.targetTexture = renderTexture;
		// The texture is assigned to the layer only once. Because the camera keeps rendering into
		// it, the layer's material stays current without further copies.
		SetRenderLayerMainTexture(layer, renderTexture);
		RenderTexture emissionTexture = new RenderTexture(liveEmissionRenderTexture);
		emissionTexture.filterMode = FilterMode.Point;
		liveCamera.transform.Find("EmissionRenderCamera").GetComponent<Camera>().targetTexture = emissionTexture;
		// A live layer keeps the emission texture so its own RenderCard can rebind it after
		// emission was turned off.
		if (layer is RenderLiveStatsLayer)
		{
			(layer as RenderLiveStatsLayer).EmissionTexture = emissionTexture;
		}
		SetRenderLayerEmissionTexture(layer, emissionTexture);
		liveRenderCameras.Add(layer, liveCamera);
	}

	private IEnumerator UpdateTextureWhenReady(CardRenderInfo info, RenderStatsLayer layer, PlayableCard playableCard, bool updateMain, bool updateEmission)
	{
		renderQueue.Add(layer);
		// Waits while another layer holds the head of the queue. Every frame, destroyed layers are
		// purged so they cannot block the queue, and the coroutine quits if its own layer has been
		// destroyed.
		while (renderQueue.Count == 0 || renderQueue[0] != layer)
		{
			renderQueue.RemoveAll((RenderStatsLayer x) => !ValidStatsLayer(x));
			if (!ValidStatsLayer(layer))
			{
				yield break;
			}
			yield return new WaitForEndOfFrame();
		}
		if (ValidStatsLayer(layer))
		{
			// Only the head request uses the shared displayer, so no other card overwrites it
			// mid-snapshot. The end-of-frame wait lets the snapshot cameras render the new card
			// before anything is copied.
			cardDisplayer.DisplayInfo(info, playableCard);
			yield return new WaitForEndOfFrame();
		}
		if (ValidStatsLayer(layer))
		{
			if (updateMain)
			{
				// The copy goes to the layer, which destroys its previous copy. The shared
				// snapshot textures are then free for the next queued request.
				SetRenderLayerMainTexture(layer, RenderTextureSnapshotter.CopyRenderTexture(snapshotRenderTexture, FilterMode.Point));
			}
			if (updateEmission)
			{
				SetRenderLayerEmissionTexture(layer, RenderTextureSnapshotter.CopyRenderTexture(snapshotEmissionRenderTexture, FilterMode.Point));
			}
			// List.Remove takes the first match, which is this layer at the head, and that lets
			// the next queued request proceed.
			renderQueue.Remove(layer);
		}
	}

	private void SetRenderLayerMainTexture(RenderStatsLayer layer, Texture tex)
	{
		if (ValidTextureAssignment(layer, tex))
		{
			layer.AssignCopiedRenderTexture(tex, emission: false);
		}
	}

	private void SetRenderLayerEmissionTexture(RenderStatsLayer layer, Texture tex)
	{
		if (ValidTextureAssignment(layer, tex))
		{
			layer.AssignCopiedRenderTexture(tex, emission: true);
		}
	}

	/// <summary>
	/// Returns true only when the layer passes Unity's null comparison, which treats destroyed
	/// components as null.
	/// </summary>
	private bool ValidStatsLayer(RenderStatsLayer layer)
	{
		if (layer != null)
		{
			return (object)layer != null;
		}
		return false;
	}

	/// <summary>
	/// Also requires the layer to have a renderer; otherwise tex is not assigned anywhere.
	/// </summary>
	private bool ValidTextureAssignment(RenderStatsLayer layer, Texture tex)
	{
		if (layer != null && tex != null)
		{
			return layer.Renderer != null;
		}
		return false;
	}
}
