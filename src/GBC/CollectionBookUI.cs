/*
 * Showing the window turns on its panel and fills the collection view from the saved collection in
 * inventory mode; the panel goes off only once hiding has ended.
 */
using DiskCardGame;
using UnityEngine;

namespace GBC
{
    /// <summary>
    /// A window showing the player's whole card collection.
    /// </summary>
    public class CollectionBookUI : GBCUIWindow
    {
        [SerializeField]
        private GameObject mainPanel;

        [SerializeField]
        private CollectionUI collection;

        protected override void OnShow()
        {
            this.mainPanel.SetActive(true);
            this.collection.Initialize(SaveData.Data.collection.Cards, CollectionUI.CardDisplayMode.Inventory);
        }

        protected override void OnHideEnd()
        {
            this.mainPanel.SetActive(false);
        }
    }
}
