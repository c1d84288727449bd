/*
 * Drives a scripted boss battle. The encounter starts with a Bonehound in opponent slot 1, two
 * more cards are queued on turn 2, and deaths on the opponent side are recorded for reanimation.
 * OnOtherCardDie stores each dead opponent card with a target slot and plays a quill animation,
 * adding dialogue for the first two deaths. OpponentCombatEnd then counts each entry down. Once an
 * entry's turns run out and its slot isn't already queued, it queues the card again and drops the
 * entry from the list.
 */
using System.Collections;
using System.Collections.Generic;
using GBC;
using UnityEngine;

namespace DiskCardGame;

public class GrimoraBattleSequencer : SpecialBattleSequencer
{
    private class Reanimation
    {
        public CardSlot slot;

        public CardInfo info;

        public bool queued;

        /// <summary>
        /// Starts at 1, so an entry is decremented to 0 at the first OpponentCombatEnd it meets and
        /// queued at the next one, unless its slot is queued by then.
        /// </summary>
        public int turnsRemaining = 1;

        public Reanimation(CardSlot slot, CardInfo info)
        {
            this.slot = slot;
            this.info = info;
        }
    }

    private List<Reanimation> queuedForReanimation = new List<Reanimation>();

    /// <summary>
    /// Counts the quill animations shown. Dialogue plays only while this is below 2, and from the
    /// third animation on, the last argument to Play rises from 1 to 1.5.
    /// </summary>
    private int numTimesQuillAnimShown;

    private GrimoraBossOpponent Grimora => TurnManager.Instance.Opponent as GrimoraBossOpponent;

    public override EncounterData BuildCustomEncounter(CardBattleNodeData nodeData)
    {
        EncounterData encounterData = new EncounterData
        {
            opponentType = Opponent.Type.GrimoraBoss
        };
        EncounterData.StartCondition item = new EncounterData.StartCondition();
        item.cardsInOpponentSlots[1] = CardLoader.GetCardByName("Bonehound");
        encounterData.startConditions.Add(item);
        return encounterData;
    }

    public override IEnumerator PreHandDraw()
    {
        yield return new WaitForSeconds(0.25f);
        yield return DialogueHandler.Instance.PlayDialogueEvent("GrimoraBossIntro", TextBox.Style.Undead, Grimora.DialogueSpeaker, null, TextBox.ScreenPosition.ForceBottom);
    }

    public override IEnumerator PlayerUpkeep()
    {
        if (TurnManager.Instance.TurnNumber == 2)
        {
            yield return TurnManager.Instance.Opponent.QueueCard(CardLoader.GetCardByName("Banshee"), BoardManager.Instance.OpponentSlotsCopy[0]);
            yield return TurnManager.Instance.Opponent.QueueCard(CardLoader.GetCardByName("Sarcophagus"), BoardManager.Instance.OpponentSlotsCopy[3]);
            yield return new WaitForSeconds(0.25f);
        }
    }

    public override bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
    {
        return !deathSlot.IsPlayerSlot;
    }

    public override IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
    {
        CardSlot slot = deathSlot;
        // If the opponent already has a card queued for the death slot, the reanimation targets
        // the first empty opponent slot without a queued card. When there is none, slot stays null
        // and nothing is recorded.
        if (Grimora.QueuedSlots.Contains(deathSlot))
        {
            slot = BoardManager.Instance.OpponentSlotsCopy.Find((CardSlot x) => x.Card == null && !Grimora.QueuedSlots.Contains(x));
        }
        if (slot != null && deathSlot.Card != null)
        {
            queuedForReanimation.Add(new Reanimation(slot, deathSlot.Card.Info));
            string cardName = deathSlot.Card.Info.DisplayedNameEnglish;
            // Clamped so that a TurnPlayed of 0 or less is passed to the animation as 1.
            int cardTurnPlayed = UnityEngine.Mathf.Max(1, deathSlot.Card.TurnPlayed);
            string causeOfDeath = killer == null ? "Accident" : killer.Info.DisplayedNameEnglish;
            if (numTimesQuillAnimShown < 2)
            {
                yield return DialogueHandler.Instance.PlayDialogueEvent("GrimoraBossReanimate1", TextBox.Style.Undead, Grimora.DialogueSpeaker, new string[1] { cardName }, TextBox.ScreenPosition.ForceBottom);
            }
            yield return Grimora.QuillAnimation.Play(cardName, cardTurnPlayed, TurnManager.Instance.TurnNumber, causeOfDeath, (numTimesQuillAnimShown > 1) ? 1.5f : 1f);
            if (numTimesQuillAnimShown < 2)
            {
                yield return DialogueHandler.Instance.PlayDialogueEvent("GrimoraBossReanimate2", TextBox.Style.Undead, Grimora.DialogueSpeaker, new string[1] { cardName }, TextBox.ScreenPosition.ForceBottom);
            }
            numTimesQuillAnimShown++;
        }
    }

    public override IEnumerator OpponentCombatEnd()
    {
        foreach (Reanimation reanimation in queuedForReanimation)
        {
            // A dead Mummy comes back as a Sarcophagus; every other card returns under its own
            // name.
            string text = ((!(reanimation.info.name == "Mummy")) ? reanimation.info.name : "Sarcophagus");
            if (reanimation.turnsRemaining <= 0 && !Grimora.QueuedSlots.Contains(reanimation.slot))
            {
                reanimation.queued = true;
                yield return Grimora.QueueCard(CardLoader.GetCardByName(text), reanimation.slot);
            }
            else
            {
                reanimation.turnsRemaining--;
            }
        }
        queuedForReanimation.RemoveAll((Reanimation x) => x.queued);
    }
}
