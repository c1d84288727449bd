/*
 * Sets draw order from vertical position so objects lower on screen draw in front. It sorts once
 * at start, or every frame when sortEveryFrame is set. The result goes to the sprite renderer if
 * one is assigned, otherwise to the sorting group.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace GBC;

public class SetOverworldSortOrder : ManagedBehaviour
{
    [SerializeField]
    private bool sortEveryFrame;

    [SerializeField]
    private SpriteRenderer rendererToSort;

    [SerializeField]
    private SortingGroup sortingGroupToSort;

    [SerializeField]
    private int sortAdjustment;

    [SerializeField]
    private float yPositionOffset;

    private void Start()
    {
        SetSortOrder();
    }

    public override void ManagedUpdate()
    {
        if (sortEveryFrame)
        {
            SetSortOrder();
        }
    }

    public void SetSortOrder()
    {
        // Each 0.01 units of y is one order step: y=1.5 with offset 0 and adjustment 2 gives
        // -150+2 = -148, and the int cast truncates toward zero.
        int sortingOrder = (int)((base.transform.position.y + yPositionOffset) * -100f) + sortAdjustment;
        if (rendererToSort != null)
        {
            rendererToSort.sortingOrder = sortingOrder;
        }
        else if (sortingGroupToSort != null)
        {
            sortingGroupToSort.sortingOrder = sortingOrder;
        }
    }
}
