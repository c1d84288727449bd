using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// A pickup on the map worth some currency. Reaching it shows the gain on the robot's face,
    /// adds it to the save and completes the node.
    /// </summary>
    public class HoloMapGainCurrencyNode : HoloMapNode
    {
        [SerializeField]
        protected int amount;

        public override IEnumerator OnArriveAtNode()
        {
            yield return this.PickupSequence();
        }

        protected virtual IEnumerator PickupSequence()
        {
            AudioController.Instance.PlaySound2D("holomap_node_pickup_alt", MixerGroup.TableObjectsSFX, 1f);
            yield return P03AnimationController.Instance.ShowChangeCurrency(this.amount, true);
            Part3SaveData.Data.currency += this.amount;
            P03AnimationController.Instance.ShowProjectingHologram();
            yield return new WaitForSeconds(0.25f);
            Singleton<ViewManager>.Instance.SwitchToView(View.MapDefault, false, false);
            this.SetCompleted();
            Singleton<MapNodeManager>.Instance.SetAllNodesInteractable(true);
        }
    }
}
