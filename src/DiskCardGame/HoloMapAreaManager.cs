/*
 * Owns the holo map's current world and area: it spawns area prefabs from the world's 2D area
 * grid, slides between neighbouring areas with flicker and tween effects, crosses into other
 * worlds through transition cells, and places the player marker. A move can be queued with
 * MoveAreasOnReturnToMap and run later by MoveOnReturnToMap, which records the cleared exit and
 * saves before calling MoveAreas. MoveAreas updates the saved grid position and starts
 * MoveAreasSequence, which destroys the old area, spawns the new one and runs its enter sequences.
 * MoveToAreaDirectly, also used by DroneFlyToArea, jumps straight to a saved position without
 * those sequences. The manager also restarts ambient loops only when an area's audio config
 * changes, and respawns the bloodstain pickup in its saved cell.
 */
using System.Collections;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
	public class HoloMapAreaManager : Singleton<HoloMapAreaManager>
	{
		/// <summary>
		/// Local offset of the bloodstain from its area's origin.
		/// </summary>
		private readonly Vector3 BLOODSTAIN_POS = new Vector3(-0.6f, 0f, -0.6f);

		private GameObject bloodstainObject;

		/// <summary>
		/// Non-null while a move is queued; CancelQueuedMove clears only this field, and this field
		/// alone decides whether MoveOnReturnToMap moves.
		/// </summary>
		private HoloMapArea queuedMoveFromArea;

		private LookDirection queuedMoveDirection;

		private bool queuedMoveFromBattle;

		private const float AREA_SLIDE_MAGNITUDE = 0.25f;

		/// <summary>
		/// The config whose loops are playing now; SpawnArea restarts audio only when a new area's
		/// config differs from it.
		/// </summary>
		private HoloMapArea.AudioLoopsConfig currentAudioConfig;

		/// <summary>
		/// True from the start of MoveAreasSequence until the new area is enabled.
		/// </summary>
		public bool MovingAreas { get; private set; }

		public HoloMapArea CurrentArea { get; private set; }

		public HoloMapWorldData CurrentWorld { get; private set; }

		public bool HasAreaInDirection(LookDirection direction, HoloMapArea area)
		{
			// Example: an area at (2,3) looking North checks cell (2,2); the result is false
			// outside the grid or on an empty cell.
			int[] movementGridCoords = GetMovementGridCoords(area.GridX, area.GridY, direction);
			return GetAreaData(movementGridCoords[0], movementGridCoords[1]) != null;
		}

		public void MoveAreasOnReturnToMap(HoloMapArea fromArea, LookDirection direction, bool isBattle)
		{
			queuedMoveFromArea = fromArea;
			queuedMoveDirection = direction;
			queuedMoveFromBattle = isBattle;
		}

		public void CancelQueuedMove()
		{
			queuedMoveFromArea = null;
		}

		/// <summary>
		/// With nothing queued it only makes nodes interactable again. Otherwise it locks the
		/// nodes, records the exit as cleared (and as a cleared battle if flagged), shows at most
		/// one bounty tutorial, saves, turns the marker toward the exit, and moves after 0.75 s.
		/// </summary>
		public IEnumerator MoveOnReturnToMap()
		{
			if (queuedMoveFromArea == null)
			{
				Singleton<MapNodeManager>.Instance.SetAllNodesInteractable(true);
			}
			else
			{
				Singleton<MapNodeManager>.Instance.SetAllNodesInteractable(false);
				CurrentArea.HideDirectionNodes();
				queuedMoveFromArea.SaveData.clearedDirections.Add(queuedMoveDirection);
				if (queuedMoveFromBattle)
				{
					queuedMoveFromArea.SaveData.clearedBattles.Add(queuedMoveDirection);
				}
				// Because of the else-if, a return that reaches tier 2 before the basic bounty
				// tutorial was seen shows only the basic one; the tiers tutorial waits for a later
				// return.
				if (Part3SaveData.Data.BountyTier > 0 && !ProgressionData.LearnedMechanic(MechanicsConcept.Part3Bounty))
				{
					yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TutorialBounty", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
					ProgressionData.SetMechanicLearned(MechanicsConcept.Part3Bounty);
				}
				else if (Part3SaveData.Data.BountyTier > 1 && !ProgressionData.LearnedMechanic(MechanicsConcept.Part3BountyTiers))
				{
					yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TutorialBountyTiers", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
					ProgressionData.SetMechanicLearned(MechanicsConcept.Part3BountyTiers);
				}
				// playerPos is only updated later, in MoveAreas, so this save holds the cleared
				// direction while the position still names the area being left.
				SaveManager.SaveToFile(true);
				PlayerMarker.Instance.Show();
				Vector2 faceDirection = CustomMath.DirectionToVector(queuedMoveDirection);
				PlayerMarker.Instance.TurnToFacePoint(PlayerMarker.Instance.transform.position + new Vector3(faceDirection.x, 0f, faceDirection.y), 0f);
				yield return new WaitForSeconds(0.75f);
				MoveAreas(queuedMoveFromArea, queuedMoveDirection, 0);
				// Cleared right after the move starts, so a later return does not repeat it.
				queuedMoveFromArea = null;
				yield return new WaitForSeconds(0.25f);
			}
			yield break;
		}

		public IEnumerator DroneFlyToArea(Part3SaveData.WorldPosition worldPosition, bool fromDeath)
		{
			(Singleton<GameFlowManager>.Instance as Part3GameFlowManager).DisableTransitionToFirstPerson = true;
			Singleton<MapNodeManager>.Instance.SetAllNodesInteractable(false);
			HoloMapPlayerMarker.Instance.DronePickUp();
			yield return new WaitForSeconds(1.75f);
			MoveToAreaDirectly(worldPosition);
			// Repeated because MoveToAreaDirectly replaced the node list with the new area's
			// nodes, which were not in the list when interaction was first disabled.
			Singleton<MapNodeManager>.Instance.SetAllNodesInteractable(false);
			HoloMapPlayerMarker.Instance.DroneDropOff();
			yield return new WaitForSeconds(1f);
			// The respawn tutorial plays only for a death-triggered flight, and only once.
			if (fromDeath && !ProgressionData.LearnedMechanic(MechanicsConcept.Part3Respawn))
			{
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("Part3TutorialRespawn", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
				ProgressionData.SetMechanicLearned(MechanicsConcept.Part3Respawn);
			}
			Singleton<MapNodeManager>.Instance.SetAllNodesInteractable(true);
			(Singleton<GameFlowManager>.Instance as Part3GameFlowManager).DisableTransitionToFirstPerson = false;
			yield break;
		}

		public void MoveAreas(HoloMapArea fromArea, LookDirection direction, int verticalMovement = 0)
		{
			// Requires a non-null target cell, as checked by HasAreaInDirection, because areaData
			// is dereferenced right away.
			int[] movementGridCoords = GetMovementGridCoords(fromArea.GridX, fromArea.GridY, direction);
			HoloMapWorldData.AreaData areaData = GetAreaData(movementGridCoords[0], movementGridCoords[1]);
			// A transition cell switches CurrentWorld. The target becomes the cell one step past
			// the new world's cell that links back to the old world, e.g. a link at (0,4) while
			// moving East lands at (1,4).
			if (areaData.worldTransition != null)
			{
				HoloMapWorldData worldTransition = areaData.worldTransition;
				HoloMapWorldData currentWorld = CurrentWorld;
				CurrentWorld = worldTransition;
				Part3SaveData.Data.playerPos.worldId = worldTransition.Id;
				int[] coordsOfWorldTransition = CurrentWorld.GetCoordsOfWorldTransition(currentWorld);
				movementGridCoords = GetMovementGridCoords(coordsOfWorldTransition[0], coordsOfWorldTransition[1], direction);
			}
			Part3SaveData.Data.playerPos.gridX = movementGridCoords[0];
			Part3SaveData.Data.playerPos.gridY = movementGridCoords[1];
			Vector3 slideAmount;
			// A horizontal move slides along the direction vector with its x mapped to x and its y
			// to z; a nonzero verticalMovement slides along y by that amount instead.
			if (verticalMovement == 0)
			{
				slideAmount = (Vector3)CustomMath.DirectionToVector(direction);
				slideAmount = new Vector3(slideAmount.x, 0f, slideAmount.y);
			}
			else
			{
				slideAmount = new Vector3(0f, (float)verticalMovement, 0f);
			}
			base.StartCoroutine(MoveAreasSequence(movementGridCoords[0], movementGridCoords[1], fromArea, direction, slideAmount));
		}

		public void SpawnBloodstain(bool onEnterArea = true)
		{
			GameObject bloodstainPrefab = ResourceBank.Get<GameObject>("Prefabs/Map/HoloMapInteractables/HoloMapBloodstain");
			bloodstainObject = Object.Instantiate<GameObject>(bloodstainPrefab, CurrentArea.transform);
			bloodstainObject.transform.localPosition = BLOODSTAIN_POS;
			// Added to the manager's node list so the pickup can be used like the area's other
			// nodes.
			Singleton<MapNodeManager>.Instance.nodes.Add(bloodstainObject.GetComponent<MapNode>());
			// A fresh drop starts at the area origin, tweens out to its offset over 0.15 s with
			// the drop animation, and has its collider disabled.
			if (!onEnterArea)
			{
				bloodstainObject.transform.localPosition = new Vector3(0f, 0f, 0f);
				Tween.LocalPosition(bloodstainObject.transform, BLOODSTAIN_POS, 0.15f, 0f, Tween.EaseLinear, Tween.LoopType.None, null, null, true);
				bloodstainObject.GetComponent<Animator>().Play("drop", 0, 0f);
				bloodstainObject.GetComponent<BoxCollider>().enabled = false;
			}
		}

		public void ClearBloodstain()
		{
			// Destroys only the most recently spawned bloodstain object.
			if (bloodstainObject != null)
			{
				Object.Destroy(bloodstainObject);
			}
		}

		public void MoveToAreaDirectly(Part3SaveData.WorldPosition worldPosition)
		{
			if (CurrentArea != null)
			{
				Object.Destroy(CurrentArea.gameObject);
			}
			// CurrentWorld must be set before SpawnArea, which reads it for the grid lookup. The
			// area is enabled at once, skipping the pre-enter, boss and waypoint sequences.
			CurrentWorld = HoloMapDataLoader.GetWorldById(worldPosition.worldId);
			HoloMapArea holoMapArea = SpawnArea(worldPosition.gridX, worldPosition.gridY);
			holoMapArea.OnAreaEnabled();
			PlayerMarker.Instance.SetPosition(holoMapArea.CenterPosition);
			base.StartCoroutine(HoloGameMap.Instance.FlickerHoloElements(true, 2));
			Part3SaveData.Data.playerPos = new Part3SaveData.WorldPosition(worldPosition);
		}

		public void MarkAudioConfigChanged()
		{
			currentAudioConfig = HoloMapArea.AudioLoopsConfig.NonMapConfig;
		}

		private IEnumerator MoveAreasSequence(int newX, int newY, HoloMapArea fromArea, LookDirection direction, Vector3 slideAmount)
		{
			MovingAreas = true;
			Singleton<ViewManager>.Instance.SwitchToView(View.MapDefault, false, true);
			fromArea.transform.parent = null;
			// For a slideAmount of (1,0,0), the old area ends 0.25 units toward -x, while the new
			// area starts 0.25 toward +x and tweens back to the origin over 0.1 s.
			Tween.Position(fromArea.transform, fromArea.transform.position + slideAmount * -0.25f, 0.2f, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
			Coroutine flickerOffCoroutine = base.StartCoroutine(HoloGameMap.Instance.FlickerHoloElements(false, 1));
			// The old area is destroyed 0.05 s later, and the new one is spawned only after that
			// wait and one more frame.
			Object.Destroy(fromArea.gameObject, 0.05f);
			yield return new WaitForSeconds(0.05f);
			yield return new WaitForEndOfFrame();
			SpawnArea(newX, newY);
			// The marker enters at the new area's exit node for the opposite direction, if that
			// slot is not null; otherwise it keeps its position.
			MoveHoloMapAreaNode moveNode = CurrentArea.GetMoveNode(GetOppositeDirection(direction));
			if (moveNode != null)
			{
				PlayerMarker.Instance.SetPosition(moveNode.transform.position);
			}
			HoloMapPlayerMarker.Instance.SetHeightOffset(CurrentArea.HeightOffset);
			PlayerMarker.Instance.TurnToFacePoint(CurrentArea.CenterPosition, 0f);
			CurrentArea.transform.position += slideAmount * 0.25f;
			Tween.LocalPosition(CurrentArea.transform, Vector3.zero, 0.1f, 0f, Tween.EaseOut, Tween.LoopType.None, null, null, true);
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
			// The flicker-off coroutine is stopped before the new area flickers on, so the two do
			// not run together.
			base.StopCoroutine(flickerOffCoroutine);
			yield return HoloGameMap.Instance.FlickerHoloElements(true, 1);
			yield return PlayerMarker.Instance.MoveToPoint(CurrentArea.CenterPosition, true);
			yield return CurrentArea.PreEnterSequence();
			// The view lock is set again after each enter step and released only once the waypoint
			// sequence ends.
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
			yield return CurrentArea.ReachBossNodeSequence();
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
			yield return CurrentArea.ReachWaypointSequence();
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
			CurrentArea.OnAreaEnabled();
			MovingAreas = false;
			yield break;
		}

		private HoloMapArea SpawnArea(int gridX, int gridY)
		{
			// Requires a non-null cell. GridX and GridY are set before OnAreaActive because the
			// area's SaveData id is built from them.
			HoloMapWorldData.AreaData areaData = GetAreaData(gridX, gridY);
			HoloMapArea spawnedArea = Object.Instantiate<GameObject>(areaData.prefab).GetComponent<HoloMapArea>();
			spawnedArea.GridX = gridX;
			spawnedArea.GridY = gridY;
			spawnedArea.OnAreaActive();
			spawnedArea.transform.parent = base.transform;
			spawnedArea.transform.localPosition = Vector3.zero;
			spawnedArea.transform.localScale = Vector3.one;
			HoloGameMap.Instance.ScreenCamera.SpawnScreenPrefab(spawnedArea.ScreenPrefab);
			// Skipping unchanged configs lets loops keep playing across areas that share a config;
			// MarkAudioConfigChanged forces the next spawn to restart them.
			if (spawnedArea.AudioConfig != currentAudioConfig)
			{
				PlayAmbientAudio(spawnedArea.AudioConfig, 0f);
				currentAudioConfig = spawnedArea.AudioConfig;
			}
			// Set before TrySpawnBloodstainOnEnter, which compares the saved bloodstain cell with
			// CurrentArea.
			CurrentArea = spawnedArea;
			HoloGameMap.Instance.UpdateColors(false);
			TrySpawnBloodstainOnEnter();
			return spawnedArea;
		}

		/// <summary>
		/// normalizedTime is the start position of the ambience loops. None fades out loops 0 and
		/// 1, Default plays only loop 0 (new int[1] is {0}), TechTemple ignores normalizedTime, and
		/// NonMapConfig matches no case and changes nothing.
		/// </summary>
		public static void PlayAmbientAudio(HoloMapArea.AudioLoopsConfig loopsConfig, float normalizedTime)
		{
			switch (loopsConfig)
			{
			case HoloMapArea.AudioLoopsConfig.None:
				AudioController.Instance.FadeOutLoop(0.75f, new int[]
				{
					0,
					1
				});
				break;
			case HoloMapArea.AudioLoopsConfig.Default:
			{
				AudioController.Instance.StopAllLoops();
				AudioController.Instance.SetLoopAndPlay("part3_ambience", 0, true, true);
				AudioController.Instance.SetLoopVolumeImmediate(0f, 0);
				AudioController.Instance.SetLoopTimeNormalized(normalizedTime, 0);
				AudioController.Instance.FadeInLoop(1f, 0.7f, new int[1]);
				break;
			}
			case HoloMapArea.AudioLoopsConfig.Undead:
			{
				string secondaryTrackId = "part3_ambience_undead";
				PlayMultiTrackAmbience(secondaryTrackId, normalizedTime);
				break;
			}
			case HoloMapArea.AudioLoopsConfig.Nature:
			{
				string secondaryTrackId = "part3_ambience_nature";
				PlayMultiTrackAmbience(secondaryTrackId, normalizedTime);
				break;
			}
			case HoloMapArea.AudioLoopsConfig.Tech:
			{
				string secondaryTrackId = "part3_ambience_tech";
				PlayMultiTrackAmbience(secondaryTrackId, normalizedTime);
				break;
			}
			case HoloMapArea.AudioLoopsConfig.Wizard:
			{
				string secondaryTrackId = "part3_ambience_wizard";
				PlayMultiTrackAmbience(secondaryTrackId, normalizedTime);
				break;
			}
			case HoloMapArea.AudioLoopsConfig.TechTemple:
			{
				AudioController.Instance.StopAllLoops();
				AudioController.Instance.SetLoopAndPlay("factory_ambience", 0, true, true);
				AudioController.Instance.SetLoopVolumeImmediate(0f, 0);
				AudioController.Instance.SetLoopVolume(1f, 1f, 0, true);
				break;
			}
			}
		}

		private static void PlayMultiTrackAmbience(string secondaryTrackId, float normalizedTime)
		{
			// Both loops start silent at the same normalized time so they stay in step, then fade
			// in together with 0.5 where the single-track Default case uses 0.7.
			AudioController.Instance.StopAllLoops();
			AudioController.Instance.SetLoopAndPlay("part3_ambience", 0, true, true);
			AudioController.Instance.SetLoopVolumeImmediate(0f, 0);
			AudioController.Instance.SetLoopTimeNormalized(normalizedTime, 0);
			AudioController.Instance.SetLoopAndPlay(secondaryTrackId, 1, true, true);
			AudioController.Instance.SetLoopVolumeImmediate(0f, 1);
			AudioController.Instance.SetLoopTimeNormalized(normalizedTime, 1);
			AudioController.Instance.FadeInLoop(1f, 0.5f, new int[]
			{
				0,
				1
			});
		}

		private void TrySpawnBloodstainOnEnter()
		{
			Part3SaveData.WorldPosition bloodstainPos = Part3SaveData.Data.bloodstainPos;
			// Respawns only while the player has lives left and the saved bloodstain position
			// matches this world and cell.
			if (bloodstainPos != null && Part3SaveData.Data.playerLives > 0 && CurrentWorld.Id == bloodstainPos.worldId && CurrentArea.GridX == bloodstainPos.gridX && CurrentArea.GridY == bloodstainPos.gridY)
			{
				SpawnBloodstain(true);
			}
		}

		private int[] GetMovementGridCoords(int currentX, int currentY, LookDirection direction)
		{
			int newX = currentX;
			int newY = currentY;
			switch (direction)
			{
			case LookDirection.North:
				// North decreases Y and South increases it. There is no bounds check here, e.g.
				// (0,0) moving West gives (-1,0), which GetAreaData rejects.
				newY--;
				break;
			case LookDirection.East:
				newX++;
				break;
			case LookDirection.South:
				newY++;
				break;
			case LookDirection.West:
				newX--;
				break;
			}
			return new int[]
			{
				newX,
				newY
			};
		}

		private HoloMapWorldData.AreaData GetAreaData(int gridX, int gridY)
		{
			// Checks both array dimensions and returns null outside the grid or for an empty cell.
			if (gridX >= 0 && gridX < CurrentWorld.areas.GetLength(0) && gridY >= 0 && gridY < CurrentWorld.areas.GetLength(1) && CurrentWorld.areas[gridX, gridY] != null)
			{
				return CurrentWorld.areas[gridX, gridY];
			}
			return null;
		}

		private LookDirection GetOppositeDirection(LookDirection dir)
		{
			// Adds 2 modulo 4 to the direction's value, e.g. 3 becomes 1 and 1 becomes 3.
			return (LookDirection)(((int)dir + 2) % 4);
		}
	}
}
