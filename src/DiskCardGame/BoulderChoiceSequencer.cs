/*
 * Runs a one-off reward event: three identical Boulder cards are laid out, the player picks one,
 * and it is struck and destroyed. A seeded reward card then appears where it stood and is added to
 * the run's deck. BoulderChoiceSequence drives the whole scene and calls StrikeAnimation and then
 * RewardSequence with the picked card's position, so the reward spawns exactly where the boulder
 * stood. Picks are reported through selection callbacks that set captured locals, which the
 * coroutines poll with WaitUntil. The deck pile is shown at the start and torn down at the end,
 * after the reward has been moved into it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public class BoulderChoiceSequencer : CardChoicesSequencer
{
    /// <summary>
    /// Offset passed to PlaceSelectableCard for both the boulders and the reward card, so all of
    /// them arrive along the same path.
    /// </summary>
    private readonly Vector3 SPAWNED_CARD_OFFSET = new Vector3(1f, 4f, 3f);

    private const float CARD_SPACING = 1.5f;
    
    public IEnumerator BoulderChoiceSequence()
    {
        ViewManager.Instance.SwitchToView(View.Default, false, true);
        LeshyAnimationController.Instance.PutOnMask(LeshyAnimationController.Mask.Prospector, true);
        deckPile.gameObject.SetActive(true);
        // Fills the visual deck pile with one card per card currently in the deck list, before the
        // intro dialogue starts.
        yield return deckPile.SpawnCards(RunState.DeckList.Count, 1f);
        yield return TextDisplayer.Instance.PlayDialogueEvent("BoulderChoiceIntro", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
        LeshyAnimationController.Instance.RightArm.PlayAnimation("prospector_intro");
        yield return new WaitForSeconds(1f);
        ViewManager.Instance.SwitchToView(choicesView, false, false);
        // Captured by every boulder's selection callback; it stays null until a boulder is
        // clicked, which is what the WaitUntil below polls.
        SelectableCard selectedCard = null;
        // Lays out three cards at a fixed height, starting one CARD_SPACING to the left of the
        // sequencer and stepping by CARD_SPACING.
        selectableCards = SpawnCards(3, transform, new Vector3(-CARD_SPACING, 5.01f, 0f), CARD_SPACING);
        foreach (SelectableCard boulder in selectableCards)
        {
            PlaceSelectableCard(boulder, SPAWNED_CARD_OFFSET);
            boulder.Initialize(CardLoader.GetCardByName("Boulder"), delegate (SelectableCard c)
            {
                selectedCard = c;
            });
            boulder.PickupCursorType = CursorType.Pickaxe;
            // A short stagger, so the boulders animate in one after another rather than all at
            // once.
            yield return new WaitForSeconds(0.1f);
        }
        // Cards are enabled only once all three are in place, so a click cannot land while the row
        // is still being dealt.
        selectableCards.ForEach(delegate (SelectableCard x)
        {
            x.SetEnabled(true);
        });
        TextDisplayer.Instance.ShowMessage("[c:bR]Show me where to strike![c:]", Emotion.Anger, TextDisplayer.LetterAnimation.WavyJitter, DialogueEvent.Speaker.Single);
        yield return new WaitUntil(() => selectedCard != null);
        TextDisplayer.Instance.Clear();
        // Disabling every boulder right after the first pick keeps a second click from overwriting
        // selectedCard during the strike.
        selectableCards.ForEach(delegate (SelectableCard x)
        {
            x.SetEnabled(false);
        });
        yield return StrikeAnimation(selectedCard.transform.position);
        selectedCard.Anim.PlayDeathAnimation(true);
        yield return new WaitForSeconds(0.25f);
        // The reward spawns at the struck boulder's position, which is still valid because that
        // boulder object is destroyed only further down.
        yield return RewardSequence(selectedCard.transform.position);
        yield return new WaitForSeconds(0.25f);
        // Removing the picked card first means the exit loop sends off only the two untouched
        // boulders. The picked one is destroyed separately below, since it is no longer in the
        // list.
        selectableCards.Remove(selectedCard);
        foreach (SelectableCard boulder in selectableCards)
        {
            boulder.Anim.ExitBoard(0.3f, new Vector3(-1f, -1f, 6f));
            yield return new WaitForSeconds(0.05f);
        }
        yield return new WaitForSeconds(0.75f);
        selectableCards.ForEach(delegate (SelectableCard x)
        {
            Destroy(x.gameObject);
        });
        Destroy(selectedCard.gameObject);
        LeshyAnimationController.Instance.RightArm.SetTrigger("prospector_hide");
        // Takes away the rule book that RewardSequence puts on the board for creature rewards.
        TableRuleBook.Instance.SetOnBoard(false);
        yield return deckPile.DestroyCards(0.5f);
        deckPile.gameObject.SetActive(false);
        ViewManager.Instance.SwitchToView(View.Default, false, true);
        yield return LeshyAnimationController.Instance.TakeOffMask();
        yield return new WaitForSeconds(1f);
        // The return to the map happens only when a flow manager exists; without one, the sequence
        // simply ends here.
        if (GameFlowManager.Instance != null)
        {
            GameFlowManager.Instance.TransitionToGameState(GameState.Map, null);
        }

    }

    private IEnumerator StrikeAnimation(Vector3 targetPos)
    {
        ViewManager.Instance.SwitchToView(View.Default, false, false);
        yield return new WaitForSeconds(0.1f);
        LeshyAnimationController.Instance.RightArm.SetTrigger("prospector_strike");
        yield return new WaitForSeconds(0.5f);
        ViewManager.Instance.SwitchToView(choicesView, false, true);
        // Places the arm relative to the target, with y always 0. For example, a boulder at x=1.5,
        // z=0 gives an arm offset of (-1.1, 0, 2).
        Vector3 a = new Vector3(targetPos.x - 2.6f, 0f, targetPos.z + 2f);
        LeshyAnimationController.Instance.RightArm.OffsetPosition(a, 0.2f);
        yield return new WaitForSeconds(0.25f);
        AudioController.Instance.PlaySound3D("metal_object_hit#1", MixerGroup.TableObjectsSFX, targetPos, 1f);
        // The arm reset is scheduled rather than awaited. This coroutine therefore ends right
        // after the hit sound, and the caller starts the death animation while the arm is still
        // returning.
        CustomCoroutine.WaitThenExecute(0.35f, delegate
        {
            LeshyAnimationController.Instance.RightArm.ResetPosition(0.2f, false);
        }, false);
        yield break;
    }

    private IEnumerator RewardSequence(Vector3 spawnPos)
    {
        // A fresh card is created under the sequencer and moved onto the struck boulder's position
        // before being placed with the shared offset.
        SelectableCard rewardCard = SpawnCard(transform);
        rewardCard.transform.position = spawnPos;
        PlaceSelectableCard(rewardCard, SPAWNED_CARD_OFFSET);
        CardInfo rewardInfo = null;
        // Each randomSeed++ hands over the current seed and then advances it. The gold roll uses seed n
        // and the pool draw uses n+1, so the same save seed gives the same reward.
        int randomSeed = SaveManager.SaveFile.GetCurrentRandomSeed();
        // Gold only when the seeded value is above 0.66; otherwise a creature is drawn from the
        // filtered pool.
        bool isGold = SeededRandom.Value(randomSeed++) > 0.66f;
        if (isGold)
        {
            rewardInfo = CardLoader.GetCardByName("PeltGolden");
        }
        else
        {
            List<CardInfo> unlockedCards = CardLoader.GetUnlockedCards(CardMetaCategory.ChoiceNode, CardTemple.Nature);
            // Narrows the pool to Nature choice-node cards that carry the Insect tribe and lack
            // the SatisfiesRingTrial trait.
            unlockedCards.RemoveAll((CardInfo x) => !x.tribes.Contains(Tribe.Insect) || x.traits.Contains(Trait.SatisfiesRingTrial));
            List<CardInfo> insectCards = CardLoader.GetDistinctCardsFromPool(randomSeed++, 1, unlockedCards, true, false);
            // If the filter leaves nothing to draw, MantisGod is used, so a reward card is set in
            // every case.
            if (insectCards.Count > 0)
            {
                rewardInfo = insectCards[0];
            }
            else
            {
                rewardInfo = CardLoader.GetCardByName("MantisGod");
            }
        }
        bool cardSelected = false;
        rewardCard.Initialize(rewardInfo, delegate (SelectableCard s)
        {
            cardSelected = true;
        });
        // Interaction stays off while the reveal dialogue plays, so the card cannot be taken
        // before the dialogue finishes.
        rewardCard.SetInteractionEnabled(false);
        yield return new WaitForSeconds(0.5f);
        yield return TextDisplayer.Instance.PlayDialogueEvent(isGold ? "BoulderChoiceGold" : "BoulderChoiceCreature", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
        yield return new WaitForSeconds(0.1f);
        // Creature rewards put the rule book on the board so the card can be inspected; it is
        // hidden again once the card is taken.
        if (!isGold)
        {
            TableRuleBook.Instance.SetOnBoard(true);
        }
        rewardCard.SetEnabled(true);
        rewardCard.SetInteractionEnabled(true);
        yield return new WaitUntil(() => cardSelected);
        rewardCard.SetEnabled(false);
        rewardCard.SetInteractionEnabled(false);
        if (!isGold)
        {
            RuleBookController.Instance.SetShown(false, true);
        }
        // The card is flown to the deck pile and added to it visually, then added separately to
        // the run's deck, which is what keeps the reward.
        deckPile.MoveCardToPile(rewardCard, true, 0f, 0.7f);
        deckPile.AddToPile(rewardCard.transform);
        RunState.Run.playerDeck.AddCard(rewardCard.Info);
        yield return new WaitForSeconds(0.5f);
    }
}
