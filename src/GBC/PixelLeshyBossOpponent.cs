/*
 * Runs this boss's phase change, which discards the player's hand, draws four deathcards through
 * the battle sequencer, places a MoleMan and switches to the "PixelLeshy_P2" blueprint. Dialogue
 * lines are chosen by whether the hand was non-empty and whether the deathcard set was complete
 * before and after the draws. Sequencer is a cast of TurnManager's special sequencer to
 * PixelLeshyBattleSequencer.
 */
using System.Collections;
using DiskCardGame;
using UnityEngine;

namespace GBC
{
    public class PixelLeshyBossOpponent : PixelBossOpponent
    {
        protected override string DefeatedDialogueEventId
        {
            get
            {
                return "LeshyBossBattleDefeated";
            }
        }

        protected override TextBox.Style TextBoxStyle
        {
            get
            {
                return TextBox.Style.Nature;
            }
        }

        private PixelLeshyBattleSequencer Sequencer
        {
            get
            {
                return Singleton<TurnManager>.Instance.SpecialSequencer as PixelLeshyBattleSequencer;
            }
        }


        protected override IEnumerator StartNewPhaseSequence()
        {
            yield return new WaitForSeconds(0.3f);
            if (Singleton<PlayerHand>.Instance.CardsInHand.Count > 0)
            {
                // Always works on index 0. The loop ends only because RemoveCardFromHand takes
                // that card out of CardsInHand.
                while (Singleton<PlayerHand>.Instance.CardsInHand.Count > 0)
                {
                    Singleton<PlayerHand>.Instance.CardsInHand[0].SetInteractionEnabled(false);
                    Singleton<PlayerHand>.Instance.CardsInHand[0].Anim.PlayDeathAnimation(true);
                    // The one-second delay lets the death animation play before the object is
                    // destroyed.
                    GameObject.Destroy(Singleton<PlayerHand>.Instance.CardsInHand[0].gameObject, 1f);
                    Singleton<PlayerHand>.Instance.RemoveCardFromHand(Singleton<PlayerHand>.Instance.CardsInHand[0]);
                }
                yield return new WaitForSeconds(0.3f);
                yield return Singleton<DialogueHandler>.Instance.PlayDialogueEvent("LeshyGBCBossLoseHand", TextBox.Style.Nature, DialogueSpeaker, null, TextBox.ScreenPosition.ForceTop, true);
            }
            // Completeness is checked once before the four draws and again after them. The two
            // checks can give different answers, so either dialogue, both or neither may play.
            if (!Sequencer.DeathcardSetComplete)
            {
                yield return Singleton<DialogueHandler>.Instance.PlayDialogueEvent("LeshyGBCBossIncompleteDeathcard", TextBox.Style.Nature, DialogueSpeaker, null, TextBox.ScreenPosition.ForceTop, true);
            }
            yield return Sequencer.DrawDeathcard();
            yield return Sequencer.DrawDeathcard();
            yield return Sequencer.DrawDeathcard();
            yield return Sequencer.DrawDeathcard();
            if (Sequencer.DeathcardSetComplete)
            {
                yield return Singleton<DialogueHandler>.Instance.PlayDialogueEvent("LeshyGBCBossDeathcardDraw", TextBox.Style.Nature, DialogueSpeaker, null, TextBox.ScreenPosition.ForceTop, true);
            }
            // The queue is cleared before placing the MoleMan. It goes in the first empty opponent
            // slot, and is skipped if none is free.
            yield return ClearQueue();
            CardSlot emptyPosition1 = Singleton<BoardManager>.Instance.OpponentSlotsCopy.Find((CardSlot x) => x.Card == null);
            if (emptyPosition1 != null)
            {
                yield return Singleton<BoardManager>.Instance.CreateCardInSlot(CardLoader.GetCardByName("MoleMan"), emptyPosition1, 0.1f, true);
            }
            yield return ReplaceBlueprint("PixelLeshy_P2");
            yield break;
        }
    }
}
