/*
 * Runs one card battle from start to finish as a single coroutine. A StartGame overload picks or
 * builds the encounter, spawns the opponent and launches GameSequence. GameSequence runs setup,
 * then alternates player and opponent turns until the scale balance reaches ±5 or someone
 * surrenders. It then takes lives from the opponent and loops until GameIsOver, then runs cleanup.
 * An optional SpecialBattleSequencer component is added per battle and called at fixed hook points
 * throughout. The hand, board, resources, life scales and triggers are reached through their
 * singletons, and the public flags here let other code ask which phase is active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
	public class TurnManager : Singleton<TurnManager>
	{
		public Opponent Opponent
		{
			get
			{
				return this.opponent;
			}
		}

		/// <summary>
		/// Set to Draw at the start of each player turn, then Main, Combat and End as PlayerTurn
		/// advances; it is not reset during the opponent's turn.
		/// </summary>
		public TurnManager.PlayerTurnPhase PlayerPhase { get; private set; }

		public bool IsSetupPhase { get; private set; }

		public bool IsPlayerTurn { get; private set; }

		public bool IsPlayerDrawPhase
		{
			get
			{
				return this.IsPlayerTurn && this.PlayerPhase == TurnManager.PlayerTurnPhase.Draw;
			}
		}

		public bool IsPlayerMainPhase
		{
			get
			{
				// False during setup and once cleanup has set GameEnding, so input that checks
				// this stops as soon as the battle is decided.
				return this.IsPlayerTurn && !this.IsSetupPhase && this.PlayerPhase == TurnManager.PlayerTurnPhase.Main && !this.GameEnding;
			}
		}

		public bool GameEnding { get; private set; }

		public bool GameEnded { get; private set; }

		public bool PlayerWon { get; private set; }

		public bool PlayerCanInitiateCombat { get; private set; }

		/// <summary>
		/// Publicly settable; setting it true makes LifeLossConditionsMet and GameIsOver true,
		/// which ends the turn loop and the game.
		/// </summary>
		public bool PlayerSurrendered { get; set; }

		public SpecialBattleSequencer SpecialSequencer { get; private set; }

		/// <summary>
		/// Write-only from outside; CleanupPhase and TransitionToNextGameState read it, and it is
		/// cleared after being used once.
		/// </summary>
		public SpecialNodeData PostBattleSpecialNode { private get; set; }

		public int TurnNumber { get; private set; }

		public int DamageDealtThisTurn
		{
			get
			{
				return this.CombatPhaseManager.DamageDealtThisPhase;
			}
		}

		public CombatPhaseManager CombatPhaseManager
		{
			get
			{
				// Looked up with GetComponent on every access, so the combat manager must live on
				// the same GameObject as this singleton.
				return base.GetComponent<CombatPhaseManager>();
			}
		}

		public List<CardInfo> TalkingCardsDrawnThisGame
		{
			get
			{
				return this.talkingCardsDrawnThisGame;
			}
		}

		public void StartGame(CardBattleNodeData nodeData)
		{
			// A special sequencer, if the node names one, gets first chance to supply the
			// encounter; EncounterBuilder is only the fallback.
			this.UpdateSpecialSequencer(nodeData.specialBattleId);
			EncounterData encounterData = null;
			if (this.SpecialSequencer != null)
			{
				encounterData = this.SpecialSequencer.BuildCustomEncounter(nodeData);
			}
			if (encounterData == null)
			{
				encounterData = EncounterBuilder.Build(nodeData, nodeData.PredefinedStartConditions != null);
				// Node start conditions replace whatever the builder produced; the builder is also
				// told via its second argument that they exist.
				if (nodeData.PredefinedStartConditions != null)
				{
					encounterData.startConditions = nodeData.PredefinedStartConditions;
				}
			}
			// The node's blueprint is copied only when the encounter has none, whereas difficulty
			// is always overwritten from the node.
			if (nodeData.blueprint != null && encounterData.Blueprint == null)
			{
				encounterData.Blueprint = nodeData.blueprint;
			}
			encounterData.Difficulty = nodeData.difficulty;
			this.StartGame(encounterData);
		}

		public void StartGame(EncounterData encounterData, string specialBattleId)
		{
			this.UpdateSpecialSequencer(specialBattleId);
			EncounterData customEncounter = null;
			if (this.SpecialSequencer != null)
			{
				// No node data exists on this path, so the sequencer's BuildCustomEncounter
				// receives null; a non-null result takes precedence over the passed encounter.
				customEncounter = this.SpecialSequencer.BuildCustomEncounter(null);
			}
			if (customEncounter != null)
			{
				this.StartGame(customEncounter);
				return;
			}
			this.StartGame(encounterData);
		}

		public void StartGame(EncounterData encounterData)
		{
			// GameEnded is cleared before the opponent spawns so callers polling it see the new
			// battle as running right away.
			this.GameEnded = false;
			this.CreateOpponent(encounterData);
			base.StartCoroutine(this.GameSequence(encounterData));
		}

		public void OnCombatBellRang()
		{
			// Only raises a flag; the main-phase loop in PlayerTurn polls it each frame and clears
			// it when combat begins.
			this.playerInitiatedCombat = true;
		}

		private void CreateOpponent(EncounterData encounterData)
		{
			this.opponent = Opponent.SpawnOpponent(encounterData);
		}

		private void UpdateSpecialSequencer(string specialBattleId)
		{
			// The previous battle's sequencer component is removed first, so at most one is
			// attached when a new game starts.
			UnityEngine.Object.Destroy(this.SpecialSequencer);
			this.SpecialSequencer = null;
			if (!string.IsNullOrEmpty(specialBattleId))
			{
				// The id is resolved as a type name in the DiskCardGame namespace and attached as
				// a component on this GameObject.
				Type type = CustomType.GetType("DiskCardGame", specialBattleId);
				this.SpecialSequencer = (base.gameObject.AddComponent(type) as SpecialBattleSequencer);
			}
		}

		private void ResetGameVars()
		{
			this.GameEnding = false;
			this.PlayerCanInitiateCombat = false;
			this.PlayerSurrendered = false;
			this.TurnNumber = 0;
			// The list instance is kept and emptied, so references obtained from
			// TalkingCardsDrawnThisGame stay valid across games.
			this.TalkingCardsDrawnThisGame.Clear();
			Singleton<GlobalTriggerHandler>.Instance.ResetStackSizeAndTriggerCount();
		}

		/// <summary>
		/// Index i of each start-condition array maps to board slot i; a null entry leaves that
		/// slot empty. Queue entries are queued against opponent slot i rather than placed on the
		/// board. Example: cardsInOpponentQueue [null, X] queues X above opponent slot 1.
		/// </summary>
		private IEnumerator PlacePreSetCards(EncounterData encounterData)
		{
			foreach (EncounterData.StartCondition startCondition in encounterData.startConditions)
			{
				for (int i = 0; i < startCondition.cardsInPlayerSlots.Length; i++)
				{
					CardInfo card = startCondition.cardsInPlayerSlots[i];
					if (card != null)
					{
						CardSlot slot = Singleton<BoardManager>.Instance.PlayerSlotsCopy[i];
						yield return Singleton<BoardManager>.Instance.CreateCardInSlot(card, slot, 0.25f, true);
						yield return new WaitForSeconds(0.1f);
					}
				}
				for (int i = 0; i < startCondition.cardsInOpponentSlots.Length; i++)
				{
					CardInfo card = startCondition.cardsInOpponentSlots[i];
					if (card != null)
					{
						CardSlot slot = Singleton<BoardManager>.Instance.OpponentSlotsCopy[i];
						yield return Singleton<BoardManager>.Instance.CreateCardInSlot(card, slot, 0.25f, true);
						yield return new WaitForSeconds(0.1f);
					}
				}
				for (int i = 0; i < startCondition.cardsInOpponentQueue.Length; i++)
				{
					CardInfo card = startCondition.cardsInOpponentQueue[i];
					if (card != null)
					{
						CardSlot slot = Singleton<BoardManager>.Instance.OpponentSlotsCopy[i];
						yield return this.opponent.QueueCard(card, slot, true, false, true);
						yield return new WaitForSeconds(0.1f);
					}
				}
			}
			yield break;
		}

		/// <summary>
		/// Trace: the balance reaches 5, so the inner loop exits and ScalesTippedToOpponent is
		/// true. The opponent drops one life, and its life-lost sequence plays. The reset is shown
		/// only if lives remain. If the balance instead reaches -5, or either side surrenders,
		/// nothing is deducted, and GameIsOver ends the outer loop.
		/// </summary>
		private IEnumerator GameSequence(EncounterData encounterData)
		{
			this.ResetGameVars();
			// One frame passes after resetting state before any setup coroutines start.
			yield return new WaitForEndOfFrame();
			yield return this.SetupPhase(encounterData);
			while (!this.GameIsOver())
			{
				while (!this.LifeLossConditionsMet())
				{
					TurnNumber++;
					yield return this.PlayerTurn();
					// Checked between the two turns so that a decisive player turn skips the
					// opponent's turn entirely.
					if (this.LifeLossConditionsMet())
					{
						break;
					}
					yield return this.OpponentTurn();
				}
				if (this.ScalesTippedToOpponent())
				{
					this.opponent.NumLives--;
					if (this.SpecialSequencer != null)
					{
						yield return this.SpecialSequencer.OpponentLifeLost();
					}
					yield return this.opponent.LifeLostSequence();
					if (this.opponent.NumLives > 0)
					{
						yield return Singleton<LifeManager>.Instance.ShowResetSequence();
					}
					yield return this.opponent.PostResetScalesSequence();
				}
			}
			yield return this.CleanupPhase();
			this.GameEnded = true;
			yield break;
		}

		private IEnumerator SetupPhase(EncounterData encounterData)
		{
			this.IsSetupPhase = true;
			Singleton<PlayerHand>.Instance.PlayingLocked = true;
			if (this.SpecialSequencer != null)
			{
				yield return this.SpecialSequencer.PreBoardSetup();
			}
			yield return new WaitForSeconds(0.15f);
			// Scales are shown on start unless a sequencer exists and opts out via
			// ShowScalesOnStart.
			yield return Singleton<LifeManager>.Instance.Initialize(this.SpecialSequencer == null || this.SpecialSequencer.ShowScalesOnStart);
			if (ProgressionData.LearnedMechanic(MechanicsConcept.Rulebook) && Singleton<TableRuleBook>.Instance != null)
			{
				Singleton<TableRuleBook>.Instance.SetOnBoard(true);
			}
			// Board and resources set up concurrently and are not awaited; the 0.2 s wait and the
			// intro sequence run while they proceed.
			base.StartCoroutine(Singleton<BoardManager>.Instance.Initialize());
			base.StartCoroutine(Singleton<ResourcesManager>.Instance.Setup());
			yield return new WaitForSeconds(0.2f);
			yield return this.opponent.IntroSequence(encounterData);
			// Pre-set cards are also placed concurrently, overlapping the boons, deck setup and
			// opening draw that follow.
			base.StartCoroutine(this.PlacePreSetCards(encounterData));
			if (Singleton<BoonsHandler>.Instance != null)
			{
				yield return Singleton<BoonsHandler>.Instance.ActivatePreCombatBoons();
			}
			if (this.SpecialSequencer != null)
			{
				yield return this.SpecialSequencer.PreDeckSetup();
			}
			Singleton<PlayerHand>.Instance.Initialize();
			yield return Singleton<CardDrawPiles>.Instance.Initialize();
			if (this.SpecialSequencer != null)
			{
				yield return this.SpecialSequencer.PreHandDraw();
			}
			// Any fixed hand from GetFixedHand is passed to the opening draw.
			yield return Singleton<CardDrawPiles>.Instance.DrawOpeningHand(this.GetFixedHand());
			if (this.opponent.QueueFirstCardBeforePlayer)
			{
				yield return this.opponent.QueueNewCards(true, false);
			}
			// Clearing this is what lets IsPlayerMainPhase become true once the first player turn
			// reaches Main.
			this.IsSetupPhase = false;
			yield break;
		}

		/// <summary>
		/// A non-null list from the sequencer wins and leaves rigged draws untouched. Otherwise
		/// each rigged name is matched against the current deck; names with no match are skipped,
		/// and the rigged list is emptied so it affects only this game. Example: rigged ["A","B"]
		/// with only A in the deck yields [A].
		/// </summary>
		private List<CardInfo> GetFixedHand()
		{
			List<CardInfo> fixedHand = null;
			if (this.SpecialSequencer != null)
			{
				fixedHand = this.SpecialSequencer.GetFixedOpeningHand();
			}
			if (fixedHand == null)
			{
				fixedHand = new List<CardInfo>();
				using (List<string>.Enumerator enumerator = SaveManager.SaveFile.RiggedDraws.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						string riggedDrawCardName = enumerator.Current;
						CardInfo cardFromCards = SaveManager.SaveFile.CurrentDeck.Cards.Find((CardInfo x) => x.name == riggedDrawCardName);
						if (cardFromCards != null)
						{
							fixedHand.Add(cardFromCards);
						}
					}
				}
				SaveManager.SaveFile.RiggedDraws.Clear();
			}
			return fixedHand;
		}

		private IEnumerator CleanupPhase()
		{
			// Decided once here; a win means the opponent is out of lives or surrendered, and
			// every later step branches on this value.
			this.PlayerWon = this.PlayerIsWinner();
			this.GameEnding = true;
			// Only losses against an opponent with a blueprint are reported, along with the turn
			// reached.
			if (!this.PlayerWon && this.opponent != null && this.opponent.Blueprint != null)
			{
				AnalyticsManager.SendFailedEncounterEvent(this.opponent.Blueprint, this.opponent.Difficulty, this.TurnNumber);
			}
			if (this.SpecialSequencer != null)
			{
				yield return this.SpecialSequencer.PreCleanUp();
			}
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
			if (this.PlayerWon && this.PostBattleSpecialNode == null)
			{
				Singleton<ViewManager>.Instance.SwitchToView(Singleton<GameFlowManager>.Instance != null ? View.GBCScanner : View.GBCBattle, false, false);
			}
			else
			{
				Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
			}
			yield return new WaitForSeconds(0.1f);
			// Hand and draw piles clean up concurrently while the opponent's cleanup and outro are
			// awaited.
			base.StartCoroutine(Singleton<PlayerHand>.Instance.CleanUp());
			base.StartCoroutine(Singleton<CardDrawPiles>.Instance.CleanUp());
			yield return this.opponent.CleanUp();
			yield return this.opponent.OutroSequence(this.PlayerWon);
			base.StartCoroutine(Singleton<BoardManager>.Instance.CleanUp());
			base.StartCoroutine(Singleton<ResourcesManager>.Instance.CleanUp());
			if (Singleton<TableRuleBook>.Instance != null)
			{
				Singleton<TableRuleBook>.Instance.SetOnBoard(false);
			}
			yield return Singleton<LifeManager>.Instance.CleanUp();
			if (this.SpecialSequencer != null)
			{
				yield return this.SpecialSequencer.GameEnd(this.PlayerWon);
			}
			if (!this.PlayerWon && Singleton<GameFlowManager>.Instance != null)
			{
				yield return Singleton<GameFlowManager>.Instance.PlayerLostBattleSequence(this.opponent);
			}
			// In part 3 a win raises the bounty by 10.
			if (this.PlayerWon && SaveManager.SaveFile.IsPart3)
			{
				Part3SaveData.Data.IncreaseBounty(10);
			}
			// The opponent object is destroyed before the scene transition, so nothing after this
			// line may use this.opponent.
			UnityEngine.Object.Destroy(this.opponent.gameObject);
			if (Singleton<GameFlowManager>.Instance != null)
			{
				yield return this.TransitionToNextGameState();
			}
			Singleton<PlayerHand>.Instance.SetShown(false, false);
			UnityEngine.Object.Destroy(this.SpecialSequencer);
			yield break;
		}

		private IEnumerator TransitionToNextGameState()
		{
			// A pending special node takes over the transition and is cleared so it fires only
			// once; otherwise the view switches and the map loads.
			if (this.PostBattleSpecialNode != null)
			{
				Singleton<GameFlowManager>.Instance.TransitionToGameState(GameState.SpecialCardSequence, this.PostBattleSpecialNode);
				this.PostBattleSpecialNode = null;
			}
			else
			{
				Singleton<ViewManager>.Instance.SwitchToView((Singleton<GameFlowManager>.Instance == null) ? View.GBCBattle : View.GBCScanner, false, true);
				yield return new WaitForSeconds(0.1f);
				Singleton<GameFlowManager>.Instance.TransitionToGameState(GameState.Map, null);
			}
			yield break;
		}

		private IEnumerator PlayerTurn()
		{
			if (Singleton<PlayerHand>.Instance != null)
			{
				Singleton<PlayerHand>.Instance.PlayingLocked = true;
			}
			this.IsPlayerTurn = true;
			this.PlayerPhase = TurnManager.PlayerTurnPhase.Draw;
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
			yield return this.DoUpkeepPhase(true);
			// In parts 2 and 3, max energy grows by 1 each player turn and energy is refilled. The
			// energy view is shown first only in part 3 when energy is below max.
			if (SaveManager.SaveFile.IsPart2 || SaveManager.SaveFile.IsPart3)
			{
				bool showEnergyModule = (!Singleton<ResourcesManager>.Instance.EnergyAtMax || Singleton<ResourcesManager>.Instance.PlayerEnergy < Singleton<ResourcesManager>.Instance.PlayerMaxEnergy) && SaveManager.SaveFile.IsPart3;
				if (showEnergyModule)
				{
					Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, true);
					yield return new WaitForSeconds(0.1f);
				}
				yield return Singleton<ResourcesManager>.Instance.AddMaxEnergy(1);
				yield return Singleton<ResourcesManager>.Instance.RefreshEnergy();
				if (showEnergyModule)
				{
					yield return new WaitForSeconds(0.25f);
					Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
				}
			}
			// No draw on turn 1, because the opening hand was already drawn during setup.
			if (Singleton<PlayerHand>.Instance != null && this.TurnNumber > 1)
			{
				yield return Singleton<CardDrawPiles>.Instance.DrawPhaseSequence();
			}
			yield return this.opponent.TryOfferSurrender();
			this.PlayerPhase = TurnManager.PlayerTurnPhase.Main;
			yield return new WaitForSeconds(0.25f);
			if (this.SpecialSequencer != null)
			{
				yield return this.SpecialSequencer.PlayerPostDraw();
			}
			// From here until DoCombatPhase clears it, the player is allowed to ring the bell and
			// the hand is unlocked.
			this.PlayerCanInitiateCombat = true;
			if (Singleton<PlayerHand>.Instance != null)
			{
				Singleton<PlayerHand>.Instance.PlayingLocked = false;
			}
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
			while (!this.playerInitiatedCombat)
			{
				// The main phase can also end without the bell, once the balance or a surrender
				// decides the round and all pending triggers have resolved.
				if (this.LifeLossConditionsMet() && Singleton<GlobalTriggerHandler>.Instance.StackSize == 0)
				{
					yield break;
				}
				yield return new WaitForEndOfFrame();
			}
			this.playerInitiatedCombat = false;
			this.PlayerPhase = TurnManager.PlayerTurnPhase.Combat;
			yield return this.DoCombatPhase(true);
			if (this.LifeLossConditionsMet())
			{
				yield break;
			}
			this.PlayerPhase = TurnManager.PlayerTurnPhase.End;
			yield return Singleton<GlobalTriggerHandler>.Instance.TriggerCardsOnBoard(Trigger.TurnEnd, true, new object[]
			{
				true
			});
			yield break;
		}

		private IEnumerator OpponentTurn()
		{
			this.IsPlayerTurn = false;
			if (Singleton<PlayerHand>.Instance != null)
			{
				Singleton<PlayerHand>.Instance.PlayingLocked = true;
			}
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
			// A skipped turn is consumed, so the flag only skips one opponent turn, and upkeep,
			// card play and combat are all skipped with it.
			if (this.Opponent.SkipNextTurn)
			{
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("OpponentSkipTurn", TextDisplayer.MessageAdvanceMode.Auto, TextDisplayer.EventIntersectMode.Wait, null, null);
				this.Opponent.SkipNextTurn = false;
			}
			else
			{
				yield return this.DoUpkeepPhase(false);
				// Queued cards are played before new ones are queued, so a card queued this turn
				// attacks at the earliest on the next opponent turn.
				yield return this.opponent.PlayCardsInQueue(0.1f);
				yield return this.opponent.QueueNewCards(true, true);
				yield return this.DoCombatPhase(false);
				if (this.LifeLossConditionsMet())
				{
					// A half-second pause follows a decisive opponent attack, and turn-end
					// triggers are skipped.
					yield return new WaitForSeconds(0.5f);
					yield break;
				}
				yield return Singleton<GlobalTriggerHandler>.Instance.TriggerCardsOnBoard(Trigger.TurnEnd, true, new object[]
				{
					false
				});
			}
			yield break;
		}

		private IEnumerator DoUpkeepPhase(bool playerUpkeep)
		{
			// Per-turn counters are reset before card upkeep and Upkeep triggers, so triggers see
			// a fresh turn; the round's played-card list clears only on the player's upkeep.
			Singleton<PlayerHand>.Instance.CardsDrawnThisTurn = 0;
			Singleton<GlobalTriggerHandler>.Instance.AbilitiesTriggeredThisTurn.Clear();
			Singleton<BoardManager>.Instance.CardsOnBoard.ForEach(delegate(PlayableCard x)
			{
				x.OnUpkeep(playerUpkeep);
			});
			if (playerUpkeep)
			{
				Singleton<BoardManager>.Instance.PlayerCardsPlayedThisRound.Clear();
			}
			else
			{
				this.opponent.OnUpkeep();
			}
			yield return Singleton<GlobalTriggerHandler>.Instance.TriggerCardsOnBoard(Trigger.Upkeep, true, new object[]
			{
				playerUpkeep
			});
			if (this.SpecialSequencer != null)
			{
				if (playerUpkeep)
				{
					// Exactly one of the sequencer's upkeep hooks runs, chosen by whose turn it
					// is.
					yield return this.SpecialSequencer.PlayerUpkeep();
					yield break;
				}
				yield return this.SpecialSequencer.OpponentUpkeep();
			}
			yield break;
		}

		private IEnumerator DoCombatPhase(bool playerIsAttacker)
		{
			// Cleared before combat so the bell cannot be used again until the next player main
			// phase sets it true.
			this.PlayerCanInitiateCombat = false;
			yield return this.CombatPhaseManager.DoCombatPhase(playerIsAttacker, this.SpecialSequencer);
			yield break;
		}

		private bool GameIsOver()
		{
			// Also true when the balance reaches -5 (player loses) or either side surrenders; a
			// balance of +5 alone does not end the game, since it only costs the opponent a life.
			return this.PlayerIsWinner() || (Singleton<LifeManager>.Instance.Balance <= -5 || this.opponent.Surrendered) || this.PlayerSurrendered;
		}

		private bool PlayerIsWinner()
		{
			return this.opponent.NumLives <= 0 || this.opponent.Surrendered;
		}

		private bool ScalesTippedToOpponent()
		{
			return Singleton<LifeManager>.Instance.Balance >= 5;
		}

		private bool LifeLossConditionsMet()
		{
			// Absolute value: either side reaching 5 ends the current round of turns, so -5 and +5
			// both qualify.
			return Mathf.Abs(Singleton<LifeManager>.Instance.Balance) >= 5 || this.opponent.Surrendered || this.PlayerSurrendered;
		}

		private Opponent opponent;

		private bool playerInitiatedCombat;

		private List<CardInfo> talkingCardsDrawnThisGame = new List<CardInfo>();

		public enum PlayerTurnPhase
		{
			Draw,
			Main,
			Combat,
			End
		}
	}
}
