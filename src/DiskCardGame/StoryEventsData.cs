/*
 * Tracks which story events are completed, keeping them in the completedEvents list of the current
 * save file's storyEvents. Setting an event adds it only once, also adds it to the current run's
 * list when that list exists, optionally saves and sends analytics, and unlocks the achievement
 * mapped to the event. Erasing removes it from the save's list only. The static arrays group
 * events, and PermaSavedStoryEvents is the set ChapterSelectMenu carries over when it replaces the
 * save.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DiskCardGame
{
    public class StoryEventsData
    {   

        /// <summary>
        /// The static methods reach this list through SaveManager.SaveFile.storyEvents, not through
        /// the instance they are called on.
        /// </summary>
        public List<StoryEvent> completedEvents = new List<StoryEvent>();

        public static bool EventCompleted(StoryEvent storyEvent)
        {
            // A plain Contains check on the current save's list.
            return SaveManager.SaveFile.storyEvents.completedEvents.Contains(storyEvent);
        }

        public static void SetEventCompleted(StoryEvent storyEvent, bool saveToFile = false, bool sendAnalytics = true)
        {
            // The Contains check keeps the list free of duplicates; repeat calls for a completed
            // event do nothing, so there is no second save, analytics event or unlock.
            if (!SaveManager.SaveFile.storyEvents.completedEvents.Contains(storyEvent))
            {
                SaveManager.SaveFile.storyEvents.completedEvents.Add(storyEvent);

                // The run's list is only updated when it exists; EraseEvent doesn't remove events
                // from it.
                if (RunState.Run.storyEventsCompleted != null)
                    RunState.Run.storyEventsCompleted.Add(storyEvent);

                // The file is written only when asked, so callers that change several events can
                // save once at the end.
                if (saveToFile)
                    SaveManager.SaveToFile(true);

                if (sendAnalytics)
                    AnalyticsManager.SendEventWithPlaytime("STORY EVENT: " + storyEvent.ToString());
                
                // Unlock any necessary achievement
                var achievement = GetAchievementForEvent(storyEvent);
                // NUM_ACHIEVEMENTS is the value GetAchievementForEvent returns for events with no
                // achievement.
                if (achievement != Achievement.NUM_ACHIEVEMENTS)
                {
                    AchievementManager.Unlock(achievement);
                }
            }
        }

        public static void EraseEvent(StoryEvent storyEvent)
        {
            // Erasing an event that isn't completed does nothing.
            if (SaveManager.SaveFile.storyEvents.completedEvents.Contains(storyEvent))
            {
                SaveManager.SaveFile.storyEvents.completedEvents.Remove(storyEvent);
            }
        }


        // ACHIEVEMENTS

        public static Achievement GetAchievementForEvent(StoryEvent storyEvent)
        {
            // Each listed event maps to one achievement, for example LeshyDefeated to PART1_LESHY
            // and Part3Completed to STORY_PROGRESS_8.
            switch (storyEvent)
            {
				case StoryEvent.TutorialRunCompleted:
                    return Achievement.STORY_PROGRESS_1;
				case StoryEvent.StinkbugCardDiscovered:
                    return Achievement.STORY_PROGRESS_2;
				case StoryEvent.WolfCageBroken:
                    return Achievement.STORY_PROGRESS_3;
				case StoryEvent.FilmRollDiscovered:
                    return Achievement.STORY_PROGRESS_5;
                case StoryEvent.StartScreenNewGameUsed:
                    return Achievement.STORY_PROGRESS_6;
				case StoryEvent.GBCGrimoraDefeated:
                    return Achievement.PART2_GRIMORA;
				case StoryEvent.GBCLeshyDefeated:
                    return Achievement.PART2_LESHY;
				case StoryEvent.GBCPoeDefeated:
                    return Achievement.PART2_P03;
				case StoryEvent.GBCMagnificusDefeated:
                    return Achievement.PART2_MAGNIFICUS;
				case StoryEvent.Part2Completed:
                    return Achievement.STORY_PROGRESS_7;
				case StoryEvent.ProspectorDefeated:
                    return Achievement.PART1_PROSPECTOR;
				case StoryEvent.AnglerDefeated:
                    return Achievement.PART1_ANGLER;
				case StoryEvent.TrapperTraderDefeated:
                    return Achievement.PART1_TRAPPERTRADER;
                case StoryEvent.LeshyDefeated:
                    return Achievement.PART1_LESHY;
                
				case StoryEvent.ArchivistDefeated:
                    return Achievement.PART3_ARCHIVIST;    
				case StoryEvent.PhotographerDefeated:
                    return Achievement.PART3_PHOTOGRAPHER;    
				case StoryEvent.TelegrapherDefeated:
                    return Achievement.PART3_TELEGRAPHER;    
				case StoryEvent.CanvasDefeated:
                    return Achievement.PART3_CANVAS;    
				case StoryEvent.Part3Completed:
                    return Achievement.STORY_PROGRESS_8;    
            }
            // Unlisted events get NUM_ACHIEVEMENTS, which callers treat as "no achievement".
            return Achievement.NUM_ACHIEVEMENTS;
        }

        /// <summary>
        /// Events that belong to the GBC part, grouped by the comments below; it includes
        /// Part2Completed and FMVClips2 too.
        /// </summary>
        public static StoryEvent[] GBCStoryEvents = new StoryEvent[]
        {
            StoryEvent.GBCIntroCompleted,
            // Boss fights
            StoryEvent.GBCGrimoraDefeated,
            StoryEvent.GBCLeshyDefeated,
            StoryEvent.GBCPoeDefeated,
            StoryEvent.GBCMagnificusDefeated,
            // Ambition dialogues
            StoryEvent.GBCUndeadAmbition,
            StoryEvent.GBCNatureAmbition,
            StoryEvent.GBCTechAmbition,
            StoryEvent.GBCWizardAmbition,
            // Photos
            StoryEvent.GBCProspectorPhoto,
            StoryEvent.GBCAnglerPhoto,
            StoryEvent.GBCTrapperPhoto,
            StoryEvent.GBCBaitPhoto,
            // Monocle
            StoryEvent.GBCMonocleFound,
            // Batteries
            StoryEvent.GBCCameraBatteryLow,
            // Outro
            StoryEvent.FMVClips2,
            // World map dialogue
            StoryEvent.GBCWorldMapVO,
            StoryEvent.Part2Completed,
            // Bonelord dogs
            StoryEvent.GBCDogFoodFound,
            StoryEvent.GBCDogFoodPlaced,
            // Clover still life
            StoryEvent.GBCCloverFound,
            StoryEvent.GBCBonelordRewardsGiven,
        };

        /// <summary>
        /// ChapterSelectMenu collects the completed events from this list before replacing the save
        /// and marks them completed again on the new save.
        /// </summary>
        public static StoryEvent[] PermaSavedStoryEvents = new StoryEvent[]
        {
            StoryEvent.ChapterSelectUnlocked,
            StoryEvent.BonelordHoloKeyFound,
            StoryEvent.MycologistHutKeyFound,
        };
    }
}
