using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// A factory device wired to puzzles. It has power once every listed story event (the
    /// puzzles' completions) has happened; an empty list means always powered.
    /// </summary>
    public class FactoryPoweredDevice : ManagedBehaviour
    {
        [SerializeField]
        private List<StoryEvent> powerEvents = new List<StoryEvent>();

        public bool Powered
        {
            get
            {
                return !this.powerEvents.Exists((StoryEvent x) => !StoryEventsData.EventCompleted(x));
            }
        }
    }
}
