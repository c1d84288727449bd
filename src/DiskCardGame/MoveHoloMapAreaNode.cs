using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// A node on an area's edge that leads to the neighbouring area. A node that still holds a
    /// battle or sequence runs that first and moves once the player is back on the map; a cleared
    /// node moves at once. A reset-bots node restores the zone's fought battles when used.
    /// </summary>
    public class MoveHoloMapAreaNode : HoloMapNode
    {
        [SerializeField]
        private GameObject additionalIcon;

        public bool HasNodeData
        {
            get
            {
                return this.Data is CardBattleNodeData || this.Data is SpecialNodeData;
            }
        }

        public bool Cleared
        {
            get
            {
                return !this.HasNodeData;
            }
        }

        public bool WillResetBots
        {
            get
            {
                return this.nodeType == HoloMapNode.NodeDataType.MoveAreaResetBots && Part3SaveData.Data.SomeBattlesCompletedInCurrentZone();
            }
        }

        /// <summary>
        /// The node's direction is its slot in the area's direction node list.
        /// </summary>
        private LookDirection Direction
        {
            get
            {
                return (LookDirection)this.Area.DirectionNodes.IndexOf(this);
            }
        }

        public void ClearNodeData()
        {
            this.Data = new NodeData();
        }

        /// <summary>
        /// The extra icon marks a node that will reset the zone's bots.
        /// </summary>
        public void UpdateAdditionalIcon()
        {
            if (this.additionalIcon != null)
            {
                this.additionalIcon.SetActive(this.WillResetBots);
            }
        }

        public override IEnumerator OnArriveAtNode()
        {
            if (this.WillResetBots)
            {
                Part3SaveData.Data.ResetBattlesInCurrentZone();
            }
            if (this.HasNodeData)
            {
                Singleton<HoloMapAreaManager>.Instance.MoveAreasOnReturnToMap(this.Area, this.Direction, this.IsBattle);
                (Singleton<GameFlowManager>.Instance as Part3GameFlowManager).ActiveNode = this;
                if (this.IsBattle)
                {
                    HoloGameMap.Instance.ShowBattleStart();
                }
                yield return base.OnArriveAtNode();
            }
            else
            {
                Singleton<HoloMapAreaManager>.Instance.MoveAreas(this.Area, this.Direction, 0);
            }
            yield break;
        }
    }
}
