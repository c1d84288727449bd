/*
 * When the clover pot is carried to the game table, hides the held model, switches to the map
 * view, plays its dialogue, records CloverFound and destroys the holdable after a short wait.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
    public class HoldableCloverPot : HoldableInteractable
    {
        public override IEnumerator OnTakenToGameTable()
        {
            Singleton<FirstPersonController>.Instance.ItemHolder.Holdable.gameObject.SetActive(false);
            Singleton<ViewManager>.Instance.SwitchToView(View.MapDefault);
            yield return new WaitForSeconds(0.5f);
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("FoundCloverPot");
            StoryEventsData.SetEventCompleted(StoryEvent.CloverFound);
            yield return new WaitForSeconds(0.15f);
            Singleton<FirstPersonController>.Instance.ItemHolder.DestroyHoldable();
        }
    }
}
