/*
 * Holds inspector settings for game progress and debugging, and a static SetPhase that writes a
 * chosen progress stage into the save, story and progression data. A second component only tags an
 * object with a node type. SetPhase is a chain of goto jumps: each later phase sets its own story
 * events and learned mechanics, then jumps to the phase before it. Choosing a phase therefore also
 * applies everything the earlier phases set. Every path ends in the default case, which resets the
 * Part 1 run and picks the scene to resume in.
 */
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using Sirenix.OdinInspector;
using GBC;

namespace DiskCardGame;

/// <summary>
/// The fields are public inspector values, and nothing in this class reads them. The ShowIf
/// attributes hide debugNodeId until goToNode is set, and the region fields until debugRegion is
/// set.
/// </summary>
public class GameProgressConfig : ManagedBehaviour
{
    /// <summary>
    /// Only SetPhase's explicit gotos set the order between phases, not the enum values. Tutorial1
    /// has no case and goes straight to default, so it sets no events.
    /// </summary>
    public enum GamePhase
    {
        Tutorial1,
        Tutorial2,
        Tutorial3,
        PostTutorial,
        CabinCleared,
        Part1Completed,
        Part2Completed,
        Part3Completed,
        UnlockAll
    }

    public bool resetSaveOnStart;

    public GamePhase debugPhase;

    public List<StoryEvent> storyEvents = new List<StoryEvent>();
    public List<MechanicsConcept> mechanicsLearned = new List<MechanicsConcept>();
    public int numLives = 2;
    public int maxLives = 2;
    public int wallCandlesPuzzleProgress;
    public bool femaleHand;

    [Header("Special Conditions")]
    public bool skipRunIntro = true;
    public List<string> riggedDraws = new();
    public List<StoryEvent> lastRunStoryEvents = new();
    public List<string> checkpointsReached = new();

    [Header("Map")]
    public PredefinedNodes predefinedMapNodes;
    public bool goToNode;
    [ShowIf("goToNode")]
    public int debugNodeId;
    public bool debugRegion;
    [ShowIf("debugRegion")]
    public int regionTier;
    [ShowIf("debugRegion")]
    public int regionIndex;

    public EyeballState eyeballState;
    public bool leshyBossBattle;
    public bool bonelordPuzzle;
    public bool rerollItemFound;

    [Header("Past Runs")]
    public int numGeneratedPastRuns;

    [Header("Part 3")]
    public HoloMapWorldData part3World;
    public int part3AreaX;
    public int part3AreaY;
    public int part3Currency;
    public int part3Bounty;
    public int holoPeltsFound;
    public bool satellitesOn;

    private void Awake()
    {
    }

