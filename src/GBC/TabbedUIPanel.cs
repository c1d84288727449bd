/*
 * Base for panels switched by a row of tab buttons. A click marks that tab's sprite as selected,
 * passes its list index to OnTabSelected for subclasses and plays the menu sound.
 */
using System.Collections.Generic;
using DiskCardGame;
using GBC;
using UnityEngine;

namespace GBC
{
    public class TabbedUIPanel : ManagedBehaviour
    {
        [SerializeField]
        private List<GenericUIButton> tabButtons = new List<GenericUIButton>();

        [SerializeField]
        private Sprite selectedTabSprite;

        [SerializeField]
        private Sprite defaultTabSprite;

        private void Awake()
        {
            // The index is looked up from the clicked button, so the list order defines the tab
            // numbering.
            foreach(var button in tabButtons) { button.OnButtonDown += (b) => SelectTab(tabButtons.IndexOf(b)); }
        }

        /// <param name="tabIndex">index of tab that was selected based on the indexes of the list of tab buttons</param>
        protected virtual void OnTabSelected(int tabIndex) { }

        /// <summary>
        /// Resets all tabs to the default sprite before marking one; needs a SpriteRenderer on each
        /// button, and subclasses can call it without triggering the sound or callback.
        /// </summary>
        protected void ShowActiveTab(int tabIndex)
        {
            foreach (GenericUIButton button in tabButtons)
                button.GetComponent<SpriteRenderer>().sprite = defaultTabSprite;
            tabButtons[tabIndex].GetComponent<SpriteRenderer>().sprite = selectedTabSprite;
        }

        private void SelectTab(int tabIndex)
        {
            ShowActiveTab(tabIndex);
            OnTabSelected(tabIndex);
            MenuController.PlayMenuCrunchSound(loud: true);
        }
    }
}
