/*
 * Adapts the shared interaction cursor to 2D by raycasting with Physics2D and by editing its
 * excluded layer list. Awake can add the overworld layers to the exclusions. Each late update adds
 * the GBCUI layer while the pause menu is paused and removes it once unpaused.
 */
using System;
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;

namespace GBC
{
	public class InteractionCursor2D : InteractionCursor
	{
		public override bool UpdateWhenPaused
		{
			get
			{
				return true;
			}
		}

		private void Awake()
		{
			if (excludeOverworldLayers)
			{
				foreach (string layer in GBC_WORLD_LAYERS)
				{
					// The Contains check keeps the exclusion list free of duplicate layer names.
					if (!excludedLayers.Contains(layer))
					{
						excludedLayers.Add(layer);
					}
				}
			}
		}

		public override void ManagedLateUpdate()
		{
			if (PauseMenu.instance != null)
			{
				if (PauseMenu.instance.Paused && !excludedLayers.Contains("GBCUI"))
				{
					excludedLayers.Add("GBCUI");
					return;
				}
				if (!PauseMenu.instance.Paused && excludedLayers.Contains("GBCUI"))
				{
					excludedLayers.Remove("GBCUI");
				}
			}
		}

		protected override T RaycastForInteractable<T>(int layerMask, Vector3 cursorPosition)
		{
			T result = default(T);

			// The cursor's world point is turned into a screen point and back into a ray from
			// rayCamera, and a 2D raycast of up to 100 units returns the first hit's component of
			// type T, or default when nothing is hit.
			Vector2 screenPoint = rayCamera.WorldToScreenPoint(cursorPosition);
			Ray ray = rayCamera.ScreenPointToRay(screenPoint);
			RaycastHit2D raycastHit2D = Physics2D.Raycast(ray.origin, ray.direction, 100f, layerMask);
			if (raycastHit2D.transform != null)
			{
				result = raycastHit2D.transform.GetComponent<T>();
			}
			return result;
		}

		[Header("Cursor 2D")]
		[SerializeField]
		private bool excludeOverworldLayers;

		private readonly List<string> GBC_WORLD_LAYERS = new List<string>
		{
			"Default",
			"GBCPixel"
		};

		private const string GBC_UI_LAYER = "GBCUI";
	}
}
