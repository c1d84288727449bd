/*
 * Window for the epitaph puzzle on the undead temple tombstones, where each tombstone has a top, a
 * middle and a bottom slot for found pieces. Clicking a slot selects it, ejects any piece it holds
 * and slides in the pieces of that slot's type. Choosing a piece and then the same empty slot
 * tweens the piece in and saves it. Once every piece sits on its goal tombstone, a sequence hides
 * the window, lowers the tombstones, updates the ghouls and plays a Grimora line.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using Pixelplacement;
using UnityEngine;

namespace GBC;

public class TombstoneUI : GBCUIWindow
{
    /// <summary>
    /// A piece type indexes pieceSlots and a slot's index is cast back to a type, so the slots must
    /// be listed top, middle, bottom.
    /// </summary>
    public enum EpitaphPieceType
    {
        Top,
        Middle,
        Bottom
    }

    [SerializeField]
    private GameObject mainPanel;

    [SerializeField]
    private GameObject piecesPanel;

    [SerializeField]
    private List<EpitaphSlot> pieceSlots = new List<EpitaphSlot>();

    [SerializeField]
    private List<EpitaphPiecePanel> piecePanels = new List<EpitaphPiecePanel>();

    [SerializeField]
    private List<TombstoneVolume> tombstones = new List<TombstoneVolume>();

    [SerializeField]
    private List<GhoulNPC> ghouls = new List<GhoulNPC>();

    [SerializeField]
    private DialogueSpeaker grimoraSpeaker;

    [SerializeField]
    private GamepadGridControl gamepadGrid;

    /// <summary>
    /// Local x that the main panel moves to while the pieces panel is shown beside it.
    /// </summary>
    private const float OFF_CENTER_MAIN_PANEL_X = -0.74f;

    private EpitaphPiece selectedPiece;

    private EpitaphSlot selectedSlot;

    /// <summary>
    /// Tombstone being edited; it is written into save data when a piece is placed.
    /// </summary>
    private int currentTombIndex;

    public EpitaphPiece SelectedPiece => selectedPiece;

    private void Start()
    {
        foreach (EpitaphSlot pieceSlot in pieceSlots)
        {
            pieceSlot.CursorSelectEnded += delegate (MainInputInteractable i)
                { OnSlotSelected(i as EpitaphSlot); };
        }
        // A puzzle already solved on load skips the sequence and just opens the tombstones and
        // updates the ghouls.
        if (PuzzleIsSolved())
        {
            tombstones.ForEach(delegate (TombstoneVolume x)
            {
                x.SetPassable();
            });
            ghouls.ForEach(delegate (GhoulNPC x)
            {
                x.SetPuzzleSolved();
            });
        }
    }

    public override void ManagedUpdate()
    {
        // A select press that lands on neither a slot nor a piece drops the current piece
        // selection.
        if (selectedPiece != null && InputButtons.GetButtonDown(Button.Select) && !(Singleton<InteractionCursor>.Instance.CurrentInteractable is EpitaphSlot) && !(Singleton<InteractionCursor>.Instance.CurrentInteractable is EpitaphPiece))
        {
            OnPieceSelected(null);
        }
    }

    /// <summary>
    /// Null clears the selection; a non-null piece is marked selected, and the chosen slot flashes
    /// to show where it can go.
    /// </summary>
    public void OnPieceSelected(EpitaphPiece piece)
    {
        if (selectedPiece != null)
        {
            selectedPiece.SetSelected(selected: false);
        }
        if (piece != null)
        {
            AudioController.Instance.PlaySound2D("plainBlip2", MixerGroup.None, 1f, 0.25f);
            piece.SetSelected(selected: true);
            InteractionCursor.Instance.DefaultCursorType = CursorType.Place;
            if (selectedSlot != null)
            {
                selectedSlot.SetFlashing(flashing: true);
            }
        }
        else
        {
            InteractionCursor.Instance.DefaultCursorType = CursorType.Default;
            if (selectedPiece != null)
            {
                selectedPiece.ShowCursorHovering(hovering: false);
            }
            if (selectedSlot != null)
            {
                selectedSlot.SetFlashing(flashing: false);
            }
        }
        selectedPiece = piece;
        // With a gamepad, choosing a piece after a slot places it at once, with no second slot
        // press.
        if (selectedPiece != null && selectedSlot != null && GamepadInputHandler.Instance.GamepadMode)
        {
            OnSlotSelected(selectedSlot);
        }
    }

    public void DisplayEpitaphsForTomb(int tombIndex)
    {
        currentTombIndex = tombIndex;
        foreach (EpitaphPiecePanel piecePanel in piecePanels)
        {
            piecePanel.UpdatePiece(tombIndex);
            // Pieces saved on this tomb go into the slot of their type; all others return to their
            // panels, including pieces placed on other tombs, which DisplayEpitaph has faded.
            if (piecePanel.Piece.Data.SaveState.placed && piecePanel.Piece.Data.SaveState.tombstoneIndex == tombIndex)
            {
                EpitaphSlot epitaphSlot = pieceSlots[(int)piecePanel.Piece.Data.pieceType];
                piecePanel.Piece.PlaceInSlot(epitaphSlot);
            }
            else
            {
                piecePanel.Piece.ReturnToPanel();
            }
        }
    }

    protected override void OnShow()
    {
        mainPanel.SetActive(value: true);
        // Slot references are cleared here and refilled by DisplayEpitaphsForTomb.
        pieceSlots.ForEach(delegate (EpitaphSlot x)
        {
            x.Piece = null;
        });
        if (selectedSlot != null)
        {
            selectedSlot.ShowSelected(selected: false);
            selectedSlot = null;
        }
        SetPiecesPanelShown(shown: false, immediate: true);
        SetSlotsEnabled(slotsEnabled: true);
    }

    protected override void OnHideStart()
    {
        SetSlotsEnabled(slotsEnabled: false);
    }

    protected override void OnHideEnd()
    {
        SetPiecesPanelShown(shown: false, immediate: true);
        mainPanel.SetActive(value: false);
        InteractionCursor.Instance.DefaultCursorType = CursorType.Default;
    }

    /// <summary>
    /// With no piece selected, a click selects the slot. With a piece selected, the piece is placed
    /// only if this is the selected slot and it is empty; any other slot just cancels the
    /// selection.
    /// </summary>
    private void OnSlotSelected(EpitaphSlot slot)
    {
        if (selectedPiece == null)
        {
            pieceSlots.ForEach(delegate (EpitaphSlot x)
            {
                x.ShowSelected(selected: false);
            });
            selectedSlot = slot;
            selectedSlot.ShowSelected(selected: true);
            // The slot's list position gives the piece type; the second slot shows Middle pieces.
            EpitaphPieceType pieceType = (EpitaphPieceType)pieceSlots.IndexOf(slot);
            ShowPanelsForType(pieceType);
            if (slot.Piece != null)
            {
                EpitaphPiece ejectedPiece = slot.Piece;
                MenuController.PlayMenuCrunchSound();
                slot.Piece.ReturnToPanel();
                // Ejecting also clears the placed flag in save data, so the piece counts as loose
                // again.
                slot.Piece.Data.SaveState.placed = false;
                slot.Piece = null;
                if (ejectedPiece != null)
                {
                    // The ejected piece is nudged up-left and tweened back to its panel origin,
                    // 0.1 s later when the panel is still about to slide in.
                    ejectedPiece.transform.localPosition += new Vector3(-0.2f, 0.2f, 0f);
                    Tween.LocalPosition(ejectedPiece.transform, Vector3.zero, 0.15f, piecesPanel.activeSelf ? 0f : 0.1f, Tween.EaseIn);
                }
            }
            else
            {
                AudioController.Instance.PlaySound2D("crunch_short#1", volume: 0.6f);
            }
            if (!piecesPanel.activeSelf)
            {
                SetPiecesPanelShown(shown: true);
            }
            else
            {
                ShakeAll();
            }
        }
        else
        {
            EpitaphPiece placedPiece = null;
            if (slot == selectedSlot && slot.Piece == null)
            {
                placedPiece = selectedPiece;
                // Input stays blocked until OnPieceReachSlot runs at the end of the tween.
                InteractionCursor.Instance.InteractionDisabled = true;
                Tween.Position(selectedPiece.transform, slot.transform.position, 0.2f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, delegate
                {
                    OnPieceReachSlot(placedPiece, slot);
                });
                // The slot and save data are updated now rather than when the tween ends, so the
                // slot already reports its piece during the move.
                slot.Piece = placedPiece;
                selectedPiece.Data.SaveState.placed = true;
                selectedPiece.Data.SaveState.tombstoneIndex = currentTombIndex;
                selectedSlot.ShowSelected(selected: false);
            }
            // The selection is cleared in every case; a placed piece is then raised in draw order
            // for its flight.
            OnPieceSelected(null);
            if (placedPiece != null)
            {
                placedPiece.SetMovingToSlot();
            }
        }
    }

    private void OnPieceReachSlot(EpitaphPiece piece, EpitaphSlot slot)
    {
        InteractionCursor.Instance.InteractionDisabled = false;
        piece.PlaceInSlot(slot);
        ShakeAll();
        AudioController.Instance.PlaySound2D("crunch_short#1", volume: 0.6f);
        if (PuzzleIsSolved())
        {
            StartCoroutine(SolvedSequence());
        }
    }

    /// <summary>
    /// Blocks input and hides the window, then turns off tombstone collision and player movement.
    /// It runs every tombstone's solve coroutine together, updates the ghouls and waits two
    /// seconds. Player movement comes back only after Grimora's dialogue finishes.
    /// </summary>
    private IEnumerator SolvedSequence()
    {
        InteractionCursor.Instance.InteractionDisabled = true;
        yield return new WaitForSeconds(0.1f);
        yield return HideSequence();
        foreach (TombstoneVolume tombstone in tombstones)
        {
            tombstone.SetCollisionEnabled(false);
        }
        Singleton<PlayerMovementController>.Instance.SetEnabled(false);
        yield return new WaitForSeconds(0.5f);
        AudioController.Instance.PlaySound2D("tombstones_lowering", volume: 0.5f);
        foreach (TombstoneVolume tombstone in tombstones)
        {
            StartCoroutine(tombstone.SolveSequence());
        }
        ghouls.ForEach(delegate (GhoulNPC x)
        {
            x.SetPuzzleSolved();
        });
        yield return new WaitForSeconds(2f);
        yield return Singleton<DialogueHandler>.Instance.PlayDialogueEvent("GrimoraPuzzleSolved", TextBox.Style.Undead, grimoraSpeaker, null, TextBox.ScreenPosition.OppositeOfPlayer, true);
        Singleton<PlayerMovementController>.Instance.SetEnabled(true);
    }

    /// <summary>
    /// True only when each piece is placed and its saved tombstone equals its goal.
    /// </summary>
    private bool PuzzleIsSolved()
    {
        foreach (EpitaphPiecePanel piecePanel in piecePanels)
        {
            UndeadTempleSaveData.EpitaphPieceState saveState = piecePanel.Piece.Data.SaveState;
            if (!saveState.placed || saveState.tombstoneIndex != piecePanel.Piece.Data.goalTombstoneIndex)
            {
                return false;
            }
        }
        return true;
    }

    private void ShowPanelsForType(EpitaphPieceType pieceType)
    {
        foreach (GamepadGridControl.Row row in gamepadGrid.Rows)
        {
            // Each row keeps its first interactable and drops the pieces added for the previous
            // type.
            row.interactables.RemoveRange(1, row.interactables.Count - 1);
        }

        // rowIndex advances for every panel of the type, even one not added, so rows stay aligned with
        // panels. Rows must number at least the panels of any one type.
        int rowIndex = 0;
        foreach (EpitaphPiecePanel piecePanel in piecePanels)
        {
            if (piecePanel.Piece.Data.pieceType == pieceType)
            {
                if (piecePanel.Piece != null && !piecePanel.Piece.PlacedInOtherTomb)
                {
                    gamepadGrid.Rows[rowIndex].interactables.Add(piecePanel.Piece);
                }
                piecePanel.gameObject.SetActive(value: true);
                rowIndex++;
            }
            else
            {
                piecePanel.gameObject.SetActive(value: false);
            }
        }
    }

    private void SetSlotsEnabled(bool slotsEnabled)
    {
        pieceSlots.ForEach(delegate (EpitaphSlot x)
        {
            x.SetEnabled(slotsEnabled);
        });
    }

    /// <summary>
    /// Immediate mode sets everything at once. Otherwise the slots are disabled while the main
    /// panel tweens for 0.1 s. When hiding, the pieces panel vanishes first; when showing, it
    /// appears only after the move.
    /// </summary>
    private void SetPiecesPanelShown(bool shown, bool immediate = false)
    {
        Vector2 mainPanelPos = Vector3.zero;
        if (shown)
        {
            mainPanelPos = new Vector2(OFF_CENTER_MAIN_PANEL_X, 0f);
        }
        if (immediate)
        {
            piecesPanel.SetActive(shown);
            mainPanel.transform.localPosition = mainPanelPos;
            return;
        }
        if (!shown)
        {
            piecesPanel.SetActive(value: false);
        }
        SetSlotsEnabled(slotsEnabled: false);
        Tween.LocalPosition(mainPanel.transform, mainPanelPos, 0.1f, 0f, null, Tween.LoopType.None, null, delegate
        {
            piecesPanel.SetActive(shown);
            SetSlotsEnabled(slotsEnabled: true);
            ShakeAll();
        });
    }
}
