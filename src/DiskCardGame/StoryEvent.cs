/*
 * Story progress events as one enum whose members are numbered implicitly from 0 in declaration
 * order, with trailing comments marking the value at regular steps. Inserting a member renumbers
 * everything after it, so appending just before NUM_EVENTS is the only addition that leaves
 * existing values unchanged.
 */
namespace DiskCardGame
{
    public enum StoryEvent
    {
        /// <summary>
        /// Value 0, so a StoryEvent field or variable that is never assigned reads as this event.
        /// </summary>
        BasicTutorialCompleted,
        TutorialRunCompleted,
        SacrificedStoatInTutorial,
        StoatIntroduction,
        BonesTutorialCompleted,
        TutorialRun2Completed,   // 5
        SafeOpened,
        WardrobePanelOpened,
        WardrobeDrawer1Opened,
        WardrobeDrawer2Opened,
        WardrobeDrawer3Opened,    // 10
        WardrobeDrawer4Opened,
        SkinkCardDiscovered,
        AntCardsDiscovered,
        SquirrelHeadDiscovered,
        SpecialDaggerDiscovered,  // 15
        WolfStatuePlaced,
        WolfCageBroken,
        CageCardDiscovered,
        StinkbugCardDiscovered,
        ProspectorDefeated,       // 20
        AnglerDefeated,
        TrapperTraderDefeated,
        WoodcarverDefeated,
        /// <summary>
        /// StartScreenNewGameUnlocked is 24, while StartScreenNewGameUsed and
        /// StartScreenNewGameUsedAgain sit at 47 and 124, so related names are not adjacent in
        /// value.
        /// </summary>
        StartScreenNewGameUnlocked,
        StartScreenLibraryUnlocked, // 25
        LeshyDefeated,
        FigurineFetched,
        LeshyLostCamera,
        StinkbugStoatReunited,
        ClockCompartmentOpened,     // 30
        TalkingWolfCardDiscovered,
        FilmRollDiscovered,
        GBCIntroCompleted,
        /// <summary>
        /// GBCGrimoraDefeated through GBCMagnificusDefeated are the consecutive values 34 to 37.
        /// </summary>
        GBCGrimoraDefeated,
        GBCLeshyDefeated,           // 35
        GBCPoeDefeated,
        GBCMagnificusDefeated,
        TutorialRun3Completed,
        /// <summary>
        /// The four ambitions take 39 to 42 in Undead, Nature, Tech, Wizard order; the finale
        /// choices repeat that order at 76 to 79.
        /// </summary>
        GBCUndeadAmbition,
        GBCNatureAmbition,          // 40
        GBCTechAmbition,
        GBCWizardAmbition,
        GBCProspectorPhoto,
        GBCAnglerPhoto,
        GBCTrapperPhoto,            // 45
        GBCBaitPhoto,
        /// <summary>
        /// At 47 this is the last member before the Part2 label, whose only entry, Part2Completed,
        /// is 48.
        /// </summary>
        StartScreenNewGameUsed,

        // Part2
        Part2Completed,

