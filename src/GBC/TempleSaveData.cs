/*
 * Shared save state for a temple: shop progress, camera position and room id, plus nested state
 * types reused by subclasses.
 */
using DiskCardGame;
using UnityEngine;

namespace GBC;

public class TempleSaveData
{
    public class ShopInventoryState
    {
        public int card1Progress;

        public int card2Progress;

        public int card3Progress;

        public int card4Progress;
    }

    public class SlidersSaveState
    {
        public int index;

        public int[] sliderPositions;
    }

    public ShopInventoryState shopState;

    public Vector2 cameraPosition;

    public string roomId;

    /// <summary>
    /// Creates the shop state, then calls the subclass hook, so subclasses set up their own fields
    /// in InitializeTempleSpecific rather than overriding this.
    /// </summary>
    public void Initialize()
    {
        shopState = new ShopInventoryState();
        InitializeTempleSpecific();
    }

    protected virtual void InitializeTempleSpecific()
    {
    }
}
