/*
 * Runs the third act's holo-map scene. On load it plays the first-visit intro, restores the map or
 * starts the finale, and it gates first-person view behind a handcuff sequence until the map runs
 * out of power. Losing a battle spends a life and records in diedToBoss whether a boss won.
 * PlayerRespawnSequence reads that flag, so it must run after PlayerLostBattleSequence, and uses
 * it to decide whether the player's currency is dropped as a bloodstain. It then flies back to the
 * checkpoint and saves. viewingHandcuff and DisableTransitionToFirstPerson are shared flags that
 * stop first-person transitions while a scripted sequence owns the view.
 */
using System.Collections;
using Pixelplacement;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

namespace DiskCardGame;

public class Part3GameFlowManager : GameFlowManager
{
    /// <summary>
    /// Set by PlayerLostBattleSequence and read by PlayerRespawnSequence; a boss defeat skips the
    /// bloodstain.
    /// </summary>
    private bool diedToBoss;
    /// <summary>
    /// True while either handcuff sequence runs. While it is set, TransitionToFirstPerson only
    /// refreshes light colors, so repeated requests cannot stack sequences.
    /// </summary>
    private bool viewingHandcuff;

    /// <summary>
    /// The map node being visited; on return to the map it is notified once and then cleared.
    /// </summary>
    public HoloMapNode ActiveNode { get; set; }

    /// <summary>
    /// Settable from outside but read only by CanTransitionToFirstPerson. The intro sets it for the
    /// length of its second dialogue.
    /// </summary>
    public bool DisableTransitionToFirstPerson { private get; set; }

    protected override string ExplorableAreaLoopId

    {
        get
        {
            return "factory_ambience";
        }
    }

    protected override void SceneSpecificInitialization()
    {
        ItemsManager.Instance.SetSlotsAtEdge(true, true);
        // After the intro, views switch immediately and, with a map present, the map is restored
        // without animation. The finale check comes after, so a completed act still starts that
        // map transition first.
        if (StoryEventsData.EventCompleted(StoryEvent.Part3Intro))
        {
            ViewManager.Instance.SwitchToView(View.Default, true, false);
            if (GameMap.Instance != null)
            {
                ViewManager.Instance.SwitchToView(View.MapDefault, true, false);
                GameMap.Instance.HideMapImmediate();
                StartCoroutine(TransitionTo(GameState.Map, null, true));
            }
            if (StoryEventsData.EventCompleted(StoryEvent.Part3Completed))
            {
                StartCoroutine(TriggerFinaleSequence());
                return;
            }
        }
        else
        {
            // First visit: the intro sequence takes over and starts the map transition itself.
            StartCoroutine(Part3IntroSequence());
        }
    }


