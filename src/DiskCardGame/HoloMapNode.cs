/*
 * A clickable node on the holo map. On Awake it finds its parent area and builds its NodeData from
 * the serialized nodeType. Battle types become a CardBattleNodeData with difficulty and
 * starting-board setup, and card choice and trade types can receive fixed or gemified choices.
 * Completion is stored as this node's id in the area's save data. Hovering tints the node's
 * renderers, and a secret node stays on an invisible layer except while hovered.
 */
using System;
using System.Collections.Generic;
using Pixelplacement;
using Sirenix.OdinInspector;
using UnityEngine;

namespace DiskCardGame
{
	public class HoloMapNode : MapNode
	{
		protected virtual void Awake()
		{
			// Area must be assigned before Completed or SetCompleted are used, since both read the
			// area's save data.
			this.Area = base.GetComponentInParent<HoloMapArea>();
			this.AssignNodeData();
			// The first renderer's colour becomes the colour restored when hover ends. If the list
			// is empty, defaultColor stays the zero Color.
			if (this.nodeRenderers.Count > 0)
			{
				this.defaultColor = this.nodeRenderers[0].material.GetColor("_MainColor");
			}
			if (this.secret)
			{
				this.SetInvisible(true);
			}
		}

		public virtual void OnReturnToMap()
		{
		}

		public void SetDefaultColor(Color c)
		{
			this.defaultColor = c;
		}

		/// <summary>
		/// Hiding plays "select" and showing plays "show". With immediate, the animation starts at
		/// normalized time 1, so it jumps straight to its final pose.
		/// </summary>
		public void SetHidden(bool hidden, bool immediate = false)
		{
			Animator animator = base.GetComponent<Animator>();
			if (animator != null)
			{
				animator.Play(hidden ? "select" : "show", 0, immediate ? 1f : 0f);
			}
			base.SetActive(!hidden);
		}

