using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// The boss of an area. Its intro starts the boss battle; once the boss is beaten, its loot
    /// nodes fly out of it onto the map. Until then the loot stays hidden.
    /// </summary>
    public class HoloMapBossNode : HoloMapNode
    {
        [SerializeField]
        private StoryEvent bossDefeatedStoryEvent;

        [SerializeField]
        private List<HoloMapNode> lootNodes = new List<HoloMapNode>();

        private void Start()
        {
            if (!this.Completed)
            {
                this.DeactivateLootNodes();
            }
        }

        public IEnumerator BossIntroSequence()
        {
            Singleton<MapNodeManager>.Instance.SetAllNodesInteractable(false);
            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
            (Singleton<GameFlowManager>.Instance as Part3GameFlowManager).ActiveNode = this;
            yield return new WaitForSeconds(0.5f);
            HoloGameMap.Instance.ShowBattleStart();
            yield return new WaitForSeconds(1f);
            yield return this.OnArriveAtNode();
        }

        /// <summary>
        /// After a won boss battle the node is completed and, once the map is unrolled, the map
        /// shows the boss defeated.
        /// </summary>
        public override void OnReturnToMap()
        {
            if (Singleton<TurnManager>.Instance.PlayerWon)
            {
                StoryEvent defeatedEvent = this.bossDefeatedStoryEvent;
                this.SetCompleted();
                (Singleton<GameFlowManager>.Instance as Part3GameFlowManager).DisableTransitionToFirstPerson = true;
                CustomCoroutine.WaitOnConditionThenExecute(() => HoloGameMap.Instance.FullyUnrolled, delegate
                {
                    HoloGameMap.Instance.ShowBossDefeated(defeatedEvent);
                });
            }
        }

        public void DeactivateLootNodes()
        {
            this.lootNodes.ForEach(delegate(HoloMapNode x)
            {
                x.gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// Each loot node not yet taken arcs out of the boss to its own place on the map.
        /// </summary>
        public IEnumerator SpewLoot()
        {
            foreach (HoloMapNode lootNode in this.lootNodes)
            {
                if (!lootNode.Completed)
                {
                    lootNode.PlaySpawnAnimation(base.transform.position, lootNode.transform.position);
                    yield return new WaitForSeconds(0.2f);
                }
            }
            yield return new WaitForSeconds(0.3f);
        }

        /// <summary>
        /// The loot is given up for good: every loot node is saved as completed.
        /// </summary>
        public void CancelLootNodes()
        {
            this.lootNodes.ForEach(delegate(HoloMapNode x)
            {
                x.SetCompleted();
            });
        }
    }
}
