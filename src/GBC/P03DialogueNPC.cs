/*
 * Extends a dialogue NPC. Half a second after its dialogue, it opens the factory door and saves if
 * the door was closed. Each late update it checks a list of save states, and once every one is
 * true it activates another NPC object and deactivates itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GBC
{
    public class P03DialogueNPC : DialogueNPC
    {
        [Header("P03")]

        [SerializeField]
        private Door factoryDoor;

        [SerializeField]
        private GameObject npcVolume;

        [SerializeField]
        private List<ObjectSaveState> npcSaveStates;

        protected override IEnumerator PostDialogueSequence()
        {
            yield return new WaitForSeconds(0.5f);

            if (!factoryDoor.Open)
            {
                factoryDoor.SetOpen(true, false);
                SaveManager.SaveToFile(true);
            }
        }

        public override void ManagedLateUpdate()
        {
            // Exists with a negated test means all states are true. An empty list also passes, so
            // the swap would happen on the first late update.
            if (!npcSaveStates.Exists(x => !x.State.boolVal))
            {
                npcVolume.SetActive(true);
                gameObject.SetActive(false);
            }
        }
    }
}