		public void SetCompleted()
		{
			// The guard stops the id from being added to the save data twice. The node is also
			// removed from the manager's node list, disabled and deactivated.
			if (!this.Completed)
			{
				this.Area.SaveData.completedNodesIds.Add(this.nodeId);
				Singleton<MapNodeManager>.Instance.nodes.Remove(this);
				this.SetEnabled(false);
				base.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Scales the node up over 0.15s while it moves in two 0.15s legs through a midpoint raised
		/// 0.4 units. For example, start (0,0,0) and end (2,0,0) give midpoint (1,0.4,0). The node
		/// becomes clickable only when the second leg finishes, 0.3s after the call.
		/// </summary>
		public void PlaySpawnAnimation(Vector3 startPoint, Vector3 endPoint)
		{
			AudioController.Instance.PlaySound2D("holomap_node_selected", MixerGroup.TableObjectsSFX, 0.5f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.VerySmall), null, new AudioParams.Randomization(true), null, false);
			base.gameObject.SetActive(true);
			this.SetEnabled(false);
			base.transform.localScale = Vector3.zero;
			Tween.LocalScale(base.transform, Vector3.one, 0.15f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
			Vector3 midPoint = CustomMath.MidPoint(startPoint, endPoint) + Vector3.up * 0.4f;
			base.transform.position = startPoint;
			Tween.Position(base.transform, midPoint, 0.15f, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
			Tween.Position(base.transform, endPoint, 0.15f, 0.15f, Tween.EaseOut, Tween.LoopType.None, null, delegate
			{
				this.SetEnabled(true);
			}, true);
		}

		protected override void SetHoveringEffectsShown(bool shown)
		{
			if (shown)
			{
				AudioController.Instance.PlaySound2D("holomap_node_mouseover", MixerGroup.TableObjectsSFX, 0.5f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.VerySmall), null, new AudioParams.Randomization(true), null, false);
			}
			// A secret node becomes visible while the cursor is over it and invisible again when
			// the cursor leaves.
			if (this.secret)
			{
				this.SetInvisible(!shown);
			}
			foreach (Renderer rend in this.nodeRenderers)
			{
				// Inactive renderers are skipped. For active ones, any tween under the renderer's
				// instance id is stopped before a new 0.1s colour tween starts.
				if (rend.gameObject.activeInHierarchy)
				{
					Tween.Stop(rend.GetInstanceID());
					Tween.ShaderColor(rend.material, "_MainColor", shown ? GameColors.Instance.brightBlue : this.defaultColor, 0.1f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
				}
			}
		}

		protected override void OnCursorSelectEnd()
		{
			// Selection only goes through when no area move is in progress and the map is fully
			// unrolled.
			if (!Singleton<HoloMapAreaManager>.Instance.MovingAreas && HoloGameMap.Instance.FullyUnrolled)
			{
				base.OnCursorSelectEnd();
			}
		}

		protected override void OnSelected()
		{
			Part3SaveData.Data.nodesActivated++;
			// IsBattle is true only for MoveAreaBattle, so BossBattle and CardBattle nodes play
			// the regular selection sound.
			AudioController.Instance.PlaySound2D(this.IsBattle ? "holomap_encounter_select" : "holomap_node_selected", MixerGroup.TableObjectsSFX, 1f, 0f, null, null, null, null, false);
			this.SetHidden(true, false);
		}

		protected void AssignNodeData()
		{
			// MoveAreaBattle, BossBattle and CardBattle all get battle data. Types not listed
			// here, such as MoveArea, Shop or FastTravel, get a plain NodeData.
			switch (this.nodeType)
			{
			case HoloMapNode.NodeDataType.MoveAreaBattle:
			case HoloMapNode.NodeDataType.BossBattle:
				this.Data = this.CreateCardBattleData();
				break;
			case HoloMapNode.NodeDataType.CardBattle:
				this.Data = this.CreateCardBattleData();
				break;
			case HoloMapNode.NodeDataType.AddCardAbility:
				this.Data = new AddCardAbilityNodeData();
				break;
			case HoloMapNode.NodeDataType.CardChoice:
			{
				CardChoicesNodeData cardChoicesNodeData = new CardChoicesNodeData();
				this.SetCardChoiceNodeParams(cardChoicesNodeData);
				this.Data = cardChoicesNodeData;
				break;
			}
			case HoloMapNode.NodeDataType.AttachGem:
				this.Data = new AttachGemNodeData();
				break;
			case HoloMapNode.NodeDataType.OverclockCard:
				this.Data = new OverclockCardNodeData();
				break;
			case HoloMapNode.NodeDataType.CreateTransformer:
				this.Data = new CreateTransformerNodeData();
				break;
			case HoloMapNode.NodeDataType.UnlockItemBattery:
				this.Data = new UnlockPart3ItemNodeData();
				(this.Data as UnlockPart3ItemNodeData).itemUnlock = Part3SaveData.ItemUnlock.Battery;
				break;
			case HoloMapNode.NodeDataType.UnlockItemShieldGenerator:
				this.Data = new UnlockPart3ItemNodeData();
				(this.Data as UnlockPart3ItemNodeData).itemUnlock = Part3SaveData.ItemUnlock.ShieldGenerator;
				break;
			case HoloMapNode.NodeDataType.ModifySideDeck:
				this.Data = new ModifySideDeckNodeData();
				break;
			case HoloMapNode.NodeDataType.ModifySideDeckConduit:
				this.Data = new ModifySideDeckNodeData();
				(this.Data as ModifySideDeckNodeData).addConduitAbility = true;
				break;
			case HoloMapNode.NodeDataType.RecycleCard:
				this.Data = new RecycleCardNodeData();
				break;
			case HoloMapNode.NodeDataType.BuildACard:
				this.Data = new BuildACardNodeData();
				break;
			case HoloMapNode.NodeDataType.MoveAreaTrade:
			{
				TradeCardsNodeData tradeCardsNodeData = new TradeCardsNodeData();
				this.SetCardChoiceNodeParams(tradeCardsNodeData);
				this.Data = tradeCardsNodeData;
				break;
			}
			default:
				this.Data = new NodeData();
				break;
			}
		}

		/// <summary>
		/// Fixed choices replace the generated ones only when the list is non-empty. gemifyChoices
		/// can only switch the flag on. Trade nodes use this too, even though the inspector shows
		/// fixedChoices only for CardChoice.
		/// </summary>
		private void SetCardChoiceNodeParams(CardChoicesNodeData nodeData)
		{
			if (this.fixedChoices != null && this.fixedChoices.Count > 0)
			{
				nodeData.overrideChoices = new List<CardChoice>();
				foreach (CardInfo info in this.fixedChoices)
				{
					CardChoice newChoice = new CardChoice();
					newChoice.CardInfo = info;
					nodeData.overrideChoices.Add(newChoice);
				}
			}
			if (this.gemifyChoices)
			{
				nodeData.gemifyChoices = true;
			}
		}

		private CardBattleNodeData CreateCardBattleData()
		{
			// The serialized difficulty is added to the save's modifier. For example, 3 plus a
			// modifier of 1 gives 4.
			CardBattleNodeData battleData = new CardBattleNodeData
			{
				difficulty = this.encounterDifficulty + Part3SaveData.GetDifficultyModifier(),
				blueprint = this.blueprintData,
				specialBattleId = this.specialEncounterId
			};
			EncounterData.StartCondition advantage = new EncounterData.StartCondition();
			// By default each side has five empty slots. A terrain array replaces them only when
			// it is non-empty, and it is used as the same array object, not copied.
			advantage.cardsInPlayerSlots = new CardInfo[5];
			advantage.cardsInOpponentSlots = new CardInfo[5];
			if (this.playerTerrain != null || this.opponentTerrain != null)
			{
				if (this.playerTerrain != null && this.playerTerrain.Length != 0)
				{
					advantage.cardsInPlayerSlots = this.playerTerrain;
				}
				if (this.opponentTerrain != null && this.opponentTerrain.Length != 0)
				{
					advantage.cardsInOpponentSlots = this.opponentTerrain;
				}
			}
			// Bridge railings go in slots 0 and 4 on both sides and in the opponent's queue. A
			// terrain array used with bridgeBattle therefore needs at least five entries, and the
			// railings are written into that array itself.
			if (this.bridgeBattle)
			{
				advantage.cardsInPlayerSlots[0] = CardLoader.GetCardByName("BridgeRailing");
				advantage.cardsInPlayerSlots[4] = CardLoader.GetCardByName("BridgeRailing");
				advantage.cardsInOpponentSlots[0] = CardLoader.GetCardByName("BridgeRailing");
				advantage.cardsInOpponentSlots[4] = CardLoader.GetCardByName("BridgeRailing");
				advantage.cardsInOpponentQueue = new CardInfo[5];
				advantage.cardsInOpponentQueue[0] = CardLoader.GetCardByName("BridgeRailing");
				advantage.cardsInOpponentQueue[4] = CardLoader.GetCardByName("BridgeRailing");
			}
			battleData.PredefinedStartConditions = new List<EncounterData.StartCondition>
			{
				advantage
			};
			return battleData;
		}

		private void SetInvisible(bool invisible)
		{
			// Includes inactive children, so renderers that are enabled later are already on the
			// right layer.
			foreach (Renderer childRenderer in base.GetComponentsInChildren<Renderer>(true))
			{
				childRenderer.gameObject.layer = LayerMask.NameToLayer(invisible ? "HoloMapInvisible" : "Default");
			}
		}

		public HoloMapArea Area { get; private set; }

		public virtual bool Completed
		{
			get
			{
				// False whenever Area is not set.
				return !(this.Area == null) && this.Area.SaveData.completedNodesIds.Contains(this.nodeId);
			}
		}

		public bool IsBattle
		{
			get
			{
				return this.nodeType == HoloMapNode.NodeDataType.MoveAreaBattle;
			}
		}

		public bool Secret
		{
			get
			{
				return this.secret;
			}
		}

		public HoloMapNode.NodeDataType NodeType
		{
			get
			{
				return this.nodeType;
			}
		}

		[Header("Map Node")]
		[SerializeField]
		private bool secret;

		[SerializeField]
		protected HoloMapNode.NodeDataType nodeType;

		/// <summary>
		/// An Odin inspector expression. It only decides which fields the inspector shows and has
		/// no effect at runtime.
		/// </summary>
		private const string ENABLE_BATTLE_PARAMS_EXPRESSION = "@nodeType == NodeDataType.MoveAreaBattle || nodeType == NodeDataType.BossBattle";

		[ShowIf("@nodeType == NodeDataType.MoveAreaBattle || nodeType == NodeDataType.BossBattle", true)]
		[SerializeField]
		private EncounterBlueprintData blueprintData;

		[ShowIf("@nodeType == NodeDataType.MoveAreaBattle || nodeType == NodeDataType.BossBattle", true)]
		[SerializeField]
		private int encounterDifficulty;

		[ShowIf("@nodeType == NodeDataType.MoveAreaBattle || nodeType == NodeDataType.BossBattle", true)]
		[SerializeField]
		protected string specialEncounterId;

		[ShowIf("@nodeType == NodeDataType.MoveAreaBattle || nodeType == NodeDataType.BossBattle", true)]
		[SerializeField]
		private CardInfo[] playerTerrain;

		[ShowIf("@nodeType == NodeDataType.MoveAreaBattle || nodeType == NodeDataType.BossBattle", true)]
		[SerializeField]
		private CardInfo[] opponentTerrain;

		[ShowIf("@nodeType == NodeDataType.MoveAreaBattle || nodeType == NodeDataType.BossBattle", true)]
		[SerializeField]
		private bool bridgeBattle;

		[ShowIf("nodeType", HoloMapNode.NodeDataType.CardChoice, true)]
		[SerializeField]
		private List<CardInfo> fixedChoices;

		[ShowIf("@nodeType == NodeDataType.CardChoice || nodeType == NodeDataType.MoveAreaTrade", true)]
		[SerializeField]
		private bool gemifyChoices;

		[SerializeField]
		private List<Renderer> nodeRenderers;

		private Color defaultColor;

		/// <summary>
		/// Unity stores enum fields as their underlying numbers, so adding members anywhere but
		/// just before NUM_TYPES would change the type of nodes already saved in scenes.
		/// </summary>
		public enum NodeDataType
		{
			MoveArea,
			MoveAreaBattle,
			CardBattle,
			AddCardAbility,
			CardChoice,
			UnlockItemBattery,
			OverclockCard,
			BossBattle,
			CreateTransformer,
			UnlockItemShieldGenerator,
			AttachGem,
			FastTravel,
			Waypoint,
			Shop,
			ModifySideDeck,
			RecycleCard,
			BuildACard,
			ModifySideDeckConduit,
			GainCurrency,
			MoveAreaTrade,
			MoveAreaResetBots,
			NUM_TYPES
		}
	}
}
