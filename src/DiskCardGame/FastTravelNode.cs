using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// A destination on the fast travel map: the checkpoint area of one world. It is offered once
    /// that world's checkpoint has been reached, and choosing it flies the player there.
    /// </summary>
    public class FastTravelNode : HoloMapNode
    {
        [SerializeField]
        private string worldId;

        [SerializeField]
        private int gridX;

        [SerializeField]
        private int gridY;

        public void OnFastTravelActive()
        {
            base.gameObject.SetActive(Part3SaveData.Data.reachedCheckpoints.Contains(this.worldId));
        }

        public override IEnumerator OnArriveAtNode()
        {
            HoloGameMap.Instance.ToggleFastTravelActive(false, false);
            yield return Singleton<HoloMapAreaManager>.Instance.DroneFlyToArea(new Part3SaveData.WorldPosition(this.worldId, this.gridX, this.gridY), false);
        }
    }
}
