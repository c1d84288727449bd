/*
 * Drives the start screen. Start picks one path: a reboot animation after the full game is
 * complete, or normal music plus either the full intro or a plain fade-in. Static flags carry
 * state across scene loads: startedGame skips the intro on return visits, and fromCredits plays a
 * quick refocus once. StartSequence ends by showing the MenuController and tweening its cards in,
 * and the New Game unlock effect waits for that menu to become active.
 */
using DiskCardGame;
using GBC;
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
    public class StartScreenController : ManagedBehaviour
    {
        [SerializeField]
        private FirstPlaySceneController firstPlayController;
        [SerializeField]
        private Animator titleAnimation;
        [SerializeField]
        private MenuController menu;
        [SerializeField]
        private Animation backgroundAnim;
        [SerializeField]
        private Animator pressStartText;
        [SerializeField]
        private MenuCard newGameCard;

        /// <summary>
        /// Static, so the value survives scene reloads; MenuController also sets it before
        /// returning here.
        /// </summary>
        public static bool startedGame = false;
        public static bool fromCredits = false;

        private void Start()
        {
            Application.runInBackground = GameOptions.Options.runInBackground;

            AudioController.Instance.StopAllLoops();
            if (StoryEventsData.EventCompleted(StoryEvent.FullGameCompleted))
            {
                // The early return skips the credits refocus, the New Game unlock check and the
                // lowpass reset on this path.
                StartCoroutine(RebootAfterFinaleSequence());
                return;
            }
            else
            {
                TryInstantiateDeletionUIForFinale();

                AudioController.Instance.SetLoopAndPlay("gbc_battle_basic", 0, true, true);
                if (startedGame)
                {
                    Singleton<CameraEffects>.Instance.FadeIn();
                }
                else
                {
                    startedGame = true;
                    StartCoroutine(StartSequence());
                }
            }

            // Consumed once: the refocus runs after a 0.01 s delay and the flag is cleared at
            // once.
            if (fromCredits)
            {
                CustomCoroutine.WaitThenExecute(0.01f, delegate ()
                {
                    Singleton<VideoCameraRig>.Instance.PlayCameraAnim("refocus_quick");
                }, false);
                fromCredits = false;
            }

            // The New Game unlock effect plays only while New Game is unlocked, not yet used, and
            // Part 2 is not completed.
            if (StoryEventsData.EventCompleted(StoryEvent.StartScreenNewGameUnlocked) &&
                !StoryEventsData.EventCompleted(StoryEvent.StartScreenNewGameUsed) &&
                !StoryEventsData.EventCompleted(StoryEvent.Part2Completed))
            {
                StartCoroutine(UnlockNewGameSequence());
            }

            AudioController.Instance.FadeBGMMixerParam("BGMLowpassFreq", 5000f, 0f);
        }

        /// <summary>
        /// Hides the cursor and menu, runs the first-play sequence only before the basic tutorial
        /// is done, then shows the title. After any key press it hides the title and prompt, brings
        /// in the background, and finally activates the menu and tweens its cards in.
        /// </summary>
        private IEnumerator StartSequence()
        {
            Singleton<InteractionCursor>.Instance.SetHidden(true);
            Cursor.visible = false;
            menu.gameObject.SetActive(false);
            backgroundAnim.gameObject.SetActive(false);

            // First play
            if (!StoryEventsData.EventCompleted(StoryEvent.BasicTutorialCompleted))
            {
                Singleton<VideoCameraRig>.Instance.PlayCameraAnim("transition");
                firstPlayController.Initialize();
                yield return new WaitUntil(() => { return firstPlayController.Completed; });
                titleAnimation.gameObject.SetActive(true);
                firstPlayController.gameObject.SetActive(false);

                Singleton<VideoCameraRig>.Instance.PlayCameraAnim("preintro");
                yield return new WaitForSeconds(0.2f);
                // Restarts the same loop Start already set, after the first-play sequence and
                // camera transition.
                AudioController.Instance.SetLoopAndPlay("gbc_battle_basic", 0, true, true);
            }

            titleAnimation.gameObject.SetActive(true);
            yield return new WaitForSeconds(1.75f);
            pressStartText.gameObject.SetActive(true);
            Singleton<InteractionCursor>.Instance.SetHidden(false);

            // Wait for a button press
            yield return new WaitUntil(() => { return Input.anyKey; });

            pressStartText.Play("hide");
            titleAnimation.Play("hide");
            yield return new WaitForSeconds(0.33f);
            pressStartText.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.2f);

            backgroundAnim.gameObject.SetActive(true);
            backgroundAnim.Play();
            yield return new WaitForSeconds(0.25f);

            menu.gameObject.SetActive(true);
            StartCoroutine(menu.TweenInCards());
            OnShakeKeyframe();

            yield break;
        }

        private IEnumerator UnlockNewGameSequence()
        {
            // The glitched sprite stays until the menu is active and 0.75 s more have passed, then
            // a glitch effect reveals the normal card.
            newGameCard.SetGlitchedSpriteShown(true);
            yield return new WaitForSeconds(0.25f);
            yield return new WaitUntil(() =>
            {
                return menu.gameObject.activeSelf;
            });

            yield return new WaitForSeconds(0.75f);
            AudioController.Instance.PlaySound2D("glitch", MixerGroup.None, 1f);
            Singleton<CameraEffects>.Instance.EffectsLayer.GetEffect<ScreenGlitchEffect>().SetIntensity(1f, 0.25f);
            newGameCard.SetGlitchedSpriteShown(false);
            yield break;
        }

        private IEnumerator RebootAfterFinaleSequence()
        {
            Singleton<InteractionCursor>.Instance.SetHidden(true);
            Singleton<InteractionCursor>.Instance.SetEnabled(false);
            Cursor.visible = true;
            menu.gameObject.SetActive(false);
            backgroundAnim.gameObject.SetActive(false);

            // Trigger remote camera transition
            Singleton<VideoCameraRig>.Instance.PlayRebootAfterFinaleAnimation();
            yield break;
        }

        /// <summary>
        /// Runs only after Part 3 is complete and when no deletion window exists yet. It creates
        /// the deletion canvas and jumps its progress to the furthest finale stage reached. Later
        /// stages are checked first, so with crypt and cabin both done the value is 0.75. The last
        /// branch is always true here, making 0.25 the floor.
        /// </summary>
        private void TryInstantiateDeletionUIForFinale()
        {
            if (StoryEventsData.EventCompleted(StoryEvent.Part3Completed) &&
                FinaleDeletionWindowManager.instance == null)
            {
                var prefab = ResourceBank.Get<GameObject>("Prefabs/UI/FinaleDeletionCanvas");
                Instantiate(prefab);

                float completion = 0f;
                if (StoryEventsData.EventCompleted(StoryEvent.FinaleMagnificusCompleted))
                {
                    completion = 0.95f;
                }
                else if (StoryEventsData.EventCompleted(StoryEvent.FinaleCabinCompleted))
                {
                    completion = 0.75f;
                }
                else if (StoryEventsData.EventCompleted(StoryEvent.FinaleCryptCompleted))
                {
                    completion = 0.5f;
                }
                else if (StoryEventsData.EventCompleted(StoryEvent.Part3Completed))
                {
                    completion = 0.25f;
                }

                // Skip to the current progress we're at
                CustomCoroutine.WaitOnConditionThenExecute(() => FinaleDeletionWindowManager.instance != null, () =>
                {
                    FinaleDeletionWindowManager.instance.ProgressToCompletion(completion, 0.1f);
                });
            }
        }

        private void OnShakeKeyframe()
        {
            Singleton<CameraEffects>.Instance.Shake(0.01f, 0.25f);
        }
    }
}
