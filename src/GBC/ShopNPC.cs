/*
 * Runs a shop that opens after an NPC's dialogue. It always offers four cards, one from each of
 * four serialized lists. Each slot cycles through its own list by a purchase counter kept in the
 * temple's save data. ShopUI reports purchases by slot index, and OnCardPurchased advances that
 * slot's counter so the next refresh shows the next card. The counters live in SaveData, so shop
 * progress persists with the save.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DiskCardGame;

namespace GBC
{
    public class ShopNPC : DialogueNPC
    {
        [Header("Shop Params")]
        [SerializeField]
        private ShopUI shopUI;

        [SerializeField]
        private CardTemple temple;

        [SerializeField]
        private List<CardInfo> card1Inventory;

        [SerializeField]
        private List<CardInfo> card2Inventory;

        [SerializeField]
        private List<CardInfo> card3Inventory;

        [SerializeField]
        private List<CardInfo> card4Inventory;

        /// <summary>
        /// Read from the save data on every access, so the counters are never cached here.
        /// </summary>
        private TempleSaveData.ShopInventoryState InventoryState => SaveData.Data.GetTempleData(temple).shopState;

        private void Start()
        {
            shopUI.CardPurchased += OnCardPurchased;
        }

        public void RefreshShopInventory()
        {
            shopUI.UpdateInventory(this, temple, GetInventory());
        }

        /// <summary>
        /// After a 0.2 second pause it fills and opens the shop, then holds the dialogue sequence
        /// until the shop is closed.
        /// </summary>
        protected override IEnumerator PostDialogueSequence()
        {
            yield return new WaitForSeconds(0.2F);
            RefreshShopInventory();
            shopUI.Show();
            yield return new WaitWhile(() => shopUI.Active);
        }

        private List<CardInfo> GetInventory()
        {
            List<CardInfo> inventory = new List<CardInfo>();

            // Removes, in place, one-per-deck cards the collection already holds. Since this
            // shortens the list, later indices can shift to different cards.
            card1Inventory.RemoveAll(x => x.onePerDeck && SaveData.Data.collection.Cards.Exists(y => y.name == x.name));

            // Each list must be non-empty, since the modulo by zero would throw. Example: progress
            // 5 on a list of 3 picks index 2, so the stock wraps around.
            int index1 = InventoryState.card1Progress % card1Inventory.Count;
            int index2 = InventoryState.card2Progress % card2Inventory.Count;
            int index3 = InventoryState.card3Progress % card3Inventory.Count;
            int index4 = InventoryState.card4Progress % card4Inventory.Count;
            
            inventory.Add(card1Inventory[index1]);
            inventory.Add(card2Inventory[index2]);
            inventory.Add(card3Inventory[index3]);
            inventory.Add(card4Inventory[index4]);

            return inventory;
        }

        /// <summary>
        /// Slot indices 0 to 3 match the order of the inventory list; any other index is ignored.
        /// </summary>
        private void OnCardPurchased(int cardIndex)
        {
            switch (cardIndex)
            {
                case 0:
                    InventoryState.card1Progress++;
                    break;
                case 1:
                    InventoryState.card2Progress++;
                    break;
                case 2:
                    InventoryState.card3Progress++;
                    break;
                case 3:
                    InventoryState.card4Progress++;
                    break;
            }
        }
    }
}
