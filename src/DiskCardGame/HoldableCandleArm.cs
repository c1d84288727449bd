/*
 * When the candle arm is carried to the game table, shows the candles, gives the run a third
 * candle and an extra life, records CandleArmFound, plays the extra-candle sequence and dialogue,
 * then returns to the map view and destroys the holdable.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
    public class HoldableCandleArm : HoldableInteractable
    {
        public override IEnumerator OnTakenToGameTable()
        {
            Singleton<FirstPersonController>.Instance.ItemHolder.Holdable.gameObject.SetActive(false);
            Singleton<ViewManager>.Instance.SwitchToView(View.MapDefault);
            yield return new WaitForSeconds(0.5f);
            Singleton<ViewManager>.Instance.SwitchToView(View.Candles);
            yield return new WaitForSeconds(1f);
            // The maximum is set to exactly 3 rather than raised, while current lives go up by
            // one.
            RunState.Run.maxPlayerLives = 3;
            RunState.Run.playerLives++;
            StoryEventsData.SetEventCompleted(StoryEvent.CandleArmFound);
            yield return Singleton<CandleHolder>.Instance.AddExtraCandleSequence();
            yield return new WaitForSeconds(0.75f);
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("FoundExtraCandle");
            Singleton<ViewManager>.Instance.SwitchToView(View.MapDefault);
            yield return new WaitForSeconds(0.15f);
            Singleton<FirstPersonController>.Instance.ItemHolder.DestroyHoldable();
        }
    }
}
