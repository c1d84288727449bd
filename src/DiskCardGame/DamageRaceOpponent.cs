/*
 * Sets up and tears down the look and sound of a damage-race battle. The intro fades out loop
 * tracks 0 and 1, shows the DamageRaceGenerator, turns on the alarm lighting and red table
 * colours, and starts the damage-race music on track 0. Players who have not learned the
 * DamageRaceBattle mechanic also get a tutorial dialogue. The outro fades the loops, hides the
 * generator and calls SetSceneEffectsShown(false), which undoes what the intro's
 * SetSceneEffectsShown(true) set up.
 */
using System.Collections;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
    public class DamageRaceOpponent : Part3Opponent
    {
        public override IEnumerator IntroSequence(EncounterData encounter)
        {
            AudioController.Instance.FadeOutLoop(0.1f, new int[]
            {
                0,
                1
            });
            Singleton<DamageRaceGenerator>.Instance.SetShown(true);
            yield return new WaitForSeconds(0.1f);
            SetSceneEffectsShown(true);
            Singleton<HoloMapAreaManager>.Instance.MarkAudioConfigChanged();
            AudioController.Instance.SetLoopAndPlay("part3_damagerace", 0, true, true);
            AudioController.Instance.SetLoopVolumeImmediate(0.8f, 0);
            // The tutorial plays only while DamageRaceBattle is not marked learned, one second
            // after the music starts.
            if (!ProgressionData.LearnedMechanic(MechanicsConcept.DamageRaceBattle))
            {
                yield return new WaitForSeconds(1f);
                yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("DamageRaceTutorial1", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
            }
            yield break;
        }

        public override IEnumerator OutroSequence(bool wasDefeated)
        {
            AudioController.Instance.FadeOutLoop(0.5f, new int[]
            {
                0,
                1
            });
            Singleton<DamageRaceGenerator>.Instance.SetShown(false);
            SetSceneEffectsShown(false);
            yield break;
        }

        private void SetSceneEffectsShown(bool showEffects)
        {
            if (showEffects)
            {
                FactoryManager.Instance.SetHangingLightCookie(ResourceBank.Get<Texture>("Art/Effects/AlarmLightCookie"));
                // The light is pitched to 80 degrees, then spun a full turn about its own z axis
                // every 10 seconds on an endless linear loop.
                Singleton<ExplorableAreaManager>.Instance.HangingLight.transform.localEulerAngles = new Vector3(80f, 0f, 0f);
                Tween.Rotate(Singleton<ExplorableAreaManager>.Instance.HangingLight.transform, new Vector3(0f, 0f, 360f), Space.Self, 10f, 0f, Tween.EaseLinear, Tween.LoopType.Loop, null, null, true);
                // Color is a struct, so setting alpha to 0.5 here changes only these local copies
                // and not the shared GameColors values.
                Color color = GameColors.Instance.darkRed;
                color.a = 0.5f;
                Color color2 = GameColors.Instance.brownOrange;
                color2.a = 0.5f;
                Singleton<TableVisualEffectsManager>.Instance.ChangeTableColors(GameColors.Instance.glowRed, GameColors.Instance.orange, GameColors.Instance.glowRed, color, GameColors.Instance.darkRed, GameColors.Instance.glowRed, color2, GameColors.Instance.brownOrange, GameColors.Instance.glowRed);
            }
            else
            {
                FactoryManager.Instance.ClearHangingLightCookie();
                // Cancelling tweens by the light transform's instance id stops the endless spin
                // started above; without it the light keeps rotating after the battle.
                Tween.Cancel(Singleton<ExplorableAreaManager>.Instance.HangingLight.transform.GetInstanceID());
                Singleton<TableVisualEffectsManager>.Instance.ResetTableColors();
            }
        }
    }
}
