/*
 * A 2D slot on the tombstone screen that holds at most one epitaph piece; the tombstone screen
 * subscribes to its clicks in its own Start. Its sprite renderer is the highlight. It is hidden by
 * default and shows the hover sprite while the cursor is over the slot. While ShowSelected is on
 * it shows the selected sprite, and hover changes are ignored.
 */
using DiskCardGame;
using UnityEngine;

namespace GBC;

public class EpitaphSlot : MainInputInteractable
{
    [SerializeField]
    private TombstoneUI tombstoneUI;

    [SerializeField]
    private AnimatingSprite flashingAnim;

    [SerializeField]
    private Sprite selectedSprite;

    [SerializeField]
    private Sprite hoveringSprite;

    private bool selected;

    public EpitaphPiece Piece { get; set; }

    protected override bool CollisionIs2D => true;

    public override CursorType CursorType
    {
        get
        {
            if (Piece != null)
            {
                return CursorType.Pickup;
            }

            if (tombstoneUI.SelectedPiece != null)
            {
                return CursorType.Place;
            }

            return CursorType.Default;
        }
    }

    private void OnDisable()
    {
        GetComponent<SpriteRenderer>().enabled = false;
    }

    public void ShowSelected(bool selected)
    {
        // Passing false hides the renderer and clears the flag, so hovering changes the look
        // again.
        GetComponent<SpriteRenderer>().enabled = selected;
        GetComponent<SpriteRenderer>().sprite = selectedSprite;
        this.selected = selected;
    }

    protected override void OnCursorEnter()
    {
        if (!selected)
        {
            GetComponent<SpriteRenderer>().enabled = true;
            GetComponent<SpriteRenderer>().sprite = hoveringSprite;
            // The held piece's hover look follows the slot's.
            if (Piece != null)
            {
                Piece.ShowCursorHovering(hovering: true);
            }
        }
    }

    protected override void OnCursorExit()
    {
        if (!selected)
        {
            GetComponent<SpriteRenderer>().enabled = false;
            if (Piece != null)
            {
                Piece.ShowCursorHovering(hovering: false);
            }
        }
    }

    public void SetFlashing(bool flashing)
    {
        if (flashing)
        {
            flashingAnim.StartFromBeginning();
        }
        else
        {
            flashingAnim.StopAnimating();
        }
    }
}
