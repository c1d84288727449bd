/*
 * A clickable 2D slot on a conduit panel that shows a power number and a border for whether it is
 * powered. The panel object sets the extra power through UpdatePowerValue and the powered state
 * through SetPoweredOn. When a cursor click ends on the slot, the slot hands itself back to the
 * panel through OnSlotSelected. A hover border shows while the cursor is over the slot and hides
 * on exit or when interaction is disabled.
 */
using DiskCardGame;
using UnityEngine;

namespace GBC;

public class ConduitPanelUISlot : MainInputInteractable
{
    [SerializeField]
    private int basePowerValue;

    private int additivePowerValue;

    [SerializeField]
    private ConduitPanelUI conduitUI;

    [SerializeField]
    private SpriteRenderer poweredBorder;

    [SerializeField]
    private GameObject pixelBorder;

    [SerializeField]
    private PixelNumeral valueNumeral;

    [SerializeField]
    private Color poweredOnBorderColor;

    [SerializeField]
    private Color poweredOffBorderColor;

    [SerializeField]
    private Color litNumeralColor;

    public ConduitPanelUICard Card { get; set; }

    public bool Powered { get; private set; }

    public bool HasNonBreakerCard => Card != null && !(Card.IsBreaker);

    /// <summary>
    /// Sum of the inspector base value and the last additive value passed in; base 2 with additive
    /// 3 displays 5.
    /// </summary>
    public int PowerValue => basePowerValue + additivePowerValue;

    /// <summary>
    /// Pickup when a card sits here, Place when the panel holds a selected card to drop, otherwise
    /// the default cursor.
    /// </summary>
    public override CursorType CursorType
    {
        get
        {
            if (Card != null)
            {
                return CursorType.Pickup;
            }

            if (conduitUI.SelectedCard != null)
            {
                return CursorType.Place;
            }

            return CursorType.Default;
        }
    }

    protected override bool CollisionIs2D => true;

    public void SetNumeralLit(bool lit)
    {
        // Unlit uses a fully transparent colour, so the number is hidden rather than greyed.
        valueNumeral.SetColor((!lit) ? new Color(0f, 0f, 0f, 0f) : this.litNumeralColor);
    }

    public void UpdatePowerValue(int additiveValue, bool litNumeral)
    {
        additivePowerValue = additiveValue;
        valueNumeral.DisplayValue(PowerValue);
        SetNumeralLit(litNumeral);
    }

    public void SetPoweredOn(bool poweredOn)
    {
        Powered = poweredOn;
        poweredBorder.enabled = poweredOn;
        pixelBorder.GetComponent<SpriteRenderer>().color = (poweredOn ? this.poweredOnBorderColor : this.poweredOffBorderColor);
    }

    protected override void OnCursorSelectEnd()
    {
        conduitUI.OnSlotSelected(this);
    }

    protected override void OnCursorEnter()
    {
        pixelBorder.gameObject.SetActive(value: true);
    }

    protected override void OnCursorExit()
    {
        pixelBorder.gameObject.SetActive(value: false);
    }

    protected override void OnInteractionDisabled()
    {
        pixelBorder.gameObject.SetActive(value: false);
    }
}