    /// <summary>
    /// currentScene is set to the cabin first, so any phase that the default case doesn't override
    /// resumes there.
    /// </summary>
    public static void SetPhase(GamePhase phase)
    {
        SaveManager.SaveFile.currentScene = "Part1_Cabin";
        // For example, CabinCleared enters the PostTutorial body, jumps to Tutorial3, then
        // Tutorial2, then default. UnlockAll runs its own body, then Part3Completed,
        // Part2Completed, Part1Completed, PostTutorial, Tutorial3, Tutorial2 and default, in that
        // order.
        switch (phase)
        {
            // The earliest phase with data: basic tutorial events and mechanics plus three
            // abilities, then straight to the default case.
            case GamePhase.Tutorial2:
                {
                    StoryEventsData.SetEventCompleted(StoryEvent.BasicTutorialCompleted);
                    StoryEventsData.SetEventCompleted(StoryEvent.TutorialRunCompleted);
                    StoryEventsData.SetEventCompleted(StoryEvent.StoatIntroduction);
                    StoryEventsData.SetEventCompleted(StoryEvent.StoatIntroduction2);
                    StoryEventsData.SetEventCompleted(StoryEvent.StoatIntroduction3);
                    ProgressionData.SetMechanicLearned(MechanicsConcept.SacrificingNotPermanent);
                    ProgressionData.SetMechanicLearned(MechanicsConcept.EndingTurn);
                    ProgressionData.SetMechanicLearned(MechanicsConcept.LosingLife);
                    ProgressionData.SetMechanicLearned(MechanicsConcept.OpponentQueue);
                    ProgressionData.SetMechanicLearned(MechanicsConcept.CardChoice);
                    ProgressionData.SetMechanicLearned(MechanicsConcept.IntermediateCards);
                    ProgressionData.SetMechanicLearned(MechanicsConcept.FirstPersonNavigation);
                    ProgressionData.SetMechanicLearned(MechanicsConcept.DeathCardCreation);
                    ProgressionData.SetMechanicLearned(MechanicsConcept.GainConsumables);
                    ProgressionData.SetMechanicLearned(MechanicsConcept.CardMerging);
                    ProgressionData.SetAbilityLearned(Ability.Evolve);
                    ProgressionData.SetAbilityLearned(Ability.Flying);
                    ProgressionData.SetAbilityLearned(Ability.Deathtouch);
                    goto default;
                }
            case GamePhase.Tutorial3:
                {
                    // Adds the bones and pelt stage, then jumps to Tutorial2 so all earlier
                    // tutorial progress is applied as well.
                    StoryEventsData.SetEventCompleted(StoryEvent.BonesTutorialCompleted);
                    StoryEventsData.SetEventCompleted(StoryEvent.TutorialRun2Completed);
                    StoryEventsData.SetEventCompleted(StoryEvent.FigurineFetched);
                    StoryEventsData.SetEventCompleted(StoryEvent.LeshyLostCamera);
                    ProgressionData.SetMechanicLearned(MechanicsConcept.DeathCardSelection);
                    ProgressionData.SetMechanicLearned(MechanicsConcept.Bones);
                    ProgressionData.SetMechanicLearned(MechanicsConcept.CostBasedCardChoice);
                    ProgressionData.SetMechanicLearned(MechanicsConcept.AdvancedCards);
                    ProgressionData.SetMechanicLearned(MechanicsConcept.OpponentTotems);
                    ProgressionData.SetMechanicLearned(MechanicsConcept.BuyingPelts);
                    ProgressionData.SetMechanicLearned(MechanicsConcept.TradingPelts);
                    ProgressionData.SetMechanicLearned(MechanicsConcept.OverkillDamage);
                    goto case GamePhase.Tutorial2;
                }
            // PostTutorial and CabinCleared share one body, so SetPhase writes exactly the same
            // data for both.
            case GamePhase.PostTutorial:
            case GamePhase.CabinCleared:
                {
                    StoryEventsData.SetEventCompleted(StoryEvent.TutorialRun3Completed);
                    StoryEventsData.SetEventCompleted(StoryEvent.SafeOpened);
                    StoryEventsData.SetEventCompleted(StoryEvent.StinkbugCardDiscovered);
                    StoryEventsData.SetEventCompleted(StoryEvent.StinkbugStoatReunited);
                    StoryEventsData.SetEventCompleted(StoryEvent.StinkbugIntroduction2);
                    StoryEventsData.SetEventCompleted(StoryEvent.WoodcarverMet);
                    ProgressionData.SetMechanicLearned(MechanicsConcept.BuildingTotems);
                    ProgressionData.SetMechanicLearned(MechanicsConcept.TribeBasedCardChoice);
                    ProgressionData.SetMechanicLearned(MechanicsConcept.Rulebook);
                    ProgressionData.SetMechanicLearned(MechanicsConcept.RulebookPageFlipping);
                    ProgressionData.SetMechanicLearned(MechanicsConcept.AltInput);
                    ProgressionData.SetMechanicLearned(MechanicsConcept.ViewHand);
                    ProgressionData.SetMechanicLearned(MechanicsConcept.ViewQueue);
                    ProgressionData.SetMechanicLearned(MechanicsConcept.BossSuddenDeath);
                    ProgressionData.SetMechanicLearned(MechanicsConcept.GetUpFromTableAnyTime);
                    ProgressionData.SetConsumableIntroduced("SquirrelBottle");
                    ProgressionData.SetConsumableIntroduced("Pliers");
                    goto case GamePhase.Tutorial3;
                }
            case GamePhase.Part1Completed:
                {
                    StoryEventsData.SetEventCompleted(StoryEvent.StartScreenNewGameUnlocked);
                    StoryEventsData.SetEventCompleted(StoryEvent.StartScreenNewGameUsed);
                    // Marks as learned every loaded ability whose meta categories include the Part
                    // 1 rulebook, rather than a fixed list.
                    foreach (AbilityInfo abilityInfo in ScriptableObjectLoader<AbilityInfo>.AllData)
                    {
                        if (abilityInfo.metaCategories.Contains(AbilityMetaCategory.Part1Rulebook))
                        {
                            ProgressionData.SetAbilityLearned(abilityInfo.ability);
                        }
                    }
                    goto case GamePhase.PostTutorial;
                }
            case GamePhase.Part2Completed:
                {
                    // Random.Range with int arguments excludes the upper bound, so idx is 0 to 3.
                    // Exactly one of the four ambition events is set per call, chosen at random.
                    int idx = UnityEngine.Random.Range(0, 4);
                    StoryEvent[] ambitionEvents = new StoryEvent[] {
                        StoryEvent.GBCUndeadAmbition,
                        StoryEvent.GBCNatureAmbition,
                        StoryEvent.GBCTechAmbition,
                        StoryEvent.GBCWizardAmbition
                    };

                    StoryEventsData.SetEventCompleted(ambitionEvents[idx]);
                    StoryEventsData.SetEventCompleted(StoryEvent.Part2Completed);
                    StoryEventsData.SetEventCompleted(StoryEvent.GBCIntroCompleted);
                    StoryEventsData.SetEventCompleted(StoryEvent.GBCProspectorPhoto);
                    StoryEventsData.SetEventCompleted(StoryEvent.GBCAnglerPhoto);
                    StoryEventsData.SetEventCompleted(StoryEvent.GBCTrapperPhoto);
                    StoryEventsData.SetEventCompleted(StoryEvent.GBCGrimoraDefeated);
                    StoryEventsData.SetEventCompleted(StoryEvent.GBCLeshyDefeated);
                    StoryEventsData.SetEventCompleted(StoryEvent.GBCPoeDefeated);
                    StoryEventsData.SetEventCompleted(StoryEvent.GBCMagnificusDefeated);
                    goto case GamePhase.Part1Completed;
                }
            case GamePhase.Part3Completed:
                {
                    StoryEventsData.SetEventCompleted(StoryEvent.Part3Intro);
                    StoryEventsData.SetEventCompleted(StoryEvent.ArchivistDefeated);
                    StoryEventsData.SetEventCompleted(StoryEvent.PhotographerDefeated);
                    StoryEventsData.SetEventCompleted(StoryEvent.TelegrapherDefeated);
                    StoryEventsData.SetEventCompleted(StoryEvent.CanvasDefeated);
                    // Sets both canvas boss face indices and places the player at the named finale
                    // chapter-select position in the Part 3 data.
                    SaveManager.SaveFile.part3Data.canvasBossEyeIndex = 1;
                    SaveManager.SaveFile.part3Data.canvasBossMouthIndex = 1;
                    SaveManager.SaveFile.part3Data.playerPos = new Part3SaveData.WorldPosition("!FINALE_CHAPTER_SELECT", 2, 1);
                    goto case GamePhase.Part2Completed;
                }
            case GamePhase.UnlockAll:
                {
                    // The full unlock runs before all other phase writes, because Part3Completed
                    // and every phase it chains to come after it.
                    ProgressionData.UnlockAll();
                    goto case GamePhase.Part3Completed;
                }
            default:
                {
                    // Runs last on every path, after all story and progression writes.
                    SaveManager.SaveFile.ResetPart1Run();
                    // Checks the phase that was passed in, not the case reached. Part1Completed
                    // resumes on GBC_Starting_Island, and Part2Completed and Part3Completed resume
                    // in Part3_Cabin. UnlockAll matches none of these and keeps Part1_Cabin from
                    // the top of the method.
                    if (phase == GamePhase.Part1Completed)
                    {
                        SaveManager.SaveFile.currentScene = "GBC_Starting_Island";
                    }
                    else if (phase == GamePhase.Part2Completed)
                    {
                        SaveManager.SaveFile.currentScene = "Part3_Cabin";
                    }
                    else if (phase == GamePhase.Part3Completed)
                    {
                        SaveManager.SaveFile.currentScene = "Part3_Cabin";
                    }
                    break;
                }
        }
    }
}

/// <summary>
/// Stores a NodeType chosen in the inspector and has no behavior of its own.
/// </summary>
public class TempNodeTypeDefiner : ManagedBehaviour
{
    public enum NodeType
    {
        CardBattle,
        CardChoicesDefault,
        CardMerge,
        ConsumablesChoice,
        CardChoicesCost,
        CardChoicesTribe,
        BuildTotem,
        BuyPelts,
        TradePelts,
        TotemCardBattle,
        DuplicateMerge,
        CardStatBoost,
        CardChoicesDeathcard,
    }

    public NodeType type;
}
