/*
 * Runs one area of the holo map: its save record, its four exit nodes, its waypoint station, its
 * boss node and its scenery shadows. The area manager instantiates the prefab, sets GridX and
 * GridY, then calls OnAreaActive to load the area's child nodes into the MapNodeManager list.
 * After the move animation the manager runs PreEnterSequence, ReachBossNodeSequence and
 * ReachWaypointSequence, and then OnAreaEnabled reveals the nodes. Per-area progress lives in a
 * MapAreaStateData entry in Part3SaveData, found by an id built from the object name and grid
 * cell, while the checkpoint is keyed by the current world id.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class HoloMapArea : ManagedBehaviour
	{
		private Part3SaveData.MapAreaStateData saveData;

		[SerializeField]
		private AudioLoopsConfig audioLoopsConfig = AudioLoopsConfig.Default;

		[SerializeField]
		private List<MoveHoloMapAreaNode> moveAreaNodes;

		[SerializeField]
		private Vector2 centerOffset;

		[SerializeField]
		private float heightOffset;

		[SerializeField]
		private Color mainColor;
		[SerializeField]
		private Color lightColor;
		[SerializeField]
		private Material sceneryShadowMat;

		[SerializeField]
		private GameObject screenPrefab;

		[Header("Special Behaviour")]
		[SerializeField]
		private HoloAreaSpecialSequencer specialSequencer;

		[SerializeField]
		private Animator waypointStation;

		[SerializeField]
		private HoloMapBossNode bossNode;

		[SerializeField]
		private bool activateBossOnEnter = true;

		/// <summary>
		/// Played by PreEnterSequence only while SaveData.visited is still false; null or empty
		/// plays nothing.
		/// </summary>
		[SerializeField]
		private string firstEnterDialogueId;

		/// <summary>
		/// Set once the boss intro starts; while it is true, OnAreaEnabled leaves the area's nodes
		/// hidden.
		/// </summary>
		private bool triggeringBossNode;

		public enum AudioLoopsConfig
		{
			None,
			Default,
			Undead,
			Nature,
			Tech,
			Wizard,
			TechTemple,
			NonMapConfig
		}

		public bool HasWaypoint
		{
			get
			{
				return waypointStation != null;
			}
		}

		public bool CheckpointCleared
		{
			get
			{
				return Part3SaveData.Data.reachedCheckpoints.Contains(CheckpointId);
			}
		}

		public string SaveId
		{
			get
			{
				// Name plus grid cell, e.g. name "Area" at (2,3) gives "Area(2,3)"; GridX and
				// GridY must be set before SaveData is first read, or the lookup uses cell (0,0).
				return GetAreaSaveId(gameObject.name, GridX, GridY);
			}
		}

		public string CheckpointId
		{
			get
			{
				// Uses the player's current world id, so every area in a world shares one
				// checkpoint.
				return Part3SaveData.Data.playerPos.worldId;
			}
		}

		public int GridX { get; set; }

		public int GridY { get; set; }

		public Transform SceneryParent
		{
			get
			{
				return transform.Find("Scenery");
			}
		}

		public Part3SaveData.MapAreaStateData SaveData
		{
			get
			{
				// Lazily binds to the save entry whose id matches SaveId, creating and appending
				// one when none exists, so the same area spawned again in the same cell reuses its
				// record.
				if (saveData == null)
				{
					saveData = Part3SaveData.Data.areaData.Find((Part3SaveData.MapAreaStateData x) => x.id == SaveId);
					if (saveData == null)
					{
						saveData = new Part3SaveData.MapAreaStateData(this, CheckpointId);
						Part3SaveData.Data.areaData.Add(saveData);
					}
				}
				return saveData;
			}
		}

		public HoloMapArea.AudioLoopsConfig AudioConfig
		{
			get
			{
				return audioLoopsConfig;
			}
		}

		public List<MoveHoloMapAreaNode> DirectionNodes
		{
			get
			{
				return moveAreaNodes;
			}
		}

		public Vector3 CenterPosition
		{
			get
			{
				return base.transform.position + new Vector3(centerOffset.x, 0f, centerOffset.y);
			}
		}

		public float HeightOffset
		{
			get
			{
				return heightOffset;
			}
		}

		public Color MainColor
		{
			get
			{
				return mainColor;
			}
		}

		public Color LightColor
		{
			get
			{
				return lightColor;
			}
		}

		public GameObject ScreenPrefab
		{
			get
			{
				return screenPrefab;
			}
		}

		public HoloMapBossNode BossNode
		{
			get
			{
				return bossNode;
			}
		}

		private void Start()
		{
			if (HasWaypoint && Part3SaveData.Data.reachedCheckpoints.Contains(CheckpointId))
			{
				ShowWaypointReached();
			}
			SpawnSceneryShadows();
		}

		public static string GetAreaSaveId(string name, int x, int y)
		{
			return string.Concat(new string[]
			{
				name,
				"(",
				x.ToString(),
				",",
				y.ToString(),
				")"
			});
		}

		/// <summary>
		/// Indexes moveAreaNodes by the direction's integer value, so the serialized list order
		/// must follow LookDirection; returns null for a slot cleared by ForceDisableDirectionNode.
		/// </summary>
		public MoveHoloMapAreaNode GetMoveNode(LookDirection direction)
		{
			return moveAreaNodes[(int)direction];
		}

		public void OnAreaActive()
		{
			List<MapNode> areaNodes = new List<MapNode>(GetComponentsInChildren<HoloMapNode>());
			Singleton<MapNodeManager>.Instance.nodes = areaNodes;
			// Hides every node immediately before completed ones are dropped from the list, so
			// completed nodes stay hidden; OnAreaEnabled later reveals only the nodes still
			// listed.
			SetNodesHidden(true, true);
			Singleton<MapNodeManager>.Instance.nodes.RemoveAll((MapNode x) => (x as HoloMapNode).Completed);
			if (specialSequencer != null)
			{
				specialSequencer.OnAreaEntered();
			}
			// Needs at least four slots. An exit is shown only if the world grid has an area on
			// that side, and an exit already in clearedDirections loses its node data.
			for (int i = 0; i < 4; i++)
			{
				if (moveAreaNodes[i] != null)
				{
					moveAreaNodes[i].gameObject.SetActive(Singleton<HoloMapAreaManager>.Instance.HasAreaInDirection((LookDirection)i, this));
					if (moveAreaNodes[i].HasNodeData && SaveData.clearedDirections.Contains((LookDirection)i))
					{
						moveAreaNodes[i].ClearNodeData();
					}
					moveAreaNodes[i].UpdateAdditionalIcon();
				}
			}
		}

		public void OnAreaEnabled()
		{
			// Runs after PreEnterSequence in the move sequence, so the first-enter dialogue sees
			// visited as false on the first such entry and true afterwards.
			SaveData.visited = true;
			if (!triggeringBossNode)
			{
				SetNodesHidden(false, false);
			}
		}

		public void HideDirectionNodes()
		{
			moveAreaNodes.ForEach(delegate (MoveHoloMapAreaNode x)
			{
				if (x != null)
				{
					x.gameObject.SetActive(false);
				}
			});
		}

		/// <summary>
		/// Nulling the slot makes OnAreaActive and HideDirectionNodes skip it, and makes
		/// GetMoveNode return null for that direction.
		/// </summary>
		public void ForceDisableDirectionNode(LookDirection direction)
		{
			if (moveAreaNodes[(int)direction] != null)
			{
				moveAreaNodes[(int)direction].gameObject.SetActive(false);
				moveAreaNodes[(int)direction] = null;
			}
		}

		public IEnumerator PreEnterSequence()
		{
			if (!SaveData.visited && !string.IsNullOrEmpty(firstEnterDialogueId))
			{
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent(firstEnterDialogueId, TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
			}
			if (specialSequencer != null)
			{
				yield return specialSequencer.PreEnteredSequence();
			}
			yield break;
		}

		/// <summary>
		/// Does nothing without a station. On the first arrival at this world's checkpoint it locks
		/// input, shows the tutorial once, animates the station, records the checkpoint, flickers
		/// the map and shows the dialogue; later arrivals only record the checkpoint and refresh
		/// items.
		/// </summary>
		public IEnumerator ReachWaypointSequence()
		{
			if (HasWaypoint)
			{
				if (!Part3SaveData.Data.reachedCheckpoints.Contains(CheckpointId))
				{
					Singleton<InteractionCursor>.Instance.InteractionDisabled = true;
					yield return new WaitForSeconds(0.5f);
					if (!ProgressionData.LearnedMechanic(MechanicsConcept.HoloMapCheckpoint))
					{
						yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("HoloMapReachedCheckpointFirstTime", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
						ProgressionData.SetMechanicLearned(MechanicsConcept.HoloMapCheckpoint);
					}
					Singleton<InteractionCursor>.Instance.InteractionDisabled = true;
					HoloGameMap.Instance.Jump();
					waypointStation.Play("activate", 0, 0f);
					AudioController.Instance.PlaySound2D("holomap_waypoint_activate", MixerGroup.TableObjectsSFX, 1f, 0f, null, null, null, null, false);
					yield return new WaitForSeconds(0.5f);
					Part3SaveData.Data.OnReachedCheckpoint(CheckpointId, true);
					TurnOnWaypointParticles();
					HoloGameMap.Instance.UpdateColors(false);
					yield return HoloGameMap.Instance.FlickerHoloElements(true, 4);
					yield return new WaitForSeconds(1f);
					Singleton<ItemsManager>.Instance.UpdateItems(false);
					yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("HoloMapReachedCheckpoint", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
					Singleton<InteractionCursor>.Instance.InteractionDisabled = false;
				}
				else
				{
					Part3SaveData.Data.OnReachedCheckpoint(CheckpointId, true);
					Singleton<ItemsManager>.Instance.UpdateItems(false);
				}
				if (specialSequencer != null)
				{
					yield return specialSequencer.OnWaypointReached();
				}
				// Saves unless a special sequencer exists and its SaveAfterWaypoint is false.
				if (specialSequencer == null || specialSequencer.SaveAfterWaypoint)
				{
					SaveManager.SaveToFile(true);
				}
			}
			yield break;
		}

		public IEnumerator ReachBossNodeSequence()
		{
			if (activateBossOnEnter && bossNode != null && !bossNode.Completed)
			{
				triggeringBossNode = true;
				yield return bossNode.BossIntroSequence();
			}
			yield break;
		}

		private void SpawnSceneryShadows()
		{
			MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
			// Renderers are collected before any copy is made, so the copies added under scenery
			// objects never get shadows of their own.
			Renderer[] sceneryRenderers = SceneryParent.GetComponentsInChildren<Renderer>();
			for (int i = 0; i < sceneryRenderers.Length; i++)
			{
				if (sceneryRenderers[i].tag != "HoloMapNoShadow" && sceneryRenderers[i].tag != "HoloMapFixedNoShadow")
				{
					GameObject shadow = Object.Instantiate<GameObject>(sceneryRenderers[i].gameObject);
					Renderer shadowRenderer = shadow.GetComponent<Renderer>();
					shadowRenderer.sharedMaterial = sceneryShadowMat;
					SineWaveMovement sineMovement = shadow.GetComponent<SineWaveMovement>();
					if (sineMovement != null)
					{
						Object.Destroy(sineMovement);
					}
					shadow.transform.parent = sceneryRenderers[i].transform;
					// After parenting to the original, the scale is reset so the copy matches it.
					// The copy is pushed away from the area origin by 1.5% of its offset and sits
					// 0.025 lower, e.g. a renderer 2 units along x gets a shadow at 2.03 along x.
					shadow.transform.localScale = Vector3.one;
					shadow.transform.position = sceneryRenderers[i].transform.position + (sceneryRenderers[i].transform.position - base.transform.position) * 0.015f + Vector3.down * 0.025f;
					shadow.transform.rotation = sceneryRenderers[i].transform.rotation;
					shadow.tag = "HoloMapFixedColor";
					// Alpha grows with squared distance from the area origin: 10 units away gives
					// 100 × 0.001 = 0.1. One property block is reused, with _Alpha set before each
					// renderer receives it.
					float alpha = (sceneryRenderers[i].transform.position - base.transform.position).sqrMagnitude * 0.001f;
					materialPropertyBlock.SetFloat("_Alpha", alpha);
					shadowRenderer.SetPropertyBlock(materialPropertyBlock);
				}
			}
		}

		private void ShowWaypointReached()
		{
			TurnOnWaypointParticles();
			// Starting at normalized time 1 shows the station already activated without replaying
			// the animation.
			waypointStation.Play("activate", 0, 1f);
		}

		private void TurnOnWaypointParticles()
		{
			// Passing true finds the particle object even while it is inactive.
			waypointStation.GetComponentInChildren<ParticleSystem>(true).gameObject.SetActive(true);
		}

		private void SetNodesHidden(bool hidden, bool immediate = false)
		{
			// Affects only the nodes currently in the manager's list, and casts each one to
			// HoloMapNode.
			Singleton<MapNodeManager>.Instance.nodes.ForEach(delegate (MapNode x)
			{
				(x as HoloMapNode).SetHidden(hidden, immediate);
			});
		}
	}
}
