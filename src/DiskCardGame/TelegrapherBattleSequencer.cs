/*
 * Runs the Telegrapher boss battle around a "tele card" fetched from the network and reports what
 * happens to it. BuildCustomEncounter swaps in the TelegrapherBossP1 turn plan and drops the start
 * conditions. From turn 3, while the boss still has more than one life, PlayerUpkeep runs
 * ReceiveTeleCardSequence once; a received card sets teleCardId and teleCardInfo. The card hooks
 * then send status updates keyed by teleCardId: Played when a card with the same English name
 * resolves, Died when one dies, PlayerSucceeded when the opponent loses a life, and PlayerFailed
 * when the player loses the game.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
    public class TelegrapherBattleSequencer : BossBattleSequencer
    {
        public override Opponent.Type BossType
        {
            get
            {
                return Opponent.Type.TelegrapherBoss;
            }
        }

        protected override StoryEvent DefeatedStoryEvent
        {
            get
            {
                return StoryEvent.TelegrapherDefeated;
            }
        }

        private TelegrapherBossOpponent Telegrapher
        {
            get
            {
                // This is null whenever the current opponent is not a TelegrapherBossOpponent.
                return Singleton<TurnManager>.Instance.Opponent as TelegrapherBossOpponent;
            }
        }

        public override EncounterData BuildCustomEncounter(CardBattleNodeData nodeData)
        {
            EncounterData encounterData = base.BuildCustomEncounter(nodeData);
            EncounterBlueprintData blueprint = ResourceBank.Get<EncounterBlueprintData>("Data/EncounterBlueprints/Part3/TelegrapherBossP1");
            encounterData.opponentTurnPlan = EncounterBuilder.BuildOpponentTurnPlan(blueprint, 10, false);
            // Clearing startConditions leaves the battle with no start conditions from the base
            // encounter.
            encounterData.startConditions.Clear();
            return encounterData;
        }

        public override IEnumerator PlayerUpkeep()
        {
            // receivedCard becomes true after either outcome of the receive sequence, so at most
            // one attempt is made per battle. TurnNumber > 2 makes turn 3 the earliest, and
            // NumLives > 1 keeps the attempt inside the boss's first phase.
            if (!receivedCard && Singleton<TurnManager>.Instance.TurnNumber > 2 && Telegrapher.NumLives > 1)
            {
                yield return ReceiveTeleCardSequence();
            }
            yield break;
        }

        public override IEnumerator GameEnd(bool playerWon)
        {
            // teleCardId is nulled once success is reported, so a loss after the boss lost a life
            // sends no PlayerFailed.
            if (!playerWon && !string.IsNullOrEmpty(teleCardId))
            {
                NetworkManager.SetTeleCardStatus(teleCardId, NetworkManager.TeleCardStatus.PlayerFailed, null, null);
            }
            yield return base.GameEnd(playerWon);
            yield break;
        }

        public override IEnumerator OpponentLifeLost()
        {
            if (!string.IsNullOrEmpty(teleCardId))
            {
                NetworkManager.SetTeleCardStatus(teleCardId, NetworkManager.TeleCardStatus.PlayerSucceeded, null, null);
                // Clearing both fields makes success report only once and turns off the resolve
                // and death hooks, which test teleCardInfo for null.
                teleCardId = null;
                teleCardInfo = null;
            }
            yield return base.OpponentLifeLost();
            yield break;
        }

        public override bool RespondsToOtherCardResolve(PlayableCard otherCard)
        {
            // Cards match by English display name, so any card sharing that name counts, not only
            // the received one.
            return teleCardInfo != null && otherCard.Info.DisplayedNameEnglish == teleCardInfo.DisplayedNameEnglish;
        }

        public override IEnumerator OnOtherCardResolve(PlayableCard otherCard)
        {
            NetworkManager.SetTeleCardStatus(teleCardId, NetworkManager.TeleCardStatus.Played, null, null);
            yield break;
        }

        public override bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
        {
            return teleCardInfo != null && card.Info.DisplayedNameEnglish == teleCardInfo.DisplayedNameEnglish;
        }

        public override IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
        {
            NetworkManager.SetTeleCardStatus(teleCardId, NetworkManager.TeleCardStatus.Died, null, null);
            yield break;
        }

        private IEnumerator ReceiveTeleCardSequence()
        {
            // The failure callback only ends the wait and leaves info null, which picks the
            // fallback branch below.
            bool requestComplete = false;
            BuildACardInfo info = null;
            NetworkManager.ReceiveTeleCard(delegate(string id, BuildACardInfo b)
            {
                teleCardId = id;
                info = b;
                requestComplete = true;
            }, delegate()
            {
                requestComplete = true;
            });
            Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, true);
            yield return new WaitForSeconds(0.1f);
            Telegrapher.SetLoopTrack(true, 2f);
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TelegrapherReceiveCardAttempt", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
            yield return new WaitForSeconds(2f);
            // Unscaled time makes the 10-second timeout real seconds unaffected by Time.timeScale.
            // The request has already had the dialogue plus 2 seconds before this wait starts.
            float startTime = Time.unscaledTime;
            yield return new WaitUntil(() => requestComplete || Time.unscaledTime > startTime + RECEIVE_CARD_TIMEOUT);
            // info stays null on failure or timeout, so both lead to the Mummy_Telegrapher card.
            if (info != null)
            {
                // Storing teleCardInfo is what lets the resolve and death hooks start matching
                // cards.
                teleCardInfo = info.ToCardInfo();
                yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TelegrapherReceiveCardSuccess1", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
                yield return Telegrapher.ShowCardAboveHandWithDialogue(teleCardInfo, "TelegrapherReceiveCardSuccess2");
                yield return new WaitForSeconds(0.25f);
            }
            else
            {
                yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TelegrapherReceiveCardFailure", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
                yield return new WaitForSeconds(0.5f);
                yield return Telegrapher.ShowCardAboveHandWithDialogue(CardLoader.GetCardByName("Mummy_Telegrapher"), "TelegrapherReceiveCardMummy");
                yield return new WaitForSeconds(0.25f);
            }
            // This fades back from loop track 2 to track 0 over 2 seconds, reversing the switch
            // made at the start of the sequence.
            Telegrapher.SetLoopTrack(false, 2f);
            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
            receivedCard = true;
            yield break;
        }

        private CardInfo teleCardInfo;

        private string teleCardId;

        private bool receivedCard;

        /// <summary>
        /// Measured in unscaled seconds.
        /// </summary>
        private const float RECEIVE_CARD_TIMEOUT = 10f;
    }
}
