/*
 * Drives table-wide effects from the table, dust particles and fog plane. ThumpTable dips and
 * bounces the table and the items resting on it. It collects whichever pieces exist from the scene
 * singletons, then schedules tweens with delays so they play in sequence. ChangeTableColors and
 * ResetTableColors recolor the same objects: hanging lights, bell, scales, optional drone and all
 * board and queue slots. These color methods expect the board, life and area managers to exist.
 */
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
	public class TableVisualEffectsManager : Singleton<TableVisualEffectsManager>
	{
		[SerializeField]
		private Transform table;

		[SerializeField]
		private ParticleSystem dustParticles;

		[SerializeField]
		private GameObject fogPlane;

		public Transform Table => table;

		public void SetFogPlaneShown(bool shown)
		{
			if (fogPlane != null)
			{
				fogPlane.SetActive(shown);
			}
		}

		public void SetDustParticlesActive(bool active)
		{
			// Clearing first removes dust that is already alive, so a re-enabled system starts
			// empty.
			dustParticles.Clear();
			dustParticles.gameObject.SetActive(active);
		}

		public void StopDustParticlesEmission()
		{
			ParticleSystem.EmissionModule emission = dustParticles.emission;
			// The emission module writes through to the particle system even from a local copy.
			// Setting the rate to 0 stops time-based emission while existing particles finish
			// their lifetimes.
			emission.rateOverTime = 0f;
		}

		public void ThumpTable(float intensity)
		{
			List<Transform> looseObjects = new List<Transform>();
			if (Singleton<CandleHolder>.Instance != null)
			{
				looseObjects.Add(Singleton<CandleHolder>.Instance.transform);
			}
			if (Singleton<CardDrawPiles>.Instance != null)
			{
				looseObjects.Add((Singleton<CardDrawPiles>.Instance as CardDrawPiles3D).Pile.transform);
				looseObjects.Add((Singleton<CardDrawPiles>.Instance as CardDrawPiles3D).SidePile.transform);
			}
			if (Singleton<BoardManager>.Instance != null)
			{
				looseObjects.Add((Singleton<BoardManager>.Instance as BoardManager3D).Bell.transform);
				// Scales are added only inside the BoardManager check, and LifeManager is assumed
				// to exist whenever the board does.
				if (Singleton<LifeManager>.Instance.Scales != null)
				{
					looseObjects.Add(Singleton<LifeManager>.Instance.Scales.transform);
				}
			}
			if (Singleton<ItemsManager>.Instance != null)
			{
				foreach (ItemSlot slot in Singleton<ItemsManager>.Instance.Slots)
				{
					looseObjects.Add(slot.transform);
				}
			}
			List<Transform> initialBasePieces = new List<Transform>();
			initialBasePieces.Add(table);
			List<Transform> basePieces = initialBasePieces;
			if (Singleton<BoardManager>.Instance != null)
			{
				// The parent of the first player slot and the first opponent slot is the root that
				// moves each row, so both lists need at least one slot.
				basePieces.Add(Singleton<BoardManager>.Instance.PlayerSlotsCopy[0].transform.parent);
				basePieces.Add(Singleton<BoardManager>.Instance.OpponentSlotsCopy[0].transform.parent);
			}
			List<Transform> allPieces = new List<Transform>();
			allPieces.AddRange(basePieces);
			allPieces.AddRange(looseObjects);
			// Example at intensity 1: every piece drops to local y -0.5 over 0.02 s, and base
			// pieces rise back to 0 from 0.02 s to 0.06 s. Loose objects wait at -0.5, rise to
			// 0.75 from 0.06 s to 0.10 s, then settle to 0 by 0.14 s.
			float dipDuration = 0.02f;
			float bounceDuration = 0.04f;
			foreach (Transform piece in allPieces)
			{
				// Targets are absolute local y values rather than offsets, so every piece ends at
				// local y 0 whatever height it started at.
				Tween.LocalPosition(piece, new Vector3(piece.localPosition.x, -0.5f * intensity, piece.localPosition.z), dipDuration, 0f);
			}
			foreach (Transform basePiece in basePieces)
			{
				Tween.LocalPosition(basePiece, new Vector3(basePiece.localPosition.x, 0f, basePiece.localPosition.z), bounceDuration, dipDuration);
			}
			foreach (Transform looseObject in looseObjects)
			{
				Tween.LocalPosition(looseObject, new Vector3(looseObject.localPosition.x, 0.75f * intensity, looseObject.localPosition.z), bounceDuration, bounceDuration + dipDuration);
				Tween.LocalPosition(looseObject, new Vector3(looseObject.localPosition.x, 0f, looseObject.localPosition.z), bounceDuration, bounceDuration * 2f + dipDuration);
			}
		}

		public void ChangeTableColors(Color mainLightColor, Color cardLightColor, Color interactablesColor, Color slotDefaultColor, Color slotInteractableColor, Color slotHighlightedColor, Color queueSlotDefaultColor, Color queueSlotInteractableColor, Color queueSlotHighlightedColor)
		{
			// The bell receives only the interactables color, with its first two color arguments
			// passed as default(Color).
			Singleton<ExplorableAreaManager>.Instance.SetHangingLightColors(mainLightColor, cardLightColor);
			(Singleton<BoardManager>.Instance as BoardManager3D).Bell.SetColors(default(Color), default(Color), interactablesColor);
			Singleton<LifeManager>.Instance.Scales3D.SetColor(interactablesColor);
			if (Singleton<ResourceDrone>.Instance != null)
			{
				Singleton<ResourceDrone>.Instance.SetEmissiveColor(interactablesColor);
			}
			// Board slots and opponent queue slots each get their own three-state palette:
			// default, interactable and highlighted.
			foreach (CardSlot slot in Singleton<BoardManager>.Instance.AllSlots)
			{
				slot.SetColors(slotDefaultColor, slotInteractableColor, slotHighlightedColor);
			}
			foreach (HighlightedInteractable opponentQueueSlot in Singleton<BoardManager>.Instance.OpponentQueueSlots)
			{
				opponentQueueSlot.SetColors(queueSlotDefaultColor, queueSlotInteractableColor, queueSlotHighlightedColor);
			}
		}

		public void ResetTableColors()
		{
			// Undoes ChangeTableColors on the same objects, again skipping the drone when it is
			// absent.
			Singleton<ExplorableAreaManager>.Instance.ResetHangingLightsToZoneColors(0f);
			(Singleton<BoardManager>.Instance as BoardManager3D).Bell.ResetColors();
			Singleton<LifeManager>.Instance.Scales3D.ResetColors();
			if (Singleton<ResourceDrone>.Instance != null)
			{
				Singleton<ResourceDrone>.Instance.ResetEmissiveColor();
			}
			foreach (CardSlot slot in Singleton<BoardManager>.Instance.AllSlots)
			{
				slot.ResetColors();
			}
			foreach (HighlightedInteractable opponentQueueSlot in Singleton<BoardManager>.Instance.OpponentQueueSlots)
			{
				opponentQueueSlot.ResetColors();
			}
		}
	}
}
