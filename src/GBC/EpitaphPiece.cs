/*
 * A selectable epitaph fragment on the tombstone screen, which moves it between its starting panel
 * and an epitaph slot. DisplayEpitaph fills the text from translated data lines. It fades and
 * disables the piece when save data records it as placed on a different tombstone. PlaceInSlot and
 * ReturnToPanel reparent the piece and zero its local position, and clicks go to the tombstone
 * screen through OnSelected.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;

namespace GBC;

public class EpitaphPiece : SlottableUIElement
{
    [Header("Epitaph")]
    [SerializeField]
    private EpitaphPieceData data;

    [SerializeField]
    private TombstoneUI tombstoneUI;

    [SerializeField]
    private SpriteRenderer mainRenderer;

    [SerializeField]
    private Sprite hoveringSprite;

    [SerializeField]
    private Sprite defaultSprite;

    [SerializeField]
    private GameObject fadeOverlay;

    [SerializeField]
    private EpitaphPiecePanel startingPanel;

    [SerializeField]
    private List<PixelText> pixelText = new List<PixelText>();

    public EpitaphPieceData Data => this.data;

    public bool PlacedInOtherTomb { get; private set; }

    protected override bool CollisionIs2D => true;

    protected override void Awake()
    {
        base.Awake();
        InitializePosition(Vector2.zero);
    }

    public void ShowCursorHovering(bool hovering)
    {
        mainRenderer.sprite = ((!hovering) ? defaultSprite : hoveringSprite);
    }

    public void DisplayEpitaph(int tombstoneIndex)
    {
        string epitaphText = Localization.Translate(data.descriptionLine1);
        if (!string.IsNullOrEmpty(data.descriptionLine2))
        {
            string secondLine = Localization.Translate(data.descriptionLine2);
            // A translated second line longer than 19 characters is swapped for the short variant,
            // which is used without a length check.
            if (secondLine.Length > 19)
            {
                secondLine = Localization.Translate(data.descriptionLine2Short);
            }
            epitaphText = epitaphText + "\n" + secondLine;
        }
        pixelText[0].SetText(epitaphText, false);
        // Placed elsewhere only when save data says placed and the stored tombstone differs from
        // the one being shown; a piece placed on this tomb stays enabled.
        PlacedInOtherTomb = data.SaveState.placed && data.SaveState.tombstoneIndex != tombstoneIndex;
        SetFaded(PlacedInOtherTomb);
        SetEnabled(!PlacedInOtherTomb);
    }

    public void SetMovingToSlot()
    {
        // Drawn ten orders above the default while it tweens, so it passes over other pieces;
        // PlaceInSlot restores the default.
        SetSortingOrder(defaultSortOrder + 10);
    }

    public void PlaceInSlot(EpitaphSlot slot)
    {
        slot.Piece = this;
        SetSortingOrder(defaultSortOrder);
        base.transform.parent = slot.transform;
        SetSlotted(slotted: true);
    }

    public void ReturnToPanel()
    {
        base.transform.parent = startingPanel.transform;
        SetSlotted(slotted: false);
    }

    private void SetSlotted(bool slotted)
    {
        base.transform.localPosition = Vector2.zero;
        // Turns off this component's own updates while slotted; the interactable state is set
        // separately and also stays off for pieces placed in another tomb.
        enabled = !slotted;
        SetEnabled(!slotted && !PlacedInOtherTomb);
        Slotted = slotted;
        ShowCursorHovering(hovering: false);
    }

    private void SetFaded(bool faded)
    {
        fadeOverlay.SetActive(faded);
    }

    protected override void OnSelected()
    {
        this.tombstoneUI.OnPieceSelected(this);
    }

    protected override int GetSortingOrder()
    {
        return 10;
    }

    protected override void SetSortingOrder(int sortingOrder)
    {
        mainRenderer.sortingOrder = sortingOrder;
        foreach (PixelText label in pixelText)
        {
            // Text draws one order above the main sprite.
            label.SetSortingOrder(sortingOrder + 1);
        }
    }

    protected override void OnCursorEnter()
    {
        ShowCursorHovering(hovering: true);
    }

    protected override void OnCursorExit()
    {
        ShowCursorHovering(hovering: false);
    }

    private void OnDisable()
    {
        ShowCursorHovering(hovering: false);
    }
}
