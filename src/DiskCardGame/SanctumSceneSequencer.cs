/*
 * Drives the sanctum scene that follows a run, choosing one of three paths at start: a replay-free
 * idle state, a run-victory sequence, or the intro-and-death-card sequence. Each path is a
 * coroutine chain: IntroSequence leads to LostCameraEvent or DeathCardSequence, and
 * RunCompletedSequence leads to UseFilmRollSequence or VictoryDeathcardSequence. Screen fades,
 * blurs, dialogue and animations are timed with fixed waits between them. The death-card and
 * victory branches end in TakePhoto, which starts a new run and loads the next scene; the
 * film-roll branch ends by enabling navigation. ManagedUpdate runs alongside and reads the shared
 * allowCameraSnapping flag that WaitForCameraAttempt toggles.
 */
using System.Collections;
using Sirenix.OdinInspector;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Holds the scene-object references as serialized fields and exposes no public API beyond
    /// ManagedUpdate; everything after Start is coroutines running on this behaviour.
    /// </summary>
    public class SanctumSceneSequencer : ManagedBehaviour
    {
        [SerializeField]
        [BoxGroup("Debug")]
        private bool debugStandingUp;

        [SerializeField]
        [BoxGroup("Debug")]
        private bool debugLostCameraEvent;

        [SerializeField]
        [BoxGroup("Debug")]
        private bool debugCompleteRun;

        [SerializeField]
        private GameFlowManager gameFlowManager;

        [SerializeField]
        private DeathCardCreationSequencer deathCardSequencer;

        [SerializeField]
        private Animation floorDraggingAnimation;

        [SerializeField]
        private MainInputInteractable lostCamera;

        [SerializeField]
        private MainInputInteractable shelfCamera;

        [SerializeField]
        private CabinInteractable newGameCardInteractable;

        [SerializeField]
        private Animation flickerAnim;

        [SerializeField]
        private Light flickeringMainLight;

        [SerializeField]
        private Light flickeringCardLight;

        [SerializeField]
        private GameObject newGameCard;

        [SerializeField]
        private Transform door;

        [SerializeField]
        private Transform leshyDeathcard;

        [SerializeField]
        private GameObject leshyDeathcardShadow;

        [SerializeField]
        private GameObject leshyDeathcardZoomInteractable;

        [SerializeField]
        private Light postCardTakenLight;

        /// <summary>
        /// Player position captured in Start before any sequence moves the controller;
        /// IntroSequence puts the player back here after the floor-dragging part.
        /// </summary>
        private Vector3 deathCardPlayerPosition;
        /// <summary>
        /// Raised only for the duration of WaitForCameraAttempt; while true, every Select press in
        /// ManagedUpdate plays a shutter click and the cracked-lens snap.
        /// </summary>
        private bool allowCameraSnapping;

        /// <summary>
        /// True once the save holds three or more past runs, e.g. a count of 3 gives true and 2
        /// gives false; it skips the floor-dragging and blinking intro and is passed to the death
        /// card sequencer.
        /// </summary>
        private bool FasterDeathcardSequence => SaveManager.SaveFile.pastRuns.Count >= 3;

        /// <summary>
        /// Decides the scene's path once, then saves; StartCoroutine runs each sequence up to its
        /// first yield before SaveToFile is reached.
        /// </summary>
        private void Start()
        {
            // The new-game card stays hidden until EnableNavigation shows it.
            newGameCard.SetActive(false);
            Singleton<OpponentAnimationController>.Instance.gameObject.SetActive(false);

            // Must be read before IntroSequence runs, since that sequence restores this value
            // after the floor animation.
            deathCardPlayerPosition = Singleton<FirstPersonController>.Instance.transform.position;
            lostCamera.gameObject.SetActive(false);

            // A completed run with the new-game card already taken skips every sequence and goes
            // straight to the navigable end state.
            if (RunState.Run.completed)
            {
                if (StoryEventsData.EventCompleted(StoryEvent.StartScreenNewGameUnlocked))
                {
                    // Restores the state the player left it in: card taken, door shut,
                    // first-person view, navigation on.
                    SetNewGameCardTaken();
                    SetDoorClosed();

                    Singleton<ViewManager>.Instance.SwitchToView(View.FirstPerson, true, false);
                    EnableNavigation();
                }
                else
                {
                    StartCoroutine(RunCompletedSequence());
                }
            }
            else
            {
                StartCoroutine(IntroSequence());
            }

            SaveManager.SaveToFile(true);
        }

        /// <summary>
        /// Called every managed frame; flicker settings are re-applied each frame so a change to
        /// the options takes effect immediately.
        /// </summary>
        public override void ManagedUpdate()
        {
            UpdateFlickering();

            if (allowCameraSnapping && InputButtons.GetButtonDown(Button.Select))
            {
                AudioController.Instance.PlaySound2D("camera_photo_click", MixerGroup.None, 1f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Small));
                Singleton<UIManager>.Instance.Effects.GetEffect<CrackedLensEffect>().SnapShutter();
            }
        }

        /// <summary>
        /// With flickering disabled the animation is stopped and both lights are pinned to fixed
        /// intensities (9 and 8); with it enabled the animation is left to drive them and nothing
        /// is overwritten.
        /// </summary>
        private void UpdateFlickering()
        {
            flickerAnim.enabled = !GameOptions.Options.flickeringDisabled;
            if (GameOptions.Options.flickeringDisabled)
            {
                flickeringMainLight.intensity = 9f;
                flickeringMainLight.gameObject.SetActive(true);
                flickeringCardLight.intensity = 8f;
            }
        }

        /// <summary>
        /// Starts the hum loop on track 0 at zero volume and then fades it in, so it never pops in
        /// at full volume.
        /// </summary>
        private void StartHumLoop()
        {
            AudioController.Instance.SetLoopAndPlay("sanctum_door_hum_alt", 0, true, true);
            AudioController.Instance.SetLoopVolumeImmediate(0f, 0);
            AudioController.Instance.FadeInLoop(1f, 0.25f);
        }

        /// <summary>
        /// Activates the game flow manager and the new-game card, and subscribes the card's click
        /// handler; taking the card is handled in OnNewGameCardInteracted.
        /// </summary>
        private void EnableNavigation()
        {
            gameFlowManager.gameObject.SetActive(true);
            newGameCard.SetActive(true);
            newGameCardInteractable.CursorSelectStarted += delegate(MainInputInteractable i)
            {
                OnNewGameCardInteracted();
            };
        }

        /// <summary>
        /// Shared by the intro and victory paths: shows the opponent rig, greys its hair and sets
        /// the left arm to its idle pose.
        /// </summary>
        private void InitializeLeshy()
        {
            LeshyAnimationController.Instance.gameObject.SetActive(true);
            LeshyAnimationController.Instance.SetHairColor(new Color(0.35f, 0.35f, 0.35f));
            LeshyAnimationController.Instance.LeftArm.PlayAnimation("standing_by_side");
        }

        /// <summary>
        /// Clicks are ignored until the interactable's prerequisites are met; once taken, the story
        /// event is recorded so the next visit lands on the idle branch of Start.
        /// </summary>
        private void OnNewGameCardInteracted()
        {
            if (newGameCardInteractable.PrerequisitesMet)
            {
                SetNewGameCardTaken();
                StoryEventsData.SetEventCompleted(StoryEvent.StartScreenNewGameUnlocked, true, true);
            }
        }

        /// <summary>
        /// Hides the card and the death card zoom interactable, lights the post-card light, and
        /// replaces all audio loops with a one-shot sound at the card's position.
        /// </summary>
        private void SetNewGameCardTaken()
        {
            newGameCardInteractable.gameObject.SetActive(false);
            postCardTakenLight.gameObject.SetActive(true);
            leshyDeathcardZoomInteractable.SetActive(false);

            AudioController.Instance.StopAllLoops();
            AudioController.Instance.PlaySound3D("newgame_card_taken", MixerGroup.ExplorationSFX, newGameCardInteractable.transform.position);
        }

        /// <summary>
        /// Plays the wake-up intro, then either the one-time lost camera event or the death card
        /// sequence.
        /// </summary>
        private IEnumerator IntroSequence()
        {
            StartHumLoop();
            Singleton<InteractionCursor>.Instance.SetHidden(true);

            // On the faster path the screen is held black with eyelids closed, skipping the floor
            // view and dragging animation.
            if (FasterDeathcardSequence)
            {
                Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetColor(GameColors.Instance.nearBlack);
                Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(1f, float.MaxValue);
                Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetAlpha(1f);
                Singleton<UIManager>.Instance.Effects.GetEffect<EyelidMaskEffect>().SetIntensity(1f, 0f);
            }
            else
            {
                // Slow path: starts on the floor, blurred, fades in, plays the drag animation for
                // 3 s, then closes the eyelids and darkens over the next 2 s.
                Singleton<ViewManager>.Instance.SwitchToView(View.OnFloorLookingUp, true, false);
                Singleton<CameraEffects>.Instance.TweenBlur(3f, 0f);
                yield return FadeIn();

                floorDraggingAnimation.Play();
                yield return new WaitForSeconds(3f);

                Singleton<UIManager>.Instance.Effects.GetEffect<EyelidMaskEffect>().SetIntensity(1f, 1f);
                Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(1f, 2f);
                yield return new WaitForSeconds(2f);

                floorDraggingAnimation.Stop();
                floorDraggingAnimation.enabled = false;
            }

            // Both paths converge here with the screen dark, so repositioning and the view change
            // are not seen.
            InitializeLeshy();
            Singleton<FirstPersonController>.Instance.transform.position = deathCardPlayerPosition;

            Singleton<ViewManager>.Instance.SwitchToView(View.SanctumFloorDown, true, true);
            Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(ViewController.ControlMode.SanctumFloor, false);
            Singleton<UIManager>.Instance.Effects.GetEffect<EyelidMaskEffect>().SetIntensity(1f, 0f);

            Singleton<CameraEffects>.Instance.TweenBlur(0f, 4f);
            yield return new WaitForSeconds(1f);

            // Opens the eyelids and clears the dark screen over one second.
            Singleton<UIManager>.Instance.Effects.GetEffect<EyelidMaskEffect>().SetIntensity(0f, 1f);
            Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(0f, 1f);

            if (FasterDeathcardSequence)
            {
                Singleton<InteractionCursor>.Instance.SetHidden(false);
            }
            else
            {
                // Three blinks, each unblurring further (3, 1.5, then 0) during the closed-eye
                // moment, before handing control back and playing the intro dialogue.
                yield return new WaitForSeconds(1.25f);
                yield return Singleton<UIManager>.Instance.Effects.GetEffect<EyelidMaskEffect>().Blink(delegate
                {
                    Singleton<CameraEffects>.Instance.TweenBlur(0f, 3f);
                }, 1f);
                yield return new WaitForSeconds(0.3f);
                yield return Singleton<UIManager>.Instance.Effects.GetEffect<EyelidMaskEffect>().Blink(delegate
                {
                    Singleton<CameraEffects>.Instance.TweenBlur(0f, 1.5f);
                }, 1f);
                yield return new WaitForSeconds(0.15f);
                yield return Singleton<UIManager>.Instance.Effects.GetEffect<EyelidMaskEffect>().Blink(delegate
                {
                    Singleton<CameraEffects>.Instance.TweenBlur(0f, 0f);
                }, 1f);
                yield return new WaitForSeconds(1.5f);

                Singleton<InteractionCursor>.Instance.SetHidden(false);
                Singleton<ViewManager>.Instance.SwitchToView(View.SanctumFloorUp, false, true);
                yield return new WaitForSeconds(0.5f);
                yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("SanctumIntro");
            }

            // The lost camera event plays only after the bones tutorial and only until
            // LeshyLostCamera is recorded, which LostCameraEvent sets itself; it then continues
            // into DeathCardSequence as well.
            if (StoryEventsData.EventCompleted(StoryEvent.BonesTutorialCompleted) && !StoryEventsData.EventCompleted(StoryEvent.LeshyLostCamera))
            {
                yield return LostCameraEvent();
            }
            else
            {
                yield return DeathCardSequence();
            }
        }

        /// <summary>
        /// Victory path: starts dark, turned 35 degrees left toward the shelf camera, with the
        /// opponent placed and looking at the player.
        /// </summary>
        private IEnumerator RunCompletedSequence()
        {
            StartHumLoop();
            Singleton<InteractionCursor>.Instance.SetHidden(true);

            Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetColor(GameColors.Instance.nearBlack);
            Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(1f, float.MaxValue);

            Singleton<ViewManager>.Instance.SwitchToView(View.FirstPerson, true, true);
            // Negative Y offset turns the view to face the shelf camera, which is activated just
            // below.
            Singleton<ViewManager>.Instance.OffsetRotation(new Vector3(0f, -35f, 0f), 0f);
            shelfCamera.gameObject.SetActive(true);

            InitializeLeshy();
            LeshyAnimationController.Instance.RightArm.gameObject.SetActive(true);
            LeshyAnimationController.Instance.RightArm.PlayAnimation("standing_by_side");
            LeshyAnimationController.Instance.transform.position = new Vector3(-23f, 8.5f, 9.5f);
            LeshyAnimationController.Instance.transform.localEulerAngles = new Vector3(-16f, -39f, 0f);
            LeshyAnimationController.Instance.SetLookTarget(Singleton<FirstPersonController>.Instance.transform, Vector3.zero);

            yield return new WaitForSeconds(1f);

            Singleton<InteractionCursor>.Instance.SetHidden(false);
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("SanctumVictoryIntro");
            yield return FadeIn();

            // The local flag is flipped by the pickup handler and polled by WaitUntil; the
            // sequence cannot continue until the shelf camera is clicked and released.
            bool cameraPickedUp = false;
            shelfCamera.CursorSelectEnded += delegate
            {
                cameraPickedUp = true;
            };
            yield return new WaitUntil(() => cameraPickedUp);

            // Tweens the camera 3 right, 0.5 up and 0.5 back from its shelf position while it
            // disappears.
            Vector3 cameraTweenTarget = shelfCamera.transform.position + new Vector3(3f, 0.5f, -0.5f);
            yield return PickupCamera(shelfCamera.transform, cameraTweenTarget);

            // Having found the film roll decides between the angry confrontation and the standard
            // victory photo.
            if (StoryEventsData.EventCompleted(StoryEvent.FilmRollDiscovered))
            {
                yield return UseFilmRollSequence();
            }
            else
            {
                yield return VictoryDeathcardSequence();
            }
        }

        /// <summary>
        /// Shows the cracked lens overlay, lets the player try the empty camera, then has the
        /// camera taken, plays the victory death card and ends in TakePhoto.
        /// </summary>
        private IEnumerator VictoryDeathcardSequence()
        {
            Singleton<UIManager>.Instance.Effects.GetEffect<CrackedLensEffect>().SetIntensity(1f, 0f);
            yield return WaitForCameraAttempt();
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("SanctumVictoryNoFilm");

            LeshyAnimationController.Instance.LeftArm.PlayAnimation("reach_straight_take_camera");
            yield return new WaitForSeconds(0.9f);

            AudioController.Instance.PlaySound2D("camera_take");
            Singleton<UIManager>.Instance.Effects.GetEffect<CrackedLensEffect>().SetIntensity(0f, 0f);
            yield return new WaitForSeconds(1f);

            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("SanctumVictoryDeathcard");
            yield return deathCardSequencer.VictoryDeathcardSequence();

            yield return TakePhoto("SanctumVictoryTakePhoto", "takephoto_left_angledup");
        }

        /// <summary>
        /// Plays the film loading animation, then the opponent's angry reaction with a struggle
        /// loop on track 1 faded in over 2.5 s.
        /// </summary>
        private IEnumerator UseFilmRollSequence()
        {
            GameObject cameraAnim = Singleton<FirstPersonController>.Instance.AnimController.SpawnFirstPersonAnimation("CameraLoadAnimation", null);

            yield return new WaitForSeconds(1.75f);
            // Camera overlay comes up 2.75 s after the taunt starts, and the loading animation is
            // destroyed 0.25 s later.
            Singleton<OpponentAnimationController>.Instance.SetHeadTrigger("anger");
            StartCoroutine(Singleton<TextDisplayer>.Instance.ShowThenClear("Who gave you that?", 2.75f, 0f, Emotion.Anger, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single));
            AudioController.Instance.SetLoopAndPlay("leshy_struggle", 1, true, true);
            AudioController.Instance.SetLoopVolumeImmediate(0f, 1);
            AudioController.Instance.FadeInLoop(2.5f, 0.25f, 1);

            yield return new WaitForSeconds(2.75f);
            Singleton<UIManager>.Instance.Effects.GetEffect<CrackedLensEffect>().SetIntensity(1f, 0f);

            yield return new WaitForSeconds(0.25f);
            Destroy(cameraAnim);

            AudioController.Instance.PlaySound2D("voice_frustrated#5", MixerGroup.OpponentVoiceSFX);
            StartCoroutine(Singleton<TextDisplayer>.Instance.ShowThenClear("[c:bR]You absolute ingrate![c:]", 2f, 0f, Emotion.Anger, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single));

            yield return new WaitForSeconds(1.85f);

            // The opponent lunges: position and rotation tweens of 0.15 s and 0.1 s, with a
            // matching 0.15 s blur ramp.
            AudioController.Instance.PlaySound2D("giant_arm_retracting", MixerGroup.None, 1f, 0.15f);
            Pixelplacement.Tween.Position(Singleton<OpponentAnimationController>.Instance.transform, new Vector3(-10.5f, 9f, -3.5f), 0.15f, 0f, null, Pixelplacement.Tween.LoopType.None, null, null, true);
            Pixelplacement.Tween.Rotation(Singleton<OpponentAnimationController>.Instance.transform, new Vector3(-16f, 0f, 0f), 0.1f, 0f, null, Pixelplacement.Tween.LoopType.None, null, null, true);
            Singleton<CameraEffects>.Instance.TweenBlur(7f, 0.15f);
            yield return new WaitForSeconds(0.15f);

            yield return new WaitForEndOfFrame();
            AudioController.Instance.FadeInLoop(0.25f, 1f, 1);
            floorDraggingAnimation.Play("sanctum_sway_camera");
            // Shake and camera shake both use float.MaxValue duration, so they last until
            // StopShake or the object is deactivated below.
            Pixelplacement.Tween.Shake(Singleton<OpponentAnimationController>.Instance.transform, Singleton<OpponentAnimationController>.Instance.transform.localPosition, Vector3.one * 0.05f, float.MaxValue, 0f, Pixelplacement.Tween.LoopType.None, null, null, true);
            Singleton<CameraEffects>.Instance.Shake(0.1f, float.MaxValue);
            Singleton<ViewManager>.Instance.OffsetRotation(Vector3.zero, 0.1f);
            SetDoorClosed();
            Singleton<TextDisplayer>.Instance.ShowMessage("[c:bR]Give it back![c:]", Emotion.Anger, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single);
            yield return new WaitForSeconds(0.5f);

            // The sequence waits here with no time limit for a Select press, which captures the
            // opponent.
            yield return new WaitUntil(() => InputButtons.GetButtonDown(Button.Select));
            AudioController.Instance.PlaySound2D("camera_capture_leshy");
            AudioController.Instance.StopLoop(1);

            // The capture: a near-white flash at full intensity, the opponent hidden and shaking
            // stopped, then the flash fades after 0.05 s.
            Singleton<ViewManager>.Instance.SwitchToView(View.Default, true, false);
            Singleton<ViewManager>.Instance.SwitchToView(View.FirstPerson, true, false);
            floorDraggingAnimation.Stop();

            Singleton<CameraEffects>.Instance.TweenBlur(0f, 0.1f);
            Singleton<TextDisplayer>.Instance.Clear();
            Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetColor(GameColors.Instance.nearWhite);
            Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(1f, 100f);
            Singleton<OpponentAnimationController>.Instance.gameObject.SetActive(false);
            Singleton<CameraEffects>.Instance.StopShake();
            yield return new WaitForSeconds(0.05f);
            Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(0f, 5f);

            leshyDeathcard.gameObject.SetActive(true);
            // The death card is moved 20 units along Vector3.back and tweened back to its stored
            // position in 0.15 s; only on completion are its shadow and zoom interactable enabled.
            Vector3 position = leshyDeathcard.position;
            leshyDeathcard.position += Vector3.back * 20f;
            Pixelplacement.Tween.Position(leshyDeathcard, position, 0.15f, 0f, null, Pixelplacement.Tween.LoopType.None, null, delegate
            {
                leshyDeathcardShadow.SetActive(true);
                leshyDeathcardZoomInteractable.SetActive(true);
            }, true);

            yield return new WaitForSeconds(1.5f);
            Singleton<UIManager>.Instance.Effects.GetEffect<CrackedLensEffect>().SetIntensity(0f, 0f);

            // This branch ends in the navigable state instead of TakePhoto, so no new run starts
            // here.
            EnableNavigation();
        }

        /// <summary>
        /// Unlocks the view so the player can look around, shows the hidden camera, and waits for
        /// it to be picked up.
        /// </summary>
        private IEnumerator LostCameraEvent()
        {
            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
            lostCamera.gameObject.SetActive(true);

            yield return new WaitForSeconds(1f);
            yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("Hm. Where did I put that camera of mine?", -2.5f, 0.5f, Emotion.Curious, TextDisplayer.LetterAnimation.Jitter);
            yield return new WaitForSeconds(0.25f);

            Singleton<ViewManager>.Instance.SwitchToView(View.SanctumFloorDown, false, false);
            bool cameraPickedUp = false;
            // Same flag-and-poll pattern as the shelf camera; the subscription captures the local
            // flag.
            lostCamera.CursorSelectEnded += delegate
            {
                cameraPickedUp = true;
            };
            yield return new WaitUntil(() => cameraPickedUp);

            // Tween target is 2 right, 0.5 up and 2 back from where the camera lay.
            Vector3 cameraTweenTarget = lostCamera.transform.position + new Vector3(2f, 0.5f, -2f);
            yield return PickupCamera(lostCamera.transform, cameraTweenTarget);

            // Cracked lens overlay plus a 15 degree upward tilt while the player tries the empty
            // camera.
            Singleton<UIManager>.Instance.Effects.GetEffect<CrackedLensEffect>().SetIntensity(1f, 0f);
            Singleton<ViewManager>.Instance.SwitchToView(View.SanctumFloorUp, false, true);
            Singleton<ViewManager>.Instance.OffsetRotation(new Vector3(-15f, 0f, 0f), 0.1f);

            yield return WaitForCameraAttempt();
            yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("Pathetic. Do you really think I would leave film in there?", 0f, 0f, Emotion.Anger, TextDisplayer.LetterAnimation.Jitter);
            yield return new WaitForSeconds(0.2f);
            yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("Do you have any idea what that camera is capable of?", 0f, 0f, Emotion.Curious, TextDisplayer.LetterAnimation.Jitter);
            yield return new WaitForSeconds(0.2f);
            yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("Give me that.", 0f, 0f, Emotion.Anger, TextDisplayer.LetterAnimation.Jitter);

            // Left arm takes the camera; 0.9 s later the pickup sound plays and overlay and tilt
            // are cleared.
            LeshyAnimationController.Instance.LeftArm.PlayAnimation("reach_down_take_camera");
            yield return new WaitForSeconds(0.9f);

            AudioController.Instance.PlaySound3D("camera_pickup", MixerGroup.None, lostCamera.transform.position);
            Singleton<UIManager>.Instance.Effects.GetEffect<CrackedLensEffect>().SetIntensity(0f, 0f);
            Singleton<ViewManager>.Instance.OffsetRotation(Vector3.zero, 0.1f);

            Singleton<VideoCameraRig>.Instance.PlayCameraAnim("refocus_medium");
            yield return new WaitForSeconds(1.1f);

            LeshyAnimationController.Instance.LeftArm.SetHidden(true);
            yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("We have a memento to create.", -2.5f, 0.5f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter);
            // Recorded here so the condition in IntroSequence never sends this save into the event
            // again.
            StoryEventsData.SetEventCompleted(StoryEvent.LeshyLostCamera, false, true);

            yield return DeathCardSequence();
        }

        /// <summary>
        /// Runs the death card creation with the faster flag, then looks up and ends in TakePhoto.
        /// </summary>
        private IEnumerator DeathCardSequence()
        {
            yield return new WaitForSeconds(0.25f);
            yield return deathCardSequencer.CreateCardSequence(FasterDeathcardSequence);
            Singleton<ViewManager>.Instance.SwitchToView(View.SanctumFloorUp, false, true);

            yield return new WaitForSeconds(1f);
            yield return TakePhoto("SanctumTakePhoto", "takephoto_left");
        }

        /// <summary>
        /// Shared ending of the death card and victory paths: plays the photo animation and
        /// dialogue, flashes white, starts a new run and loads the next scene.
        /// </summary>
        private IEnumerator TakePhoto(string dialogueId, string animationId)
        {
            LeshyAnimationController.Instance.LeftArm.PlayAnimation(animationId);
            yield return new WaitForSeconds(1.5f);
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent(dialogueId);
            Singleton<InteractionCursor>.Instance.SetHidden(true);

            yield return new WaitForSeconds(0.25f);
            // Random.value lies in 0..1, so the refocus animation plays on roughly one photo in
            // five.
            if (UnityEngine.Random.value > 0.8f)
            {
                Singleton<VideoCameraRig>.Instance.PlayCameraAnim("refocus_medium");
            }

            LeshyAnimationController.Instance.LeftArm.SetTrigger("photo_flare");
            yield return new WaitForSeconds(1f);

            // The flash sound is kept through the scene load by DontDestroyOnLoad, while every
            // loop is stopped.
            AudioSource audioSource = AudioController.Instance.PlaySound2D("camera_flash_gameover", MixerGroup.None, 0.85f);
            audioSource.gameObject.name = "flashSound";
            DontDestroyOnLoad(audioSource.gameObject);

            AudioController.Instance.StopAllLoops();
            Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetColor(GameColors.Instance.nearWhite);
            Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(1f, 100f);
            yield return new WaitForSeconds(2f);

            // The run count is read after NewPart1Run, so it includes whatever that call adds.
            SaveManager.SaveFile.NewPart1Run();

            AsyncOperation asyncOp;
            int pastRunCount = SaveManager.SaveFile.pastRuns.Count;
            // Outside the demo and before the film roll is found, a count above 3 loads the vision
            // scene when even or when this run was completed, e.g. 4 gives vision, 5 gives cabin
            // unless completed, 3 gives cabin.
            if (!ScriptDefines.STEAM_DEMO && !StoryEventsData.EventCompleted(StoryEvent.FilmRollDiscovered) && pastRunCount > 3 && (pastRunCount % 2 == 0 || RunState.Run.completed))
            {
                asyncOp = SceneLoader.StartAsyncLoad("Part1_Vision");
            }
            else
            {
                asyncOp = SceneLoader.StartAsyncLoad("Part1_Cabin");
            }

            // The scene loads in the background under the white screen but is not activated until
            // CompleteAsyncLoad runs after 6 s.
            asyncOp.allowSceneActivation = false;
            yield return new WaitForSeconds(6f);
            SceneLoader.CompleteAsyncLoad(asyncOp);
        }

        /// <summary>
        /// Starts fully black with eyelids shut, holds 2 s, then opens both over one second; the
        /// caller resumes as the fade begins, not when it ends.
        /// </summary>
        private IEnumerator FadeIn()
        {
            Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetColor(GameColors.Instance.nearBlack);
            Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(1f, float.MaxValue);
            Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetAlpha(1f);
            Singleton<UIManager>.Instance.Effects.GetEffect<EyelidMaskEffect>().SetIntensity(1f, 0f);

            yield return new WaitForSeconds(2f);

            Singleton<UIManager>.Instance.Effects.GetEffect<EyelidMaskEffect>().SetIntensity(0f, 1f);
            Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(0f, 1f);
        }

        /// <summary>
        /// Moves and spins the camera in 0.15 s tweens and hides it when the move completes; the
        /// 0.3 s wait outlasts both.
        /// </summary>
        private IEnumerator PickupCamera(Transform cam, Vector3 destinationPos)
        {
            AudioController.Instance.PlaySound3D("camera_pickup", MixerGroup.None, cam.position);
            Pixelplacement.Tween.Position(cam.transform, destinationPos, 0.15f, 0f, Pixelplacement.Tween.EaseInOut, Pixelplacement.Tween.LoopType.None, null, delegate
            {
                cam.gameObject.SetActive(value: false);
            }, true);
            Pixelplacement.Tween.Rotate(cam.transform, new Vector3(30f, -90f, 0f), Space.World, 0.15f, 0f, Pixelplacement.Tween.EaseInOut, Pixelplacement.Tween.LoopType.None, null, null, true);

            yield return new WaitForSeconds(0.3f);
        }

        /// <summary>
        /// The first Select press ends the wait and also snaps through ManagedUpdate; presses in
        /// the following 2 s snap too before the flag is cleared.
        /// </summary>
        private IEnumerator WaitForCameraAttempt()
        {
            yield return new WaitForSeconds(0.2f);
            allowCameraSnapping = true;
            yield return new WaitUntil(() => InputButtons.GetButtonDown(Button.Select));
            yield return new WaitForSeconds(2f);
            allowCameraSnapping = false;
        }

        /// <summary>
        /// Zeroes only the local Y rotation, keeping X and Z as they are.
        /// </summary>
        private void SetDoorClosed()
        {
            door.localEulerAngles = new Vector3(door.localEulerAngles.x, 0f, door.localEulerAngles.z);
        }
    }
}
