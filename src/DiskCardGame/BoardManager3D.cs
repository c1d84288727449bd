/*
 * Extends the board manager with 3D staging: slots fade in and out one by one, the combat bell
 * moves beside the board once ending turns has been learned, and cards are tweened onto slots from
 * set start poses. Start hides every slot at once and subscribes to view changes. Initialize then
 * shows the bell and slots and only afterwards tells the items manager the battle began; CleanUp
 * reverses that order. Moving the view away from the board-and-queue pair slides the card waiting
 * for sacrifices aside and flags placement as cancelled, and returning to the board slides it
 * back. Sacrifice marker calls go to an optional tokens object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
	public class BoardManager3D : BoardManager
	{
		public CombatBell3D Bell
		{
			get
			{
				return this.bell;
			}
		}

		/// <summary>
		/// Added to the slot height when a queued card lands, so the card rests just above the slot
		/// surface.
		/// </summary>
		protected override float SlotHeightOffset
		{
			get
			{
				return 0.025f;
			}
		}

		private void Start()
		{
			// Slots start hidden so that the first ShowSlots call animates each of them in from an
			// invisible state.
			this.HideAllSlots();
			this.Bell.SetBesideBoard(false, true);
			Singleton<ViewManager>.Instance.ViewChanged += new Action<View, View>(this.OnViewChanged);
		}

		public override IEnumerator Initialize()
		{
			// The bell is started before the slot coroutine, so its move overlaps the staggered
			// slot reveal; items hear of battle start only after the last player slot is shown.
			this.TryShowBell();
			yield return base.StartCoroutine(this.ShowSlots());
			Singleton<ItemsManager>.Instance.OnBattleStart();
			yield break;
		}

		public override IEnumerator CleanUp()
		{
			// Each singleton and the bell are null-checked, so teardown continues even when one of
			// them is already gone.
			if (Singleton<ItemsManager>.Instance != null)
			{
				Singleton<ItemsManager>.Instance.OnBattleEnd();
			}
			if (this.Bell != null)
			{
				this.Bell.SetBesideBoard(false, false);
			}
			// Base cleanup runs first, then the staggered hide; after a further 0.4 s wait
			// HideAllSlots puts every slot in its hidden state at once.
			yield return base.CleanUp();
			yield return this.HideSlots();
			yield return new WaitForSeconds(0.4f);
			this.HideAllSlots();
			yield break;
		}

		public void TryShowBell()
		{
			if (ProgressionData.LearnedMechanic(MechanicsConcept.EndingTurn))
			{
				this.Bell.SetBesideBoard(true, false);
			}
		}

		/// <summary>
		/// Showing disables the card and parents it under cardNearBoardParent, starting 3 units
		/// left and 4 back of the target. With the default position (-3.1, 1, -1.5) it starts at
		/// (-6.1, 1, -5.5) and tweens in over 0.15 s after a 0.05 s delay. Hiding returns it to the
		/// hand and raises the inspected callback 0.05 s later.
		/// </summary>
		public override void ShowCardNearBoard(PlayableCard card, bool showNearBoard)
		{
			card.SetEnabled(!showNearBoard);
			if (showNearBoard)
			{
				card.transform.parent = this.cardNearBoardParent;
				card.transform.localPosition = this.cardBesideBoardPos + Vector3.left * 3f + Vector3.back * 4f;
				Tween.LocalPosition(card.transform, this.cardBesideBoardPos, 0.15f, 0.05f, Tween.EaseOut, Tween.LoopType.None, null, null, true);
				Tween.LocalRotation(card.transform, Quaternion.Euler(90f, this.cardBesideBoardRot, 0f), BoardManager.DEFAULT_TRANSITION_DURATION, BoardManager.DEFAULT_TRANSITION_DURATION, Tween.EaseOut, Tween.LoopType.None, null, null, true);
				card.SetInteractionEnabled(false);
				return;
			}
			Singleton<PlayerHand>.Instance.ParentCardToHand(card, Vector3.up * 2f + Vector3.left * 10f);
			CustomCoroutine.WaitThenExecute(0.05f, delegate
			{
				Singleton<PlayerHand>.Instance.OnCardInspected(card);
			}, false);
			card.SetInteractionEnabled(true);
		}

		/// <summary>
		/// Reveal order is queue (only once the opponent queue mechanic is learned), then opponent
		/// row, then player row, with 0.025 s between queue slots and 0.05 s between row slots.
		/// </summary>
		public IEnumerator ShowSlots()
		{
			this.HideAllSlots();
			if (ProgressionData.LearnedMechanic(MechanicsConcept.OpponentQueue))
			{
				foreach (HighlightedInteractable cardSlot in this.OpponentQueueSlots)
				{
					cardSlot.SetShown(true, false);
					yield return new WaitForSeconds(0.025f);
				}
			}
			foreach (CardSlot cardSlot2 in this.OpponentSlotsCopy)
			{
				cardSlot2.SetShown(true, false);
				yield return new WaitForSeconds(0.05f);
			}
			foreach (CardSlot cardSlot3 in this.PlayerSlotsCopy)
			{
				cardSlot3.SetShown(true, false);
				yield return new WaitForSeconds(0.05f);
			}
			yield break;
		}

		/// <summary>
		/// Hides in a different order from ShowSlots (queue, player row, opponent row) and always
		/// includes the queue slots, whether or not the queue mechanic has been learned.
		/// </summary>
		public IEnumerator HideSlots()
		{
			foreach (HighlightedInteractable cardSlot in this.OpponentQueueSlots)
			{
				cardSlot.SetShown(false, false);
				yield return new WaitForSeconds(0.035f);
			}
			foreach (CardSlot cardSlot2 in this.PlayerSlotsCopy)
			{
				cardSlot2.SetShown(false, false);
				yield return new WaitForSeconds(0.075f);
			}
			foreach (CardSlot cardSlot3 in this.OpponentSlotsCopy)
			{
				cardSlot3.SetShown(false, false);
				yield return new WaitForSeconds(0.075f);
			}
			yield break;
		}

		public void FlickerSlots()
		{
			base.StartCoroutine(this.FlickerSlotsSequence());
		}

		/// <summary>
		/// Snaps every slot hidden, waits the default transition duration, then replays the full
		/// staggered reveal.
		/// </summary>
		private IEnumerator FlickerSlotsSequence()
		{
			this.HideAllSlots();
			yield return new WaitForSeconds(BoardManager.DEFAULT_TRANSITION_DURATION);
			yield return this.ShowSlots();
			yield break;
		}

		protected override IEnumerator TransitionAndResolveCreatedCard(PlayableCard card, CardSlot slot, float transitionLength, bool resolveTriggers = true)
		{
			// The fly_on animation is skipped for an instant placement, where transitionLength is
			// zero or less.
			if (transitionLength > 0f)
			{
				card.Anim.Play("fly_on", 0f);
			}
			// Giant cards drop straight down from 5 units above the slot, already matching the
			// slot's first child rotation, and thump the table when resolved.
			if (card.Info.HasTrait(Trait.Giant))
			{
				card.transform.position = slot.transform.position + Vector3.up * 5f;
				card.transform.rotation = slot.transform.GetChild(0).rotation;
				yield return this.ResolveCardOnBoard(card, slot, transitionLength, delegate
				{
					Singleton<TableVisualEffectsManager>.Instance.ThumpTable(0.15f);
				}, resolveTriggers);
			}
			else
			{
				card.transform.position = slot.transform.position + this.createdCardFlyInOffset;
				// The starting tilt is fixed apart from the z angle, which is 100 for a player
				// slot and 270 for an opponent slot.
				card.transform.eulerAngles = new Vector3(130f, 100f, slot.IsPlayerSlot ? 100f : 270f);
				yield return base.TransitionAndResolveCreatedCard(card, slot, transitionLength, resolveTriggers);
			}
			yield break;
		}

		protected override void MoveQueuedCardToSlot(PlayableCard card, CardSlot slot, float transitionDuration = 0.1f, bool doTween = true, bool setStartPosition = true)
		{
			// The landing point sits 2 units forward of the slot and SlotHeightOffset (0.025)
			// above it.
			Vector3 b = Vector3.up * this.SlotHeightOffset + Vector3.forward * 2f;
			Vector3 position = slot.transform.position + b;
			Quaternion rotation = slot.transform.GetChild(0).rotation;
			if (setStartPosition)
			{
				// The start pose is 3 forward and 4 up from the slot, face down at (130, 0, 180).
				card.transform.position = slot.transform.position + Vector3.forward * 3f + Vector3.up * 4f;
				card.transform.rotation = Quaternion.Euler(new Vector3(130f, 0f, 180f));
				if (doTween)
				{
					card.Anim.Play("fly_on", 0f);
				}
			}
			if (doTween)
			{
				card.Anim.PlayRiffleSound();
				// The riffle sound plays once as the tween starts and again from the tween's
				// completion callback.
				Tween.Position(card.transform, position, transitionDuration, 0f, Tween.EaseInOut, Tween.LoopType.None, null, new Action(card.Anim.PlayRiffleSound), true);
				Tween.Rotation(card.transform, rotation, transitionDuration, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
			}
			// With neither a tween nor a start position, the card is snapped straight onto the
			// landing pose.
			if (!doTween && !setStartPosition)
			{
				card.transform.position = position;
				card.transform.rotation = rotation;
			}
		}

		protected override IEnumerator SetSacrificeMarkersShown(int numMarkers)
		{
			// Each sacrifice marker method does nothing when no tokens object is assigned.
			SacrificeTokens sacrificeTokens = this.tokens;
			if (sacrificeTokens != null)
			{
				yield return sacrificeTokens.ShowTokens(numMarkers);
			}
			yield break;
		}

		protected override void HideSacrificeMarkers()
		{
			SacrificeTokens sacrificeTokens = this.tokens;
			if (sacrificeTokens != null)
			{
				sacrificeTokens.HideTokens();
			}
		}

		protected override void SetSacrificeMarkersValue(int value)
		{
			SacrificeTokens sacrificeTokens = this.tokens;
			if (sacrificeTokens == null)
			{
				return;
			}
			sacrificeTokens.SetTokensFlipped(value);
		}

		private void HideAllSlots()
		{
			foreach (HighlightedInteractable cardSlot in this.OpponentQueueSlots)
			{
				cardSlot.SetShown(false, true);
			}
			foreach (CardSlot cardSlot2 in this.PlayerSlotsCopy)
			{
				cardSlot2.SetShown(false, true);
			}
			foreach (CardSlot cardSlot3 in this.OpponentSlotsCopy)
			{
				cardSlot3.SetShown(false, true);
			}
		}

		/// <summary>
		/// Moves only while a card is demanding sacrifices and at least one sacrifice is already
		/// chosen; true shifts it 5 left and 2 up from cardBesideBoardPos, false returns it to that
		/// position.
		/// </summary>
		private void OffsetCardNearBoard(bool offsetCard)
		{
			if (this.currentSacrificeDemandingCard != null && this.currentSacrifices.Count > 0)
			{
				Transform transform = this.currentSacrificeDemandingCard.transform;
				Vector3 b = offsetCard ? (Vector3.left * 5f + Vector3.up * 2f) : Vector3.zero;
				Tween.LocalPosition(transform, this.cardBesideBoardPos + b, BoardManager.DEFAULT_TRANSITION_DURATION, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
			}
		}

		private void OnViewChanged(View newView, View oldView)
		{
			// Board and queue views count as one area. Board to Hand fires the leaving handler,
			// Hand to Board fires the arriving handler, and Board to Queue or back fires neither.
			if ((oldView == this.BoardView && newView != this.QueueView) || (oldView == this.QueueView && newView != this.BoardView))
			{
				this.OnViewChangedFromBoard();
			}
			if (oldView != this.BoardView && oldView != this.QueueView && newView == this.BoardView)
			{
				this.OnViewChangedToBoard();
			}
		}

		private void OnViewChangedToBoard()
		{
			this.OffsetCardNearBoard(false);
		}

		private void OnViewChangedFromBoard()
		{
			// Marks the pending placement as cancelled before sliding the card aside.
			this.cancelledPlacementWithInput = true;
			this.OffsetCardNearBoard(true);
		}

		[Header("Game State")]
		[SerializeField]
		private CombatBell3D bell;

		[SerializeField]
		private SacrificeTokens tokens;

		[Header("Card Near Board")]
		[SerializeField]
		private Transform cardNearBoardParent;

		[Header("3D Params")]
		[SerializeField]
		private Vector3 createdCardFlyInOffset = new Vector3(1f, 3f, 3f);

		[SerializeField]
		private Vector3 cardBesideBoardPos = new Vector3(-3.1f, 1f, -1.5f);

		[SerializeField]
		private float cardBesideBoardRot = -15f;
	}
}
