using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Every dialogue event, loaded by DialogueDataUtil from Resources/Data/Dialogue/DialogueData.
    /// </summary>
    public class DialogueData : ScriptableObject
    {
        public List<DialogueEvent> events = new List<DialogueEvent>();

        /// <summary>
        /// Null for an unknown id.
        /// </summary>
        public DialogueEvent GetEvent(string eventId)
        {
            return this.events.Find((DialogueEvent x) => x.id == eventId);
        }
    }
}
