/*
 * When the bee figurine is carried to the game table, hides the held model, switches to the map
 * view, plays its dialogue, records BeeFigurineFound, refreshes the side pile's figurine and
 * finally destroys the holdable.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
    public class HoldableBeeFigurine : HoldableInteractable
    {
        public override IEnumerator OnTakenToGameTable()
        {
            Singleton<FirstPersonController>.Instance.ItemHolder.Holdable.gameObject.SetActive(false);
            Singleton<ViewManager>.Instance.SwitchToView(View.MapDefault);
            yield return new WaitForSeconds(0.5f);
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("FoundBeeFigurine");
            // Marked completed only after the dialogue has finished playing.
            StoryEventsData.SetEventCompleted(StoryEvent.BeeFigurineFound);
            (Singleton<CardDrawPiles>.Instance as Part1CardDrawPiles).UpdateSidePileFigurine();
            yield return new WaitForSeconds(0.15f);
            Singleton<FirstPersonController>.Instance.ItemHolder.DestroyHoldable();
        }
    }
}
