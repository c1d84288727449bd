/*
 * A static coroutine that any battle can yield to, with no sequencer instance needed. It shows the
 * board and glitches a Grizzly into each empty opponent slot with a screen glitch, a sound and a
 * camera shake. It then restores the default view and unlocks it.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Scripted battle whose bear glitch other battles borrow: a Grizzly glitches into every empty
    /// opponent slot.
    /// </summary>
    public class Tutorial4BattleSequencer : SpecialBattleSequencer
    {
        public static IEnumerator BearGlitchSequence()
        {
            Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, true);
            yield return new WaitForSeconds(0.25f);
            // Occupied slots are left alone, and each card creation is awaited before the next
            // slot is checked.
            foreach (CardSlot slot in Singleton<BoardManager>.Instance.OpponentSlotsCopy)
            {
                if (slot.Card == null)
                {
                    Singleton<UIManager>.Instance.Effects.GetEffect<ScreenGlitchEffect>().SetIntensity(1f, 0.2f);
                    AudioController.Instance.PlaySound2D("glitch_error", MixerGroup.TableObjectsSFX, 0.5f);
                    Singleton<CameraEffects>.Instance.Shake(0.05f, 0.2f);
                    yield return Singleton<BoardManager>.Instance.CreateCardInSlot(CardLoader.GetCardByName("Grizzly"), slot, 0.1f, true);
                    yield return new WaitForSeconds(0.2f);
                }
            }
            yield return new WaitForSeconds(0.5f);
            Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
        }
    }
}
