using System.Linq;
using TMPro;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// The printer screen beside the card scanner. It shows the name of a card for the player to
    /// build; scanning a built card with exactly that name completes FactoryPrinterScreenMatched.
    /// </summary>
    public class FactoryScannerScreen : Singleton<FactoryScannerScreen>
    {
        [SerializeField]
        private TextMeshPro screenText;

        /// <summary>
        /// One index per name part, as in BuildACardInfo.nameIndices.
        /// </summary>
        [SerializeField]
        private int[] targetNameIndices = new int[3];

        private void Start()
        {
            this.UpdateScreen();
        }

        public void UpdateScreen()
        {
            if (StoryEventsData.EventCompleted(StoryEvent.FactoryPrinterScreenMatched))
            {
                this.screenText.text = Localization.Translate("MATCH");
                return;
            }
            BuildACardInfo target = new BuildACardInfo();
            target.nameIndices = this.targetNameIndices;
            this.screenText.text = target.GetName();
        }

        public void CheckBuildACardMatch(BuildACardInfo buildACardInfo)
        {
            if (!StoryEventsData.EventCompleted(StoryEvent.FactoryPrinterScreenMatched) && buildACardInfo.nameIndices.SequenceEqual(this.targetNameIndices))
            {
                StoryEventsData.SetEventCompleted(StoryEvent.FactoryPrinterScreenMatched, false, true);
                AudioController.Instance.PlaySound3D("holomap_node_pickup_alt", MixerGroup.TableObjectsSFX, base.transform.position);
                this.UpdateScreen();
            }
        }
    }
}