    public IEnumerator PlayerRespawnSequence()
    {
        // Nodes stay locked while the marker moves, the stain is handled and the drone flies.
        MapNodeManager.Instance.SetAllNodesInteractable(false);
        HoloMapAreaManager.Instance.ClearBloodstain();
        yield return PlayerMarker.Instance.MoveToPoint(HoloMapAreaManager.Instance.CurrentArea.CenterPosition, false);
        yield return new WaitForSeconds(0.3f);
        // For example, losing to a regular opponent while holding 7 currency creates a stain and
        // shows a change of -7. Losing to a boss, or holding 0, goes straight to OnRespawn.
        bool createBloodStain = !diedToBoss && Part3SaveData.Data.currency > 0;
        if (createBloodStain)
        {
            StartCoroutine(HoloGameMap.Instance.FlickerHoloElements(false, 2));
            yield return P03AnimationController.Instance.ShowChangeCurrency(-Part3SaveData.Data.currency, true);
            P03AnimationController.Instance.ShowProjectingHologram();
            yield return new WaitForSeconds(0.25f);
            ViewManager.Instance.SwitchToView(View.MapDefault, false, false);
            yield return new WaitForSeconds(0.1f);
            HoloGameMap.Instance.StartCoroutine(HoloGameMap.Instance.FlickerHoloElements(true, 2));
            AudioController.Instance.PlaySound3D("holomap_drop_currency", MixerGroup.TableObjectsSFX, PlayerMarker.Instance.transform.position, 0.75f);
            HoloMapAreaManager.Instance.SpawnBloodstain(false);
            HoloMapPlayerMarker.Instance.Flicker();
            yield return new WaitForSeconds(0.5f);
            // The tutorial dialogue and voice-over play only the first time a bloodstain is made;
            // after that the mechanic is marked learned.
            if (!ProgressionData.LearnedMechanic(MechanicsConcept.Part3Bloodstain))
            {
                yield return TextDisplayer.Instance.PlayDialogueEvent("Part3TutorialBloodstain", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
                ProgressionData.SetMechanicLearned(MechanicsConcept.Part3Bloodstain);
                VideoCameraRig.Instance.PlayCameraAnim("refocus_medium");
                VideoCameraRig.Instance.VOPlayer.PlayVoiceOver("Ugh. Damn it.", "VO_damnit");
            }
        }
        // OnRespawn is told whether a stain was made, the drone then flies to the saved
        // checkpoint, and the save is written last so it holds the post-respawn state.
        Part3SaveData.Data.OnRespawn(createBloodStain);
        yield return HoloMapAreaManager.Instance.DroneFlyToArea(Part3SaveData.Data.checkpointPos, true);
        ItemsManager.Instance.UpdateItems(false);
        SaveManager.SaveToFile(true);
    }

    public override IEnumerator PlayerLostBattleSequence(Opponent opponent)
    {
        // Plays only after the bloodstain mechanic has been learned, and marks its story event so
        // it does not repeat.
        if (ProgressionData.LearnedMechanic(MechanicsConcept.Part3Bloodstain) && !StoryEventsData.EventCompleted(StoryEvent.LukeVOPart3Shit))
        {
            StoryEventsData.SetEventCompleted(StoryEvent.LukeVOPart3Shit, false, true);
            VideoCameraRig.Instance.PlayCameraAnim("refocus_medium");
            VideoCameraRig.Instance.VOPlayer.PlayVoiceOver("Shit.", "VO_shit");
        }
        // The life is spent before the defeat sequence, and diedToBoss is set here for the respawn
        // sequence to read.
        Part3SaveData.Data.playerLives--;
        diedToBoss = opponent is Part3BossOpponent;
        yield return opponent.DefeatedPlayerSequence();
    }

    protected override void SceneSpecificTransitionTo(GameState gameState, bool immediate)
    {
        if (gameState == GameState.Map)
        {
            ItemsManager.Instance.SetSlotsAtEdge(true, immediate);
            RuleBookController.Instance.SetShown(false, true);
            // Notifies the visited node once and clears it, so a later map transition does not
            // notify it again.
            if (ActiveNode != null)
            {
                ActiveNode.OnReturnToMap();
                ActiveNode = null;
            }
        }
    }

    protected override void PlayGameTableAmbientAudio(float audioClipTimeNormalized)
    {
        if (HoloMapAreaManager.Instance != null && HoloMapAreaManager.Instance.CurrentArea != null)
        {
            // Fades the current loop out over 0.5 and starts the area's own ambience after the
            // same delay, passing the normalized clip time through. Nothing plays if there is no
            // current area.
            AudioController.Instance.FadeOutLoop(0.5f, 0);
            CustomCoroutine.WaitThenExecute(0.5f, delegate
            {
                HoloMapAreaManager.PlayAmbientAudio(HoloMapAreaManager.Instance.CurrentArea.AudioConfig, audioClipTimeNormalized);
            });
        }
    }

    protected override bool CanTransitionToFirstPerson()
    {
        // A missing area manager does not block the transition; only a move between areas does.
        return base.CanTransitionToFirstPerson() && !DisableTransitionToFirstPerson 
            && (HoloMapAreaManager.Instance == null || !HoloMapAreaManager.Instance.MovingAreas);
    }

    public override void TransitionToFirstPerson(bool closeMap = true)
    {
        // Light colors are refreshed on every call, even when the view does not change.
        FactoryManager.Instance.UpdateOverheadLightColors();
        if (!viewingHandcuff)
        {
            // Three outcomes. Before the map runs out of power, the handcuff stops the player. The
            // first request after that plays the release and then transitions. Later requests
            // transition at once, with map nodes made non-interactable.
            if (StoryEventsData.EventCompleted(StoryEvent.HoloMapOutOfPower))
            {
                if (StoryEventsData.EventCompleted(StoryEvent.HandCuffReleased))
                {
                    if (MapNodeManager.Instance != null)
                    {
                        MapNodeManager.Instance.SetAllNodesInteractable(false);
                    }
                    base.TransitionToFirstPerson(closeMap);
                    return;
                }

                // Marked released before the release sequence starts. That sequence sets
                // viewingHandcuff before its first yield, so requests made while it plays are
                // ignored.
                StoryEventsData.SetEventCompleted(StoryEvent.HandCuffReleased, false, true);
                StartCoroutine(ReleaseHandCuffSequence(closeMap));
                return;
            }
            else
            {
                StartCoroutine(HandCuffedSequence());
            }
        }
    }

    private IEnumerator TriggerFinaleSequence()
    {
        // Waits for the holo map to leave and then regain the fully unrolled state, so the finale
        // starts only after a fresh unroll has finished.
        yield return new WaitUntil(() => !HoloGameMap.Instance.FullyUnrolled);
        yield return new WaitUntil(() => HoloGameMap.Instance.FullyUnrolled);
        HoloMapAreaManager.Instance.CurrentArea.HideDirectionNodes();
        yield return HoloGameMap.Instance.GetComponentInChildren<Part3FinaleAreaSequencer>().PreEnteredSequence();
    }

    private IEnumerator ReleaseHandCuffSequence(bool closeMap)
    {
        viewingHandcuff = true;
        // View and cursor are locked while the escape animation plays. The cursor is re-enabled
        // before the base transition runs.
        ViewManager.Instance.Controller.LockState = ViewLockState.Locked;
        InteractionCursor.Instance.InteractionDisabled = true;
        ViewManager.Instance.SwitchToView(View.HandCuff, false, false);
        yield return new WaitForSeconds(0.1f);
        HandcuffArmAnimationController.Instance.ShowEscape();
        yield return new WaitForSeconds(1.3f);
        ViewManager.Instance.SwitchToView(View.MapDefault, false, false);
        yield return new WaitForSeconds(0.2f);
        InteractionCursor.Instance.InteractionDisabled = false;
        // The base transition runs while the handcuff arm is still shown; the arm is hidden 0.25
        // later, and only then is viewingHandcuff cleared.
        base.TransitionToFirstPerson(closeMap);
        yield return new WaitForSeconds(0.25f);
        HandcuffArmAnimationController.Instance.Hide();
        viewingHandcuff = false;
    }

    private IEnumerator HandCuffedSequence()
    {
        viewingHandcuff = true;
        ViewManager.Instance.Controller.LockState = ViewLockState.Locked;
        InteractionCursor.Instance.InteractionDisabled = true;
        ViewManager.Instance.SwitchToView(View.HandCuff, false, false);
        HandcuffArmAnimationController.Instance.ShowAttemptEscape();
        yield return new WaitForSeconds(0.3f);
        CameraEffects.Instance.Shake(0.05f, 0.2f);
        yield return new WaitForSeconds(0.4f);
        // The handcuffed dialogue plays only while its repeat count is zero; later attempts show
        // just the struggle and the camera shake.
        if (DialogueEventsData.GetEventRepeatCount("Part3HandCuffed") == 0)
        {
            yield return new WaitForSeconds(0.15f);
            yield return TextDisplayer.Instance.PlayDialogueEvent("Part3HandCuffed", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
            yield return new WaitForSeconds(0.1f);
        }
        ViewManager.Instance.SwitchToView(View.MapDefault, false, false);
        yield return new WaitForSeconds(0.1f);
        HandcuffArmAnimationController.Instance.Hide();
        // Hands the view and cursor back to the player, who stays on the map since no transition
        // follows.
        ViewManager.Instance.Controller.LockState = ViewLockState.Unlocked;
        InteractionCursor.Instance.InteractionDisabled = false;
        yield return new WaitForSeconds(0.1f);
        viewingHandcuff = false;
    }

    private IEnumerator Part3IntroSequence()
    {
        PauseMenu.pausingDisabled = false;
        StartCoroutine(FadeInNoise());
        InteractionCursor.Instance.SetHidden(true);
        ViewManager.Instance.SwitchToView(View.P03FaceClose, true, false);
        HoloGameMap.Instance.HideMapImmediate();
        P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.Thinking, false, false);
        // The screen starts fully opaque near-white, and then its intensity is taken down to 0.
        UIManager.Instance.Effects.GetEffect<ScreenColorEffect>().SetColor(GameColors.Instance.nearWhite);
        UIManager.Instance.Effects.GetEffect<ScreenColorEffect>().SetAlpha(1f);
        UIManager.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(0f, 0.4f);
        yield return new WaitForSeconds(0.25f);
        GameObject glitchTransitionSound = GameObject.Find("GlitchTransitionSound");
        // The glitch sound object may be absent; when found, it fades to silence over 4 seconds.
        if (glitchTransitionSound != null)
        {
            AudioController.Instance.FadeSourceVolume(glitchTransitionSound.GetComponent<AudioSource>(), 0f, 4f, true);
        }
        yield return new WaitForSeconds(5.5f);
        AudioController.Instance.PlaySound2D("part3_intro", MixerGroup.None, 1f, 0f, null, null, null, null, false);
        yield return new WaitForSeconds(2.5f);
        P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.Default, true, true);
        // Pulls the camera parent 11 units toward -z over 16 seconds; the matching 16-second wait
        // lets the tween finish before the dialogue.
        Vector3 position = ViewManager.Instance.CameraParent.position + Vector3.back * 11;
        Tween.Position(ViewManager.Instance.CameraParent, position, 16f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
        yield return new WaitForSeconds(16f);
        InteractionCursor.Instance.SetHidden(false);
        yield return TextDisplayer.Instance.PlayDialogueEvent("Part3Intro1", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
        ViewManager.Instance.SwitchToView(View.MapDefault, false, true);
        yield return new WaitForSeconds(0.5f);
        // The map transition is not awaited. The two waits below detect its end by watching the
        // map leave and then reach the fully unrolled state.
        StartCoroutine(TransitionTo(GameState.Map, null, false, false));
        yield return new WaitUntil(() => !HoloGameMap.Instance.FullyUnrolled);
        yield return new WaitUntil(() => HoloGameMap.Instance.FullyUnrolled);
        // During the second dialogue, first person is blocked and nodes are locked. Both are
        // released once the intro is marked complete.
        DisableTransitionToFirstPerson = true;
        MapNodeManager.Instance.SetAllNodesInteractable(false);
        yield return new WaitForSeconds(0.1f);
        yield return TextDisplayer.Instance.PlayDialogueEvent("Part3Intro2", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
        MapNodeManager.Instance.SetAllNodesInteractable(true);
        StoryEventsData.SetEventCompleted(StoryEvent.Part3Intro, true, true);
        ViewManager.Instance.Controller.LockState = ViewLockState.Unlocked;

        DisableTransitionToFirstPerson = false;
    }

    /// <summary>
    /// Restarts the noise intensity from 0 and raises it until it reaches its starting value, then
    /// assigns that value exactly to remove the last frame's overshoot.
    /// </summary>
    private IEnumerator FadeInNoise()
    {
        NoiseAndGrain noise = UIManager.Instance.NoiseEffect;
        float defaultIntensity = noise.intensityMultiplier;
        noise.intensityMultiplier = 0f;
        while (noise.intensityMultiplier < defaultIntensity)
        {
            // Rises by 0.05 per second of frame time, so a starting multiplier of 1 takes about 20
            // seconds to return.
            noise.intensityMultiplier += Time.deltaTime * 0.05f;
            yield return new WaitForEndOfFrame();
        }
        noise.intensityMultiplier = defaultIntensity;
        yield break;
    }
}
