using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// A piece of boss behaviour added to the opponent's object for one phase. The boss starts
    /// Initialize when it adds the behaviour and CleanUpAndDestroy when the phase or battle ends.
    /// </summary>
    public class BossBehaviour : ManagedBehaviour
    {
        public virtual IEnumerator Initialize()
        {
            yield break;
        }

        public virtual IEnumerator CleanUpAndDestroy()
        {
            Object.Destroy(this);
            yield break;
        }
    }
}
