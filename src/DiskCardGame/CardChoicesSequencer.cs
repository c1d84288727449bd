/*
 * Runs a card-choice event: ChooseCards readies gamepad input, the table and the deck pile,
 * switches the camera, then waits on CardSelectionSequence, which subclasses override to spawn and
 * pick cards. Afterwards it clears the pile and the text and returns to the map. EnableViewDeck
 * and DisableViewDeck must be used as a pair, because only the second one unsubscribes
 * OnViewChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame;

public class CardChoicesSequencer : ManagedBehaviour {
    [SerializeField]
    protected CardPile deckPile;

    [SerializeField]
    protected GameObject selectableCardPrefab;

    [SerializeField]
    protected View choicesView = View.Choices;

    [SerializeField]
    protected GamepadGridControl gamepadGrid;

    /// <summary>
    /// Cards that the collider and rotation helpers act on; SpawnCards does not add to this list,
    /// so subclasses fill it themselves.
    /// </summary>
    protected List<SelectableCard> selectableCards = new List<SelectableCard>();

    private Vector3 baseParentPosition;

    /// <summary>
    /// Pose used by ExamineCardWithDialogue; subclasses can override both the position and the
    /// rotation.
    /// </summary>
    protected virtual Vector3 CardExaminePosition => Vector3.zero;

    protected virtual Vector3 CardExamineEulers => new Vector3(105f, 178.5f, 180f);

    public IEnumerator ChooseCards(SpecialNodeData choicesData) {
        if (gamepadGrid != null) {
            gamepadGrid.enabled = true;
        }

        Singleton<TableRuleBook>.Instance.SetOnBoard(onBoard: true);
        // Started without waiting, so the deck pile lays out one card for each card in the current
        // deck while the view switches and the selection begins.
        StartCoroutine(deckPile.SpawnCards(SaveManager.SaveFile.CurrentDeck.Cards.Count, 1f));
        Singleton<ViewManager>.Instance.SwitchToView(choicesView, false, true);
        // Blocks here until the subclass sequence finishes; the base version ends at once.
        yield return CardSelectionSequence(choicesData);
        if (gamepadGrid != null) {
            gamepadGrid.enabled = false;
        }

        yield return new WaitForSeconds(0.75f);
        yield return deckPile.DestroyCards(0.5f);
        Singleton<TextDisplayer>.Instance.Clear();
        if (Singleton<GameFlowManager>.Instance != null) {
            Singleton<GameFlowManager>.Instance.TransitionToGameState(GameState.Map);
        }
    }

    public virtual IEnumerator CardSelectionSequence(SpecialNodeData choicesData) {
        yield break;
    }

    protected SelectableCard SpawnCard(Transform parent) {
        GameObject gameObject = UnityEngine.Object.Instantiate(selectableCardPrefab);
        gameObject.transform.SetParent(parent);
        gameObject.SetActive(false);
        return gameObject.GetComponent<SelectableCard>();
    }

    protected List<SelectableCard> SpawnCards(int numCards, Transform parent, Vector3 anchorPos, float cardSpacing = 1.5f) {
        List<SelectableCard> list = new List<SelectableCard>();
        for (int i = 0; i < numCards; i++) {
            SelectableCard selectableCard = SpawnCard(parent);
            if (gamepadGrid != null) {
                // Every spawned card joins the first gamepad row, so the grid needs at least one
                // row.
                gamepadGrid.Rows[0].interactables.Add(selectableCard);
            }

            // Cards line up along local x from the anchor: three cards at anchor x -1.5 with
            // spacing 1.5 land at -1.5, 0 and 1.5.
            selectableCard.transform.localPosition = new Vector3(anchorPos.x + cardSpacing * (float)i, anchorPos.y, anchorPos.z);
            list.Add(selectableCard);
        }

        return list;
    }

    protected void PlaceSelectableCard(SelectableCard card, Vector3 spawnOffset) {
        card.gameObject.SetActive(value: true);
        // Shows the card lying flat and runs its 0.3 second entry from spawnOffset; input stays
        // off until something calls SetEnabled again.
        card.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
        card.EnterBoard(0.3f, spawnOffset);
        card.SetEnabled(enabled: false);
    }

    protected IEnumerator ExamineCardWithDialogue(SelectableCard card, string message) {
        // Saves the world pose, then holds the card in the examine pose until the player dismisses
        // the message.
        ResetLocalRotations();
        Vector3 originalCardPos = card.transform.position;
        Vector3 originalCardRot = card.transform.eulerAngles;
        Tween.Position(card.transform, CardExaminePosition, 0.1f, 0f, Tween.EaseOut, Tween.LoopType.None, null, null, obeyTimescale: true);
        Tween.Rotation(card.transform, CardExamineEulers, 0.1f, 0.05f, Tween.EaseInOut, Tween.LoopType.None, null, null, obeyTimescale: true);
        yield return Singleton<TextDisplayer>.Instance.ShowUntilInput(message);
        Tween.Position(card.transform, originalCardPos, 0.1f, 0.05f, Tween.EaseOut, Tween.LoopType.None, null, null, obeyTimescale: true);
        Tween.Rotation(card.transform, originalCardRot, 0.1f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, obeyTimescale: true);
        // The return rotation starts at once but the return move waits 0.05 seconds, so 0.05 + 0.1
        // = 0.15 seconds covers both before the tilt in OnCardInspected.
        yield return new WaitForSeconds(0.15f);
        OnCardInspected(card);
    }

    protected void OnCardInspected(SelectableCard card) {
        ResetLocalRotations();
        // Straightens every listed card, then tilts this one 3 degrees one way if face down and
        // the other way if face up.
        card.SetLocalRotation(card.FaceDown ? 3 : (-3), 20f);
        card.Anim.PlayRiffleSound();
    }

    protected void SetCollidersEnabled(bool collidersEnabled) {
        foreach (SelectableCard selectableCard in selectableCards) {
            selectableCard.GetComponent<Collider>().enabled = collidersEnabled;
        }
    }

    protected void ResetLocalRotations() {
        foreach (SelectableCard selectableCard in selectableCards) {
            selectableCard.SetLocalRotation(0f, 40f);
        }
    }

    protected void EnableViewDeck(ViewController.ControlMode viewControlMode, Vector3 baseParentPosition) {
        this.baseParentPosition = baseParentPosition;
        Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(viewControlMode);
        Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
        Singleton<ViewManager>.Instance.ViewChanged += OnViewChanged;
    }

    protected void DisableViewDeck() {
        Singleton<ViewManager>.Instance.ViewChanged -= OnViewChanged;
        Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(ViewController.ControlMode.Map);
        Singleton<ViewManager>.Instance.SwitchToView(choicesView, immediate: false, lockAfter: false);
        Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
    }

    private void OnViewChanged(View newView, View oldView) {
        // While the deck review is open, the choice cards lose their colliders so they cannot be
        // clicked, and the review sits 2 units along -z from the base position; any other view
        // undoes both.
        if (newView == View.MapDeckReview) {
            SetCollidersEnabled(collidersEnabled: false);
            Singleton<DeckReviewSequencer>.Instance.SetDeckReviewShown(shown: true, base.transform, baseParentPosition + Vector3.back * 2f);
        }
        else {
            SetCollidersEnabled(collidersEnabled: true);
            Singleton<DeckReviewSequencer>.Instance.SetDeckReviewShown(shown: false, base.transform, baseParentPosition);
        }
    }
}
