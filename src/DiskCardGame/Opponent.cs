/*
 * Base component for a card-battle opponent. SpawnOpponent builds a GameObject, picks the subclass
 * from the encounter type and scene, and fills in AI, lives, turn plan, blueprint, difficulty and
 * surrender delay. Each turn, OnUpkeep advances NumTurnsTaken, QueueNewCards places that turn's
 * planned cards into free queue slots, and PlayCardsInQueue moves unblocked queued cards onto the
 * board. The surrender flow runs through TryOfferSurrender, ManagedUpdate and an accept callback,
 * with virtual hooks left for subclasses to add visuals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GBC;
using UnityEngine;

namespace DiskCardGame
{
	public abstract class Opponent : ManagedBehaviour
	{
		public enum Type
		{
			Default,
			NoPlayQueue,
			Totem,
			ProspectorBoss,
			AnglerBoss,
			WoodcarverBoss,
			TrapperTraderBoss,
			LeshyBoss,
			GrimoraBoss,
			MagnificusBoss,
			PixelLeshyBoss,
			P03Boss,
			ArchivistBoss,
			PhotographerBoss,
			TelegrapherBoss,
			CanvasBoss,
			PixelP03FinaleBoss,
			DamageRace,
			RoyalBoss,
			MycologistsBoss,
			NUM_TYPES
		}

		/// <summary>
		/// Prunes null and dead entries on every read and returns the backing list itself, so
		/// callers' Add and Remove calls change the real queue.
		/// </summary>
		public List<PlayableCard> Queue
		{
			get
			{
				this.queuedCards.RemoveAll((PlayableCard x) => x == null || x.Dead);
				return this.queuedCards;
			}
		}

		/// <summary>
		/// Rebuilds and returns the same shared list on each read, so a later read overwrites the
		/// list an earlier caller holds.
		/// </summary>
		public List<CardSlot> QueuedSlots
		{
			get
			{
				this.queuedSlots.Clear();
				this.Queue.ForEach(delegate(PlayableCard x)
				{
					if (x != null)
					{
						this.queuedSlots.Add(x.QueuedSlot);
					}
				});
				return this.queuedSlots;
			}
		}

		public virtual bool QueueFirstCardBeforePlayer
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Indexed by NumTurnsTaken; empty inner lists mark turns with nothing to queue.
		/// </summary>
		public List<List<CardInfo>> TurnPlan { protected get; set; }

		public EncounterBlueprintData Blueprint { get; set; }

		public int Difficulty { get; set; }

		public AI AI { private get; set; }

		public virtual int StartingLives
		{
			get
			{
				return 1;
			}
		}

		public int NumLives { get; set; }

		public bool SkipNextTurn { get; set; }

		public int ExtraTurnsToSurrender { private get; set; }

		public bool Surrendered { get; protected set; }

		public bool OfferingSurrender { get; private set; }

		public virtual bool GiveCurrencyOnDefeat
		{
			get
			{
				return true;
			}
		}

		public Opponent.Type OpponentType { get; set; }

		protected abstract string BlueprintSubfolderName { get; }

		protected int NumTurnsTaken { get; private set; }

		public static Opponent SpawnOpponent(EncounterData encounterData)
		{
			GameObject opponentObject = new GameObject();
			opponentObject.name = "Opponent";
			// Until the player has learned the opponent-queue mechanic, the encounter's type is
			// ignored and NoPlayQueue is used.
			Opponent.Type type = ProgressionData.LearnedMechanic(MechanicsConcept.OpponentQueue) ? encounterData.opponentType : Opponent.Type.NoPlayQueue;
			Opponent opponent = null;
			switch (type)
			{
			// Reached by Default and NUM_TYPES, the only values without their own case; the first
			// active animation controller or save-file flag decides the subclass, with
			// PixelOpponent as the fallback.
			default:
				if (LeshyAnimationController.Instance != null)
				{
					opponent = opponentObject.AddComponent<Part1Opponent>();
				}
				else if (P03AnimationController.Instance != null)
				{
					opponent = opponentObject.AddComponent<Part3Opponent>();
				}
				else if (SaveManager.SaveFile.IsMagnificus)
				{
					opponent = opponentObject.AddComponent<FinaleWizardBattleOpponent>();
				}
				else if (SaveManager.SaveFile.IsGrimora)
				{
					opponent = opponentObject.AddComponent<FinaleGrimoraOpponent>();
				}
				else
				{
					opponent = opponentObject.AddComponent<PixelOpponent>();
				}
				break;
			case Opponent.Type.NoPlayQueue:
				opponent = opponentObject.AddComponent<NoPlayQueueOpponent>();
				break;
			case Opponent.Type.Totem:
				opponent = opponentObject.AddComponent<TotemOpponent>();
				break;
			case Opponent.Type.ProspectorBoss:
				opponent = opponentObject.AddComponent<ProspectorBossOpponent>();
				break;
			case Opponent.Type.AnglerBoss:
				opponent = opponentObject.AddComponent<AnglerBossOpponent>();
				break;
			case Opponent.Type.WoodcarverBoss:
				opponent = opponentObject.AddComponent<WoodcarverBossOpponent>();
				break;
			case Opponent.Type.TrapperTraderBoss:
				opponent = opponentObject.AddComponent<TrapperTraderBossOpponent>();
				break;
			case Opponent.Type.LeshyBoss:
				opponent = opponentObject.AddComponent<LeshyBossOpponent>();
				break;
			case Opponent.Type.GrimoraBoss:
				opponent = opponentObject.AddComponent<GrimoraBossOpponent>();
				break;
			case Opponent.Type.PixelLeshyBoss:
				opponent = opponentObject.AddComponent<PixelLeshyBossOpponent>();
				break;
			case Opponent.Type.P03Boss:
				opponent = opponentObject.AddComponent<P03BossOpponent>();
				break;
			case Opponent.Type.MagnificusBoss:
				opponent = opponentObject.AddComponent<MagnificusBossOpponent>();
				break;
			case Opponent.Type.PixelP03FinaleBoss:
				opponent = opponentObject.AddComponent<PixelP03FinaleBossOpponent>();
				break;
			case Opponent.Type.ArchivistBoss:
				opponent = opponentObject.AddComponent<ArchivistBossOpponent>();
				break;
			case Opponent.Type.PhotographerBoss:
				opponent = opponentObject.AddComponent<PhotographerBossOpponent>();
				break;
			case Opponent.Type.TelegrapherBoss:
				opponent = opponentObject.AddComponent<TelegrapherBossOpponent>();
				break;
			case Opponent.Type.CanvasBoss:
				opponent = opponentObject.AddComponent<CanvasBossOpponent>();
				break;
			case Opponent.Type.MycologistsBoss:
				opponent = opponentObject.AddComponent<MycologistsBossOpponent>();
				break;
			case Opponent.Type.DamageRace:
				opponent = opponentObject.AddComponent<DamageRaceOpponent>();
				break;
			case Opponent.Type.RoyalBoss:
				opponent = opponentObject.AddComponent<RoyalBossOpponent>();
				break;
			}
			string aiId = encounterData.aiId;
			// A null or empty aiId falls back to the type named "AI" in the DiskCardGame
			// namespace.
			if (string.IsNullOrEmpty(aiId))
			{
				aiId = "AI";
			}
			opponent.AI = (Activator.CreateInstance(CustomType.GetType("DiskCardGame", aiId)) as AI);
			// ModifyTurnPlan runs after AI, lives and type are set but before Blueprint and
			// Difficulty are assigned.
			opponent.NumLives = opponent.StartingLives;
			opponent.OpponentType = type;
			opponent.TurnPlan = opponent.ModifyTurnPlan(encounterData.opponentTurnPlan);
			opponent.Blueprint = encounterData.Blueprint;
			opponent.Difficulty = encounterData.Difficulty;
			opponent.ExtraTurnsToSurrender = SeededRandom.Range(0, 3, SaveManager.SaveFile.GetCurrentRandomSeed());
			return opponent;
		}

		/// <summary>
		/// While an offer stands and hasn't been taken, surrender can be accepted only during the
		/// player's main phase.
		/// </summary>
		public override void ManagedUpdate()
		{
			if (this.OfferingSurrender && !this.Surrendered)
			{
				this.SetSurrenderEnabled(this.CanAcceptSurrender());
			}
		}

		/// <summary>
		/// This counter indexes TurnPlan and drives the surrender timing.
		/// </summary>
		public void OnUpkeep()
		{
			this.NumTurnsTaken++;
		}

		public virtual List<List<CardInfo>> ModifyTurnPlan(List<List<CardInfo>> turnPlan)
		{
			return turnPlan;
		}

		public virtual IEnumerator IntroSequence(EncounterData encounter)
		{
			yield break;
		}

		public virtual IEnumerator OutroSequence(bool wasDefeated)
		{
			yield break;
		}

		public virtual IEnumerator LifeLostSequence()
		{
			yield break;
		}

		public virtual IEnumerator PostResetScalesSequence()
		{
			yield break;
		}

		public virtual IEnumerator DefeatedPlayerSequence()
		{
			yield break;
		}

		public IEnumerator CleanUp()
		{
			yield return this.TryRevokeSurrender();
			yield return this.ClearQueue();
			yield break;
		}

		/// <summary>
		/// Works on a copy of the queue so the loop isn't disturbed by changes to it; cards whose
		/// slot is occupied stay queued, and nothing, not even the visualization or the 0.5 s
		/// pause, happens unless at least one card can be played.
		/// </summary>
		public IEnumerator PlayCardsInQueue(float tweenLength = 0.1f)
		{
			if (this.Queue.Count > 0)
			{
				List<PlayableCard> queuedCards = new List<PlayableCard>(this.Queue);
				if (queuedCards.Exists((PlayableCard x) => !this.QueuedCardIsBlocked(x)))
				{
					yield return this.VisualizePrePlayQueuedCards();
					List<PlayableCard> playedCards = new List<PlayableCard>();
					// Plays in slot order: cards queued in slots 3 and 1 resolve slot 1 first.
					queuedCards.Sort((PlayableCard a, PlayableCard b) => a.QueuedSlot.Index - b.QueuedSlot.Index);
					foreach (PlayableCard playableCard in queuedCards)
					{
						if (!this.QueuedCardIsBlocked(playableCard))
						{
							CardSlot queuedSlot = playableCard.QueuedSlot;
							// The queue link is cleared before OnPlayedFromOpponentQueue and
							// ResolveCardOnBoard run.
							playableCard.QueuedSlot = null;
							if (playableCard != null)
							{
								playableCard.OnPlayedFromOpponentQueue();
							}
							yield return Singleton<BoardManager>.Instance.ResolveCardOnBoard(playableCard, queuedSlot, tweenLength, null, true);
							playedCards.Add(playableCard);
						}
					}
					// Removal waits until after the loop; blocked cards remain for a later call.
					this.Queue.RemoveAll((PlayableCard x) => playedCards.Contains(x));
					yield return new WaitForSeconds(0.5f);
				}
			}
			yield break;
		}

		public virtual IEnumerator QueueNewCards(bool doTween = true, bool changeView = true)
		{
			List<CardSlot> slots = Singleton<BoardManager>.Instance.OpponentSlotsCopy;
			// Leaves only opponent slots that no queued card is waiting on; this reads queuedCards
			// directly, so dead entries not yet pruned still reserve their slot.
			slots.RemoveAll(delegate(CardSlot x)
			{
				PlayableCard queuedCard;
				return (queuedCard = this.queuedCards.Find((PlayableCard y) => y.QueuedSlot == x)) != null;
			});
			bool queuedAny = false;
			if (this.NumTurnsTaken < this.TurnPlan.Count)
			{
				// Copied so that dropping null entries doesn't alter the stored plan; turns past
				// the end of the plan queue nothing.
				List<CardInfo> turnCards = new List<CardInfo>(this.TurnPlan[this.NumTurnsTaken]);
				turnCards.RemoveAll((CardInfo x) => x == null);
				List<CardSlot> selectedSlots = this.AI.SelectSlotsForCards(turnCards, slots.ToArray());
				// Cards beyond the number of selected slots are dropped: three cards with two
				// slots leave the third unqueued and not carried to a later turn.
				for (int i = 0; i < turnCards.Count; i++)
				{
					if (selectedSlots.Count > i)
					{
						yield return this.QueueCard(turnCards[i], selectedSlots[i], doTween, changeView, true);
						queuedAny = true;
					}
				}
			}
			if (queuedAny)
			{
				yield return new WaitForSeconds(0.5f);
			}
			yield break;
		}

		/// <summary>
		/// Optionally switches to the queue view, waits briefly, spawns the card through
		/// CreateCard, lets the board position it, then adds it to Queue.
		/// </summary>
		public IEnumerator QueueCard(CardInfo cardInfo, CardSlot slot, bool doTween = true, bool changeView = true, bool setStartPosition = true)
		{
			if (changeView)
			{
				Singleton<ViewManager>.Instance.SwitchToView(Singleton<BoardManager>.Instance.QueueView, false, false);
			}
			yield return new WaitForSeconds(0.05f);
			PlayableCard playableCard = this.CreateCard(cardInfo);
			Singleton<BoardManager>.Instance.QueueCardForSlot(playableCard, slot, 0.25f, doTween, setStartPosition);
			this.Queue.Add(playableCard);
			yield break;
		}

		/// <summary>
		/// If a queued card already waits on the slot the returned card now occupies, that card is
		/// sent off the board and dropped first, so each slot keeps at most one queued card.
		/// </summary>
		public IEnumerator ReturnCardToQueue(PlayableCard card, float transitionDuration)
		{
			PlayableCard existingQueuedCard = this.Queue.Find((PlayableCard x) => x.QueuedSlot == card.Slot);
			if (existingQueuedCard != null)
			{
				existingQueuedCard.ExitBoard(transitionDuration, new Vector3(-1f, -2f, 5f));
				this.Queue.Remove(existingQueuedCard);
			}
			this.Queue.Add(card);
			Singleton<BoardManager>.Instance.ReturnCardToQueue(card, transitionDuration);
			yield break;
		}

		/// <summary>
		/// turnWhenCouldSurrender records the first turn the offer conditions held, and the offer
		/// appears ExtraTurnsToSurrender turns later if they still hold: first eligible on turn 4
		/// with 2 extra turns means an offer on turn 6. Zero works as the unset marker because
		/// CanOfferSurrender requires more than MIN_TURNS_FOR_SURRENDER turns; the record is never
		/// reset.
		/// </summary>
		public IEnumerator TryOfferSurrender()
		{
			if (!this.OfferingSurrender && this.CanOfferSurrender())
			{
				if (this.turnWhenCouldSurrender == 0)
				{
					this.turnWhenCouldSurrender = this.NumTurnsTaken;
				}
				if (this.NumTurnsTaken >= this.turnWhenCouldSurrender + this.ExtraTurnsToSurrender)
				{
					yield return this.OfferSurrenderSequence();
				}
			}
			yield break;
		}

		/// <summary>
		/// Pauses 0.3 s only when there was an offer to withdraw.
		/// </summary>
		public IEnumerator TryRevokeSurrender()
		{
			if (this.OfferingSurrender)
			{
				this.RevokeSurrender();
				yield return new WaitForSeconds(0.3f);
			}
			yield break;
		}

		/// <summary>
		/// Sets the flag directly, skipping the offer, the visuals and OfferingSurrender.
		/// </summary>
		public void SurrenderImmediate()
		{
			this.Surrendered = true;
		}

		/// <summary>
		/// Called by CreateCard on each newly spawned card before it is queued.
		/// </summary>
		protected virtual void ModifyQueuedCard(PlayableCard card)
		{
		}

		protected virtual IEnumerator VisualizePrePlayQueuedCards()
		{
			yield break;
		}

		/// <summary>
		/// Sends each queued card off with a 0.1 s stagger, then empties the queue.
		/// </summary>
		protected IEnumerator ClearQueue()
		{
			foreach (PlayableCard playableCard in this.Queue)
			{
				playableCard.ExitBoard(0.4f, Vector3.zero);
				yield return new WaitForSeconds(0.1f);
			}
			this.Queue.Clear();
			yield break;
		}

		/// <summary>
		/// Touches only occupied opponent slots and leaves queued cards in place.
		/// </summary>
		protected IEnumerator ClearBoard()
		{
			foreach (CardSlot cardSlot in Singleton<BoardManager>.Instance.OpponentSlotsCopy)
			{
				if (cardSlot.Card != null)
				{
					cardSlot.Card.ExitBoard(0.4f, Vector3.zero);
					yield return new WaitForSeconds(0.1f);
				}
			}
			yield break;
		}

		/// <summary>
		/// With subfolder "Finale" and id "X", the path is "Data/EncounterBlueprints/Finale/X".
		/// </summary>
		protected EncounterBlueprintData LoadBlueprint(string blueprintId)
		{
			return ResourceBank.Get<EncounterBlueprintData>("Data/EncounterBlueprints/" + this.BlueprintSubfolderName + "/" + blueprintId);
		}

		/// <summary>
		/// Swaps in a new blueprint mid-battle, rebuilds the plan from it, and queues the current
		/// turn's cards at once.
		/// </summary>
		protected IEnumerator ReplaceBlueprint(string blueprintId)
		{
			this.Blueprint = this.LoadBlueprint(blueprintId);
			List<List<CardInfo>> plan = EncounterBuilder.BuildOpponentTurnPlan(this.Blueprint, 0, false);
			this.ReplaceAndAppendTurnPlan(plan);
			yield return this.QueueNewCards(true, true);
			yield break;
		}

		/// <summary>
		/// Pads the plan with one empty turn per turn already taken, so the new plan's first turn
		/// lands at index NumTurnsTaken: with 3 turns taken and a 2-turn plan, TurnPlan becomes
		/// three empty lists followed by both new turns.
		/// </summary>
		protected void ReplaceAndAppendTurnPlan(List<List<CardInfo>> plan)
		{
			this.TurnPlan.Clear();
			for (int i = 0; i < this.NumTurnsTaken; i++)
			{
				this.TurnPlan.Add(new List<CardInfo>());
			}
			this.TurnPlan.AddRange(plan);
		}

		private PlayableCard CreateCard(CardInfo cardInfo)
		{
			PlayableCard playableCard = CardSpawner.SpawnPlayableCard(cardInfo);
			playableCard.SetIsOpponentCard(true);
			this.ModifyQueuedCard(playableCard);
			return playableCard;
		}

		/// <summary>
		/// A queued card counts as blocked when its target slot already holds a card.
		/// </summary>
		private bool QueuedCardIsBlocked(PlayableCard queuedCard)
		{
			return queuedCard.QueuedSlot.Card != null;
		}

		private bool CanAcceptSurrender()
		{
			return Singleton<TurnManager>.Instance.IsPlayerMainPhase;
		}

		private void OnSurrenderAccepted()
		{
			// Passed as the accept callback; the acceptance sequence runs as a coroutine on this
			// component.
			base.StartCoroutine(this.AcceptSurrenderSequence());
		}

		/// <summary>
		/// Both flags change only after the offer visual finishes.
		/// </summary>
		private IEnumerator OfferSurrenderSequence()
		{
			yield return this.VisualizeOfferSurrender(new Action(this.OnSurrenderAccepted));
			this.OfferingSurrender = true;
			this.Surrendered = false;
			yield break;
		}

		private void RevokeSurrender()
		{
			this.OfferingSurrender = false;
			this.VisualizeRevokeSurrender();
		}

		private IEnumerator AcceptSurrenderSequence()
		{
			// The offer ends before the accept visual plays, and Surrendered is set only after it
			// completes.
			this.OfferingSurrender = false;
			yield return this.VisualizeAcceptSurrender();
			this.Surrendered = true;
			yield break;
		}

		/// <summary>
		/// Requires that no non-empty turn remains at or after the current index, the queue is
		/// empty, no special sequencer is active and more than MIN_TURNS_FOR_SURRENDER turns have
		/// passed.
		/// </summary>
		protected virtual bool CanOfferSurrender()
		{
			if (!this.TurnPlan.Exists((List<CardInfo> x) => x != null && x.Count > 0 && this.TurnPlan.IndexOf(x) >= this.NumTurnsTaken) && this.Queue.Count == 0 && Singleton<TurnManager>.Instance.SpecialSequencer == null && this.NumTurnsTaken > MIN_TURNS_FOR_SURRENDER)
			{
				PlayableCard strongestAttacker = null;
				int opponentAttack = 0;
				int playerAttack = 0;
				foreach (PlayableCard boardCard in Singleton<BoardManager>.Instance.CardsOnBoard)
				{
					PlayableCard opposingCard = boardCard.Slot.opposingSlot.Card;
					// A card's attack counts unless the card facing it has PreventAttack and the
					// card itself lacks Flying.
					if (!(opposingCard != null) || !opposingCard.HasAbility(Ability.PreventAttack) || boardCard.HasAbility(Ability.Flying))
					{
						if (boardCard.OpponentCard)
						{
							opponentAttack += boardCard.Attack;
							if (!boardCard.HasAbility(Ability.Flying) && (strongestAttacker == null || boardCard.Attack > strongestAttacker.Attack))
							{
								strongestAttacker = boardCard;
							}
						}
						else
						{
							playerAttack += boardCard.Attack;
						}
					}
				}
				// The opponent's strongest non-flying attacker is left out of its total: with
				// opponent attacks 3 and 2, player attack 2 and DamageUntilPlayerWin 5, the totals
				// are 2 against 2, and 2 < 5, so surrender is offered.
				if (strongestAttacker != null)
				{
					opponentAttack -= strongestAttacker.Attack;
				}
				return playerAttack >= opponentAttack && playerAttack < Singleton<LifeManager>.Instance.DamageUntilPlayerWin;
			}
			return false;
		}

		protected virtual IEnumerator VisualizeOfferSurrender(Action surrenderAcceptedCallback)
		{
			yield break;
		}

		protected virtual void VisualizeRevokeSurrender()
		{
		}

		protected virtual IEnumerator VisualizeAcceptSurrender()
		{
			yield break;
		}

		protected virtual void SetSurrenderEnabled(bool surrenderEnabled)
		{
		}

		public static bool debugSkipIntro;

		/// <summary>
		/// Zero means no eligible turn has been recorded yet.
		/// </summary>
		private int turnWhenCouldSurrender;

		/// <summary>
		/// Surrender needs strictly more turns than this.
		/// </summary>
		private const int MIN_TURNS_FOR_SURRENDER = 2;

		private const int MAX_EXTRA_TURNS_FOR_SURRENDER = 2;

		/// <summary>
		/// Backing store for Queue; read through Queue to get the pruned list.
		/// </summary>
		private List<PlayableCard> queuedCards = new List<PlayableCard>();

		/// <summary>
		/// Scratch list reused by every QueuedSlots read.
		/// </summary>
		private List<CardSlot> queuedSlots = new List<CardSlot>();
	}
}
