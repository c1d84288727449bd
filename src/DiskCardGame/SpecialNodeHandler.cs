/*
 * Maps each kind of special node data to the coroutine that plays its event, and runs that
 * coroutine on this handler. StartSpecialNodeSequence asks GetSequence for an enumerator and hands
 * it to StartCoroutine. GetSequence tests the node against an ordered chain of type checks, each
 * paired with a serialized sequencer reference. The first check whose type matches and whose
 * sequencer is assigned wins, and when none does, the fallback coroutine sends the game back to
 * the map state.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
	/// <summary>
	/// Starts the event sequence for a special node. Each sequencer sits in the scene under this
	/// object and returns to the map itself when its event ends. A node whose sequencer the scene
	/// lacks returns straight to the map.
	/// </summary>
	public class SpecialNodeHandler : Singleton<SpecialNodeHandler>
	{
		/// <summary>
		/// Returns at once; the event plays over later frames as a coroutine owned by this
		/// component, so deactivating or destroying this object stops the event part way.
		/// </summary>
		public void StartSpecialNodeSequence(SpecialNodeData nodeData)
		{
			base.StartCoroutine(this.GetSequence(nodeData));
		}

		/// <summary>
		/// Trade nodes are card choice nodes too, so they are checked first.
		/// </summary>
		private IEnumerator GetSequence(SpecialNodeData nodeData)
		{
			// A type match alone is not enough. If tradeCardsSequencer is unassigned, a
			// TradeCardsNodeData falls through to the CardChoicesNodeData test below and plays as
			// an ordinary card choice.
			if (nodeData is TradeCardsNodeData && this.tradeCardsSequencer != null)
			{
				return this.tradeCardsSequencer.TradeCardsSequence(nodeData as TradeCardsNodeData);
			}
			if (nodeData is CardChoicesNodeData && this.cardChoiceSequencer != null)
			{
				// The node is passed uncast, so ChooseCards receives whichever subtype reached
				// this check, including a trade node that fell through.
				return this.cardChoiceSequencer.ChooseCards(nodeData);
			}
			if (nodeData is ChooseRareCardNodeData && this.rareCardChoiceSequencer != null)
			{
				return this.rareCardChoiceSequencer.ChooseRareCard();
			}
			if (nodeData is BuildTotemNodeData && this.buildTotemSequencer != null)
			{
				return this.buildTotemSequencer.BuildTotem(nodeData as BuildTotemNodeData);
			}
			if (nodeData is BuyPeltsNodeData && this.buyPeltsSequencer != null)
			{
				return this.buyPeltsSequencer.BuyPelts(nodeData as BuyPeltsNodeData);
			}
			if (nodeData is TradePeltsNodeData && this.tradePeltsSequencer != null)
			{
				return this.tradePeltsSequencer.TradePelts(nodeData as TradePeltsNodeData);
			}
			if (nodeData is DeckTrialNodeData && this.deckTrialSequencer != null)
			{
				return this.deckTrialSequencer.DeckTrialSequence();
			}
			if (nodeData is BoulderChoiceNodeData && this.boulderChoiceSequencer != null)
			{
				return this.boulderChoiceSequencer.BoulderChoiceSequence();
			}
			if (nodeData is DuplicateMergeNodeData && this.duplicateMergeSequencer != null)
			{
				return this.duplicateMergeSequencer.MergeSequence();
			}
			if (nodeData is VictoryFeastNodeData && this.victoryFeastSequencer != null)
			{
				return this.victoryFeastSequencer.VictoryFeastSequence();
			}
			if (nodeData is AttachGemNodeData && this.attachGemSequencer != null)
			{
				return this.attachGemSequencer.ModifyCardSequence();
			}
			if (nodeData is CreateTransformerNodeData && this.createTransformerSequencer != null)
			{
				return this.createTransformerSequencer.ModifyCardSequence();
			}
			if (nodeData is OverclockCardNodeData && this.overclockCardSequencer != null)
			{
				return this.overclockCardSequencer.OverclockCard();
			}
			if (nodeData is RecycleCardNodeData && this.recycleCardSequencer != null)
			{
				return this.recycleCardSequencer.RecycleCardSequence();
			}
			if (nodeData is BuildACardNodeData && this.buildACardSequencer != null)
			{
				return this.buildACardSequencer.BuildACardSequence();
			}
			if (nodeData is ModifySideDeckNodeData && this.modifySideDeckSequencer != null)
			{
				return this.modifySideDeckSequencer.ModifySideDeckSequence(nodeData as ModifySideDeckNodeData);
			}
			if (nodeData is UnlockPart3ItemNodeData && this.unlockItemSequencer != null)
			{
				return this.unlockItemSequencer.UnlockItem(nodeData as UnlockPart3ItemNodeData);
			}
			// Reached for any node type not listed above, and for a listed type whose sequencer is
			// null. For example, a DeckTrialNodeData in a scene with no deckTrialSequencer
			// assigned returns to the map with no event.
			return this.ReturnToMapSequence();
		}

		/// <summary>
		/// Waits a frame so the transition into the special sequence state has finished first.
		/// </summary>
		private IEnumerator ReturnToMapSequence()
		{
			yield return null;
			// With no GameFlowManager instance, the coroutine ends without changing the game
			// state.
			if (Singleton<GameFlowManager>.Instance != null)
			{
				Singleton<GameFlowManager>.Instance.TransitionToGameState(GameState.Map, null);
			}
			yield break;
		}

		/// <summary>
		/// Headers only group these references in the Inspector. GetSequence treats every field
		/// alike and tests each one for null before using it.
		/// </summary>
		[Header("Part 1")]
		[SerializeField]
		private CardSingleChoicesSequencer cardChoiceSequencer;

		[SerializeField]
		private RareCardChoicesSequencer rareCardChoiceSequencer;

		[SerializeField]
		private BuildTotemSequencer buildTotemSequencer;

		[SerializeField]
		private BuyPeltsSequencer buyPeltsSequencer;

		[SerializeField]
		private TradePeltsSequencer tradePeltsSequencer;

		[SerializeField]
		private DeckTrialSequencer deckTrialSequencer;

		[SerializeField]
		private BoulderChoiceSequencer boulderChoiceSequencer;

		[SerializeField]
		private DuplicateMergeSequencer duplicateMergeSequencer;

		[SerializeField]
		private VictoryFeastSequencer victoryFeastSequencer;

		/// <summary>
		/// Although tradeCardsSequencer is declared after the Part 1 fields, GetSequence tests it
		/// first; the order of the field declarations has no effect on matching.
		/// </summary>
		[Header("Part 3")]
		[SerializeField]
		private TradeCardsSequencer tradeCardsSequencer;

		[SerializeField]
		private AttachGemSequencer attachGemSequencer;

		[SerializeField]
		private CreateTransformerSequencer createTransformerSequencer;

		[SerializeField]
		private OverclockCardSequencer overclockCardSequencer;

		[SerializeField]
		private RecycleCardSequencer recycleCardSequencer;

		[SerializeField]
		private BuildACardSequencer buildACardSequencer;

		[SerializeField]
		private ModifySideDeckSequencer modifySideDeckSequencer;

		[SerializeField]
		private UnlockPart3ItemSequencer unlockItemSequencer;
	}
}
