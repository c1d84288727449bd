/*
 * Holds the save state for this mode, reached through the static Data accessor on the current save
 * file. Initialize sets up the lists, temple records, deck and collection that other code reads.
 * It creates the object-state list, the four temple records with their own setup, an empty deck
 * and collection, and copies avatar parts from the current run if there is one. GetTempleData
 * returns the record for a given temple, and the boss count comes from story events rather than a
 * stored field.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;

namespace GBC;

public class SaveData
{
    /// <summary>
    /// One saved value pair for a scene object; ObjectSaveState finds entries by matching both id
    /// and sceneName.
    /// </summary>
    public class ObjectStateData
    {
        public string sceneName;

        public int id;

        public bool boolVal;

        public int intVal;

        public ObjectStateData(int id, string sceneName)
        {
            this.sceneName = sceneName;
            this.id = id;
        }
    }

    public DeckInfo deck;

    public CardCollectionInfo collection;

    public List<string> cardsViewedInCollection;

    public int currency;

    public int packsOpened;

    public int npcAttempts;

    public int fusedCardsIndex;

    public int tentacleIndex;

    /// <summary>
    /// Name of the grid zone GameObject the player last entered; read by OverworldPlayerController
    /// at start.
    /// </summary>
    public string overworldNode;

    public string overworldScene;

    public Vector2 overworldIndoorPosition;

    public LookDirection overworldIndoorLookDirection;

    public List<ObjectStateData> objectStates;

    public CompositeFigurine.FigurineType playerAvatarHead;

    public CompositeFigurine.FigurineType playerAvatarArms;

    public CompositeFigurine.FigurineType playerAvatarBody;

    public UndeadTempleSaveData undeadTemple;

    public NatureTempleSaveData natureTemple;

    public WizardTempleSaveData wizardTemple;

    /// <summary>
    /// Typed as the base class; Initialize assigns a TechTempleSaveData.
    /// </summary>
    public TempleSaveData techTemple;

    public static SaveData Data => SaveManager.SaveFile.gbcData;

    public void Initialize()
    {
        objectStates = new List<ObjectStateData>();
        undeadTemple = new UndeadTempleSaveData();
        natureTemple = new NatureTempleSaveData();
        techTemple = new TechTempleSaveData();
        wizardTemple = new WizardTempleSaveData();
        // Each temple's Initialize runs after construction to create its shop state and
        // temple-specific fields.
        undeadTemple.Initialize();
        natureTemple.Initialize();
        techTemple.Initialize();
        wizardTemple.Initialize();
        overworldIndoorLookDirection = LookDirection.North;
        deck = new DeckInfo();
        collection = new CardCollectionInfo();
        cardsViewedInCollection = new List<string>();
        // Without an active run the avatar fields keep their defaults.
        if (RunState.Run != null)
        {
            playerAvatarHead = RunState.Run.playerAvatarHead;
            playerAvatarArms = RunState.Run.playerAvatarArms;
            playerAvatarBody = RunState.Run.playerAvatarBody;
        }
        overworldScene = "GBC_WorldMap";
    }

    public TempleSaveData GetTempleData(CardTemple temple)
    {
        // Any temple value not listed returns null.
        return temple switch
        {
            CardTemple.Undead => undeadTemple, 
            CardTemple.Nature => natureTemple, 
            CardTemple.Tech => techTemple, 
            CardTemple.Wizard => wizardTemple, 
            _ => null, 
        };
    }

    /// <summary>
    /// Counts the four boss-defeat events separately, giving 0 to 4 in any order of completion.
    /// </summary>
    public int GetNumBossesDefeated()
    {
        int bossesDefeated = 0;
        if (StoryEventsData.EventCompleted(StoryEvent.GBCGrimoraDefeated))
        {
            bossesDefeated++;
        }
        if (StoryEventsData.EventCompleted(StoryEvent.GBCLeshyDefeated))
        {
            bossesDefeated++;
        }
        if (StoryEventsData.EventCompleted(StoryEvent.GBCPoeDefeated))
        {
            bossesDefeated++;
        }
        if (StoryEventsData.EventCompleted(StoryEvent.GBCMagnificusDefeated))
        {
            bossesDefeated++;
        }
        return bossesDefeated;
    }
}
