/*
 * Reports its condition as met once the saved count of defeated bosses reaches the inspector-set
 * numBosses threshold.
 */
using DiskCardGame;
using UnityEngine;

namespace GBC
{
    public class ActiveIfGBCBossesDefeated : ActiveIfCondition
    {
        protected override bool ConditionIsMet()
        {
            return SaveData.Data.GetNumBossesDefeated() >= numBosses;
        }

        [SerializeField]
        private int numBosses;
    }
}
