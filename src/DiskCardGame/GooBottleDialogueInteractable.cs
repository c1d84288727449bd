/*
 * Chooses which dialogue event the goo bottle speaks when clicked and bounces the bottle while it
 * talks. The base class calls GetDialogueId when a click starts a dialogue, and wraps the dialogue
 * in OnStartDialogue and OnEndDialogue. GetDialogueId checks in fixed priority: the intro, a held
 * puzzle reward, the wizard eye, puzzle progression, one-off victories, repeating defaults and
 * finally a fixed fallback. Played-once checks rely on DialogueEventsData repeat counts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Pixelplacement;

namespace DiskCardGame
{
    public class GooBottleDialogueInteractable : GooDialogueInteractable
    {
        [SerializeField]
        private Animator bottleAnim;

        /// <summary>
        /// World position captured in Start; every Jump tween returns the bottle here.
        /// </summary>
        private Vector3 originalBottlePos;

        /// <summary>
        /// True once the intro dialogue has played at least once; OilPaintingPuzzle also reads it
        /// to gate its hint.
        /// </summary>
        public static bool Introduced => DialogueEventsData.GetEventRepeatCount("GooIntro") > 0;

        private const string INTRO_EVENT = "GooIntro";

        private readonly List<DialogueEventPrerequisitePair> ONE_OFF_EVENTS = new List<DialogueEventPrerequisitePair>
        {
            new DialogueEventPrerequisitePair("GooAnglerDefeated", StoryEvent.AnglerDefeated),
            new DialogueEventPrerequisitePair("GooLeshyDefeated", StoryEvent.LeshyDefeated)
        };

        /// <summary>
        /// Walked in order; only the first entry whose story event is completed is considered.
        /// </summary>
        private readonly List<DialogueEventPrerequisitePair> PUZZLE_PROGRESSION_EVENTS = new List<DialogueEventPrerequisitePair>
        {
            new DialogueEventPrerequisitePair("GooWolfCardDiscovered", StoryEvent.TalkingWolfCardDiscovered),
            new DialogueEventPrerequisitePair("GooDaggerUsed", StoryEvent.SpecialDaggerUsed),
            new DialogueEventPrerequisitePair("GooDaggerTaken", StoryEvent.SpecialDaggerDiscovered),
            new DialogueEventPrerequisitePair("GooCageBroken", StoryEvent.WolfCageBroken)
        };

        /// <summary>
        /// These repeat: the first entry whose story event is completed wins on every click, so
        /// "GooDefault" paired with WolfCageBroken hides every entry listed after it once the cage
        /// is broken.
        /// </summary>
        private readonly List<DialogueEventPrerequisitePair> DEFAULT_EVENTS = new List<DialogueEventPrerequisitePair>
        {
            new DialogueEventPrerequisitePair("GooDefaultFilmRoll", StoryEvent.FilmRollDiscovered),
            new DialogueEventPrerequisitePair("GooClockOpened", StoryEvent.ClockCompartmentOpened),
            new DialogueEventPrerequisitePair("GooDefault", StoryEvent.WolfCageBroken),
            new DialogueEventPrerequisitePair("GooCageCardDiscovered", StoryEvent.CageCardDiscovered),
            new DialogueEventPrerequisitePair("GooWardrobeUnlocked", StoryEvent.WardrobePanelOpened),
            new DialogueEventPrerequisitePair("GooDefault", StoryEvent.SafeOpened),
            new DialogueEventPrerequisitePair("GooSafeHint", StoryEvent.TutorialRunCompleted)
        };

        private void Start()
        {
            originalBottlePos = bottleAnim.transform.position;
        }

        protected override string GetDialogueId()
        {
            if (!Introduced)
            {
                return "GooIntro";
            }
            HoldableInteractable heldHoldable = Singleton<FirstPersonController>.Instance.ItemHolder.Holdable;
            // Matches by case-insensitive substring of the object name, so a held object named
            // "HoldableCloverPot" becomes "holdablecloverpot" and matches "clover".
            if (heldHoldable != null && 
                (heldHoldable.name.ToLowerInvariant().Contains("clover") || 
                 heldHoldable.name.ToLowerInvariant().Contains("bee") || 
                 heldHoldable.name.ToLowerInvariant().Contains("candlearm")))
            {
                return "GooSolvedOilPainting";
            }
            // Plays only while its repeat count is still 0.
            if (RunState.Run.eyeState == EyeballState.Wizard && DialogueEventsData.GetEventRepeatCount("GooWizardEye") == 0)
            {
                return "GooWizardEye";
            }
            // Once the first met progression entry has been played, break leaves this list
            // entirely, so a later entry here is not returned even if its own event is newly
            // completed.
            foreach (DialogueEventPrerequisitePair pEvent in PUZZLE_PROGRESSION_EVENTS)
            {
                if (pEvent.PrerequisitesMet())
                {
                    if (DialogueEventsData.GetEventRepeatCount(pEvent.eventId) != 0)
                    {
                        break;
                    }
                    return pEvent.eventId;
                }
            }
            foreach (DialogueEventPrerequisitePair oEvent in ONE_OFF_EVENTS)
            {
                // Each one-off line plays at most once, the first time its event is completed.
                if (oEvent.PrerequisitesMet() && DialogueEventsData.GetEventRepeatCount(oEvent.eventId) == 0)
                {
                    return oEvent.eventId;
                }
            }
            foreach (DialogueEventPrerequisitePair defEvent in DEFAULT_EVENTS)
            {
                if (defEvent.PrerequisitesMet())
                {
                    return defEvent.eventId;
                }
            }
            // Fallback when no default entry's event is completed.
            return "GooDefault";
        }

        protected override void OnStartDialogue()
        {
            // Jump(0.3, 0.15) rises 0.3 in 0.15 s, falls back by 0.3 s, then hops 0.15 and lands
            // at 0.45 s.
            Jump(0.3f, 0.15f);
            bottleAnim.SetBool("speaking", value: true);
        }

        protected override void OnEndDialogue()
        {
            Jump(0.3f, 0.1f);
            bottleAnim.SetBool("speaking", value: false);
        }

        private void Jump(float height, float duration)
        {
            // Both sounds play at once when Jump is called; the tween delays do not apply to them.
            AudioController.Instance.PlaySound3D("glass_object_short#4", MixerGroup.ExplorationSFX, base.transform.position, 0.25f);
            // The four tweens are queued with delays 0, d, 2d and 2.5d for duration d, so they run
            // back to back over 3d in total.
            Tween.Position(bottleAnim.transform, originalBottlePos + Vector3.up * height, duration, 0f, Tween.EaseOut, Tween.LoopType.None, null, null, obeyTimescale: false);
            Tween.Position(bottleAnim.transform, originalBottlePos, duration, duration, Tween.EaseIn, Tween.LoopType.None, null, null, obeyTimescale: false);
            AudioController.Instance.PlaySound3D("glass_object_hit#1", MixerGroup.ExplorationSFX, base.transform.position, 0.25f);
            Tween.Position(bottleAnim.transform, originalBottlePos + Vector3.up * height * 0.5f, duration * 0.5f, duration * 2f, Tween.EaseOut, Tween.LoopType.None, null, null, obeyTimescale: false);
            Tween.Position(bottleAnim.transform, originalBottlePos, duration * 0.5f, duration * 2.5f, Tween.EaseIn, Tween.LoopType.None, null, null, obeyTimescale: false);
        }
    }
}