        // Part3
        ArchivistDefeated,          // 49
        /// <summary>
        /// Past the ArchivistDefeated marker at 49, markers fall on values ending in 4 or 9 instead
        /// of the multiples of five used above.
        /// </summary>
        PhotographerDefeated,
        TelegrapherDefeated,
        CanvasDefeated,
        FileAccessGiven,
        GemsModuleFetched,          // 54
        ImprovedSmokeCardDiscovered,
        FactoryWardrobe1Opened,
        FactoryWardrobe2Opened,
        FailedWithFilmRoll,
        StoatIntroduction2,         // 59
        StinkbugIntroduction2,
        StoatSaysFindWolf,
        StoatWolfReunited,
        StinkbugMentionedWolf,
        WoodcarverMet,              // 64
        GBCMonocleFound,
        StoatIntroduction3,
        /// <summary>
        /// The six captcha entries are consecutive, 67 through 72.
        /// </summary>
        CaptchaPuzzle1Complete,
        CaptchaPuzzle2Complete,
        CaptchaPuzzle3Complete,     // 69
        CaptchaPuzzle4Complete,
        CaptchaPuzzle5Complete,
        CaptchaPuzzle6Complete,
        HoloMapOutOfPower,
        HoloMapBatteryFetched,      // 74
        GemsModuleRequested,
        GBCUndeadFinaleChosen,
        GBCNatureFinaleChosen,
        GBCTechFinaleChosen,
        GBCWizardFinaleChosen,      // 79
        GooBottleFound,
        Part3Intro,
        HandCuffReleased,
        /// <summary>
        /// FMVClips1 to FMVClips3 are 83 to 85, straddling the 84 marker.
        /// </summary>
        FMVClips1,
        FMVClips2,                  // 84
        FMVClips3,
        GBCCameraBatteryLow,
        FactoryShopRoomUnlocked,
        NatureHoloShortcut,
        UndeadHoloShortcut,         // 89
        WizardHoloShortcut,
        DredgingRoomUnlocked,
        Part3MetScrybes,
        SpecialDaggerUsed,
        FactoryChestOpened1,        // 94
        FactoryChestOpened2,
        FactoryGooSpotted,
        GBCWorldMapVO,
        GBCDogFoodFound,
        GBCDogFoodPlaced,           // 99
        BombRemoteDiscovered,
        CloverFound,
        CandleArmFound,
        BeeFigurineFound,
        HoloTechTempleSatelliteActivated,   // 104
        /// <summary>
        /// Part3Completed is 105; FullGameCompleted follows at 106.
        /// </summary>
        Part3Completed,
        FullGameCompleted,
        GrimoraReachedTable,
        WolfMentionFilmRoll,
        PhotoDroneSeenInCabin,      // 109
        TalkingAnglerCardDiscovered,
        GBCCloverFound,
        GBCObolFound,
        GBCObolGiven,
        GBCBoneFound,       // 114
        BonelordHoloKeyFound,
        Part3PostScrybeMeeting,
        TalkingBlueMageCardDiscovered,
        Part3BonelordRoomUnlocked,
        LukeVOPart1Vision,      // 119
        LukeVOPart2Grimora,
        LukeVOPart2Bonelord,
        FishHookUnlocked,
        HoloTechAreaUnlocked,
        StartScreenNewGameUsedAgain,        // 124
        Part3MycologistHutUnlocked,
        MycologistHutKeyFound,
        CabinTarotCardFound,
        MycologistsBossDefeated,
        LukeVOPart3File,            // 129
        RingFound,
        ClockSmallCompartmentOpened,
        InternetAccessGranted,
        FactoryGemPedestalAppeared,
        LukeVOPart3CloseWin,    // 134
        LukeVOPart3Yes,
        LukeVOPart3Shit,
        LukeVOPart3Wtf,
        PlayerDeletedArchivistFile,
        FactoryConveyorBeltMoved,       // 139
        FactoryCuckooClockAppeared,
        Part3PurchasedHoloBrush,
        FactoryCuckooClockOpenedLarge,
        FactoryCuckooClockOpenedSmall,
        OurobotCardDiscovered,          // 144
        LukeVONewRunAfterVictory,
        LukeVOLeshyRematch,
        LukeVOSickOfBoss,
        LukeVOMantisGod,
        LukeVOOPCard,       // 149
        MycologistsDefeated,
        Part3MetBonelord,
        Part3PhotoDroneActive,
        GooPlaneGoobertRevealed,
        GooPlaneGoobertComplete,        // 154
        FactoryPrinterScreenMatched,
        FinaleCryptCompleted,
        FinaleCabinCompleted,
        FinaleMagnificusCompleted,
        /// <summary>
        /// The three FactoryWoodcarver entries are 159, 160 and 161.
        /// </summary>
        FactoryWoodcarver1,     // 159
        FactoryWoodcarver2,
        FactoryWoodcarver3,
        ChapterSelectUnlocked,
        MycologistHutKeyShown,
        GBCBonelordRewardsGiven,    // 164
        LukeVOBeatLeshyAgain,
        LukeVODieAlready,
        UhOhSpaghettiOh,
        /// <summary>
        /// Equals 168, the number of members above it, one past the last real value, 167.
        /// </summary>
        NUM_EVENTS
    }
}
