using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// A figure on the map to talk to. Reaching it plays its dialogue; it can be visited again.
    /// </summary>
    public class HoloMapDialogueNode : HoloMapNode
    {
        [SerializeField]
        private string dialogueId;

        public override IEnumerator OnArriveAtNode()
        {
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent(this.dialogueId, TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait);
            this.SetHidden(false, false);
            Singleton<MapNodeManager>.Instance.SetAllNodesInteractable(true);
        }
    }
}
