/*
 * Drives scene flow for the first act's cabin scene: choosing the start state on load, picking
 * ambient loops from run state, and handling a lost battle. When no lives are left, a death
 * sequence ends by loading the next scene. SceneSpecificInitialization runs the intro, the victory
 * feast or the map, depending on run flags. PlayerLostBattleSequence calls KillPlayerSequence only
 * when playerLives is zero or below. Map transitions also reset item slots, light shadows and the
 * rule book, and first-person entry is blocked while the map changes region or at the end node.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame;

public class Part1GameFlowManager : GameFlowManager
{
    private const float MAP_LIGHT_SHADOW_STRENGTH = 0.5f;

    protected override string ExplorableAreaLoopId
    {
        get
        {
            // A region can ask for silence, which swaps the cabin ambience loop for a silent one.
            return RunState.CurrentMapRegion.silenceCabinAmbience ? "cabin_silence" : "cabin_ambience";
        }
    }

    private string GameTableLoopId
    {
        get
        {
            // Gives an empty id during the final boss battle. Outside it, tier 2 gives
            // gametable_ambience and tier 3 or above gives cabin_ambience.
            if (RunState.Run.leshyBossBattle)
            {
                return string.Empty;
            }
            if (RunState.CurrentRegionTier >= 3)
            {
                return "cabin_ambience";
            }
            return "gametable_ambience";
        }
    }

    private void Awake()
    {
        // Once the third act is completed, loading this scene starts a fresh run in the save file
        // before initialization reads RunState.
        if (StoryEventsData.EventCompleted(StoryEvent.Part3Completed))
        {
            SaveManager.SaveFile.NewPart1Run();
        }
    }

    protected override void SceneSpecificInitialization()
    {
        ItemsManager.Instance.SetSlotsAtEdge(true, true);
        ExplorableAreaManager.Instance.SetHangingLightShadowStrength(MAP_LIGHT_SHADOW_STRENGTH, 0f);
        // Checked in order: an unfinished intro wins over a completed run, which wins over the
        // normal return to the map. Each early branch returns, so only one start path runs.
        if (!RunState.Run.runIntroCompleted)
        {
            StartCoroutine(GetComponent<RunIntroSequencer>().RunIntroSequence());
            AudioController.Instance.SetLoopAndPlay(ExplorableAreaLoopId);
            return;
        }
        if (RunState.Run.completed)
        {
            GameMap.Instance.HideMapImmediate();
            StartCoroutine(TransitionTo(GameState.SpecialCardSequence, new VictoryFeastNodeData(), true));
            return;
        }
        StartCoroutine(TransitionTo(GameState.Map));
        // At the end node the loop is stopped instead of started, and the region ambience is not
        // faded in.
        if (RunState.Run.map.EndNode.id == RunState.Run.currentNodeId)
        {
            AudioController.Instance.StopLoop();
            return;
        }
        AudioController.Instance.SetLoopAndPlay(this.GameTableLoopId);
        RunState.CurrentMapRegion.FadeInAmbientAudio();
    }

    public override IEnumerator PlayerLostBattleSequence(Opponent opponent)
    {
        if (SpecialSequencer != null)
        {
            yield return SpecialSequencer.CardBattleLost();
        }
        InteractionCursor.Instance.InteractionDisabled = true;
        if (CandleHolder.Instance != null)
        {
            yield return CandleHolder.Instance.BlowOutCandleSequence(false);
        }
        yield return new WaitForSeconds(1f);
        if (SpecialSequencer != null)
        {
            yield return SpecialSequencer.CandleBlownOut();
        }
        // The life-lost dialogue plays only while lives remain; at zero or fewer, the death branch
        // below runs instead.
        if (RunState.Run.playerLives > 0 && TextDisplayer.Instance != null)
        {
            yield return TextDisplayer.Instance.PlayDialogueEvent("PlayerLifeLost", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
        }
        if (RunState.Run.playerLives <= 0)
        {
            // Records which opponent type ended the run before the opponent's defeat sequence and
            // the kill sequence play.
            RunState.Run.causeOfDeath = new RunState.CauseOfDeath(opponent.OpponentType);
            AudioController.Instance.FadeOutLoop(3f);
            yield return new WaitForSeconds(0.5f);
            yield return opponent.DefeatedPlayerSequence();
            ViewManager.Instance.SwitchToView(View.Default, false, false);
            yield return this.KillPlayerSequence();
        }
        InteractionCursor.Instance.InteractionDisabled = false;
    }

    protected override void SceneSpecificTransitionTo(GameState gameState, bool immediate)
    {
        switch (gameState)
        {
            case GameState.Map:
                ItemsManager.Instance.SetSlotsAtEdge(true, immediate);
                // Shadows snap at once for an immediate transition and fade over 0.25 otherwise.
                ExplorableAreaManager.Instance.SetHangingLightShadowStrength(MAP_LIGHT_SHADOW_STRENGTH, immediate ? 0f : 0.25f);
                RuleBookController.Instance.SetShown(false, true);
                return;
            case GameState.FirstPerson3D:
                // When both flags hold, entering first person shows the mask, a glitch effect and
                // an angry message built from characters of the loop id. It then starts that loop
                // on channel 3 and quits the application 1.5 seconds later.
                if (StoryEventsData.EventCompleted(StoryEvent.UhOhSpaghettiOh) && RunState.Run.bonelordPuzzleActive)
                {
                    string text = "newgame_card_loop";
                    LeshyAnimationController.Instance.ShowBonelordMask();
                    UIManager.Instance.Effects.GetEffect<ScreenGlitchEffect>().SetIntensity(1f, 1.5f);
                    TextDisplayer.Instance.ShowMessage("[c:bR]I" + text[4].ToString().ToUpper() + "MLRN" + text[1].ToString().ToUpper() + "D" + 2.ToString() + "MCH[c:]", Emotion.Anger, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single);
                    CustomCoroutine.WaitThenExecute(1.5f, delegate
                    {
                        Application.Quit();
                    });
                    AudioController.Instance.SetLoopAndPlay(text, 3);
                    AudioController.Instance.SetLoopVolumeImmediate(0.7f, 3);
                }
                return;
            default:
                return;
        }
    }

    protected override void PlayGameTableAmbientAudio(float audioClipTimeNormalized)
    {
        AudioController.Instance.CrossFadeLoop(GameTableLoopId, 1f, 1f, audioClipTimeNormalized);
    }

    protected override bool CanTransitionToFirstPerson()
    {
        // Adds two blocks to the base rule: no first person while the paper map is changing
        // region, or while the current node is the end node.
        return base.CanTransitionToFirstPerson() && !PaperGameMap.Instance.ChangingRegion
            && !RunState.Run.map.EndNode.id.Equals(RunState.Run.currentNodeId);
    }

    private IEnumerator KillPlayerSequence()
    {
        PlayerHand.Instance.SetShown(false);

        // Kept so it can be destroyed at the moment the losing-life sound starts.
        var reachSound = AudioController.Instance.PlaySound2D("eyes_opening", MixerGroup.TableObjectsSFX, 0.75f);

        yield return new WaitForSeconds(0.5f);

        LeshyAnimationController.Instance.LeftArm.ResetPosition(0f, true);
        LeshyAnimationController.Instance.RightArm.ResetPosition(0f, true);
        
        LeshyAnimationController.Instance.LeftArm.PlayAnimation("reach_at_player");
        LeshyAnimationController.Instance.RightArm.PlayAnimation("reach_at_player");

        yield return new WaitForSeconds(2.75f);

        TextDisplayer.Instance.Clear();
        InteractionCursor.Instance.SetHidden(true);

        // The candle sound is kept across scene loads, so it carries on after SceneLoader.Load
        // below; the reach sound is cut at the same moment.
        Object.DontDestroyOnLoad(AudioController.Instance.PlaySound2D("candle_loseLife", MixerGroup.TableObjectsSFX, 1f).gameObject);
        Object.Destroy(reachSound.gameObject);
        AudioController.Instance.StopAllLoops();

        yield return new WaitForSeconds(0.15f);

        // The screen goes near-black before the load, after 5.4 seconds of waits in total since
        // the sequence began.
        UIManager.Instance.Effects.GetEffect<ScreenColorEffect>().SetColor(GameColors.Instance.nearBlack);
        UIManager.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(1f, float.MaxValue);

        yield return new WaitForSeconds(2f);

        // A build define picks the demo end scene instead of Part1_Sanctum.
        SceneLoader.Load(ScriptDefines.BITSUMMIT_DEMO ? "Demo_End" : "Part1_Sanctum");
    }
}
