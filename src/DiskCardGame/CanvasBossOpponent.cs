/*
 * Stages the Canvas boss itself: intro dialogue, a recoloured table, a four-channel layered music
 * loop and the phase-2 change. InitializeAudioSources starts all four loops with only the main one
 * audible. FadeInAudioLayer, called by the battle sequencer as each rule is made, then brings in
 * one layer at a time. The phase change asks the battle sequencer for a new rule, wipes the board
 * and queue, faces each player card with a BrokenBot and swaps in the CanvasBossPX blueprint.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
    public class CanvasBossOpponent : Part3BossOpponent
    {
        protected override string PreIntroDialogueId => "CanvasPreIntro";

        protected override string PostDefeatedDialogueId => "CanvasPostDefeated";

        public override IEnumerator IntroSequence(EncounterData encounter)
        {
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent(PreIntroDialogueId, TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait);
            yield return new WaitForSeconds(0.1f);
            // Scene effects and music start only after the pre-intro dialogue has finished.
            SetSceneEffectsShown(true);
            InitializeAudioSources();

            yield break;
        }

        protected override IEnumerator StartBattleSequence()
        {
            yield return new WaitForSeconds(1f);
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("CanvasIntro", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait);
            Singleton<ViewManager>.Instance.SwitchToView(View.Default);
            yield break;
        }

        protected override IEnumerator StartNewPhaseSequence()
        {
            Singleton<ViewManager>.Instance.SwitchToView(View.Default);
            yield return new WaitForSeconds(0.25f);
            // Depends on the special sequencer being a CanvasBattleSequencer; the new rule is
            // composed before the board is cleared.
            yield return (TurnManager.Instance.SpecialSequencer as CanvasBattleSequencer).CreatePhase2Rule();
            yield return new WaitForSeconds(0.15f);

            yield return this.ClearBoard();
            yield return this.ClearQueue();
            // Walks a copy of the player slots, and for each occupied one creates a BrokenBot in
            // the opponent slot across from it; two player cards give two BrokenBots.
            foreach (CardSlot opposingSlot in Singleton<BoardManager>.Instance.PlayerSlotsCopy)
            {
                if (opposingSlot.Card != null)
                {
                    yield return Singleton<BoardManager>.Instance.CreateCardInSlot(CardLoader.GetCardByName("BrokenBot"), opposingSlot.opposingSlot, 0.1f, true);
                }
            }

            yield return this.ReplaceBlueprint("CanvasBossPX");

            yield return new WaitForSeconds(1f);
            yield break;
        }

        protected override void SetSceneEffectsShown(bool showEffects)
        {
            // Dust particles run only while the effects are off.
            Singleton<TableVisualEffectsManager>.Instance.SetDustParticlesActive(!showEffects);

            if (showEffects)
            {
                Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetColor(GameColors.Instance.nearWhite);
                Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetAlpha(1f);
                Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(0f, 1f);

                SpawnScenery("LightQuadTableEffect");
                // Color is a struct, so this is a half-transparent copy and marigold itself stays
                // unchanged.
                Color baseOrange = GameColors.Instance.marigold;
                baseOrange.a = 0.5f;

                Singleton<TableVisualEffectsManager>.Instance.ChangeTableColors(
                    GameColors.Instance.marigold,
                    Color.black,
                    GameColors.Instance.nearWhite,
                    baseOrange,
                    GameColors.Instance.marigold,
                    Color.white,
                    GameColors.Instance.gray,
                    GameColors.Instance.gray,
                    GameColors.Instance.lightGray);

                FactoryManager.Instance.HandLight.color = GameColors.Instance.darkGold;
                P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.CanvasBlank, true, true);
            }
            else
            {
                // Turning effects off restores the default table colours, the blue hand light and
                // the default face.
                Singleton<TableVisualEffectsManager>.Instance.ResetTableColors();
                FactoryManager.Instance.HandLight.color = GameColors.Instance.blue;
                P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.Default, true, true);
            }
        }

        public void FadeInAudioLayer(int index)
        {
            // Only channels 1 to 3 can be raised here, to the 0.4 level the main loop uses; an
            // index of 0 becomes 1 and 5 becomes 3.
            AudioController.Instance.SetLoopVolume(0.4f, 0.5f, Mathf.Clamp(index, 1, 3), true);
        }

        private void InitializeAudioSources()
        {
            AudioController.Instance.SetLoopAndPlay("part3_boss_canvas_main", 0, true, true);
            AudioController.Instance.SetLoopAndPlay("part3_boss_canvas_layer1", 1, true, true);
            AudioController.Instance.SetLoopAndPlay("part3_boss_canvas_layer2", 2, true, true);
            AudioController.Instance.SetLoopAndPlay("part3_boss_canvas_layer3", 3, true, true);

            // The main loop on channel 0 is set to 0.4 at once; channels 1 to 3 keep playing at
            // zero volume, so a later fade brings a layer in.
            AudioController.Instance.SetLoopVolumeImmediate(0.4f, 0);
            for (int i = 1; i < 4; i++)
            {
                AudioController.Instance.SetLoopVolumeImmediate(0f, i);
            }
        }
    }
}
