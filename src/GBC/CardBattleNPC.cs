using System.Collections;
using DiskCardGame;
using UnityEngine;
using UnityEngine.Events;

namespace GBC
{
    /// <summary>
    /// A figure in the pixel world who challenges the player. After its dialogue, or when a
    /// script calls TryStartEncounter, the battle scene is loaded and the card battle played; the
    /// pixel world is loaded again once it ends. A win is kept in the ObjectSaveState on the same
    /// object, and on the next load the NPC plays its defeat reaction and raises onDefeated once.
    /// </summary>
    public class CardBattleNPC : DialogueNPC
    {
        private const string BATTLE_SCENE = "GBC_CardBattle";

        /// <summary>
        /// Kept in the save record's intVal between the won battle and the defeat reaction.
        /// </summary>
        private const int DEFEAT_PENDING = 1;

        [Header("Card Battle")]
        [SerializeField]
        private Opponent.Type opponentType;

        [SerializeField]
        private EncounterBlueprintData blueprint;

        [SerializeField]
        private int difficulty;

        [SerializeField]
        private string specialBattleId;

        [SerializeField]
        private Sprite npcCardSprite;

        [SerializeField]
        private PixelBoardSpriteSetter.BoardTheme boardTheme;

        /// <summary>
        /// Set on a temple's boss: winning completes the temple's boss story event, and the defeat
        /// reaction shows the temple's beam where the scene has a ShowBossDefeatedSequencer.
        /// </summary>
        [SerializeField]
        private bool templeBoss;

        [SerializeField]
        private CardTemple temple;

        [SerializeField]
        private UnityEvent onDefeated = new UnityEvent();

        public bool Defeated
        {
            get
            {
                return this.State.boolVal;
            }
        }

        /// <summary>
        /// True from the start of an encounter until the scene changes, and while the defeat
        /// reaction plays.
        /// </summary>
        public bool RunningSequence { get; private set; }

        private SaveData.ObjectStateData State
        {
            get
            {
                return base.GetComponent<ObjectSaveState>().State;
            }
        }

        protected override void OnEnable()
        {
            ObjectSaveState saveState = base.GetComponent<ObjectSaveState>();
            if (saveState != null && saveState.State.intVal == DEFEAT_PENDING)
            {
                this.State.intVal = 0;
                this.RunningSequence = true;
                base.StartCoroutine(this.DefeatedSequence());
            }
        }

        /// <summary>
        /// Does nothing while this NPC or any other battle is already under way.
        /// </summary>
        public void TryStartEncounter()
        {
            if (!this.RunningSequence && !GBCEncounterManager.Instance.EncounterOccurring)
            {
                this.RunningSequence = true;
                GBCEncounterManager.Instance.EncounterOccurring = true;
                // Run on the manager, which outlives the scene change into the battle.
                GBCEncounterManager.Instance.StartCoroutine(this.EncounterSequence());
            }
        }

        protected override IEnumerator PostDialogueSequence()
        {
            this.TryStartEncounter();
            yield return new WaitWhile(() => this.RunningSequence);
        }

        protected virtual IEnumerator OnPreCombat()
        {
            yield break;
        }

        protected virtual IEnumerator OnNPCDefeated()
        {
            yield break;
        }

        private IEnumerator EncounterSequence()
        {
            GBCEncounterManager manager = GBCEncounterManager.Instance;
            SaveData.Data.npcAttempts++;
            Singleton<PlayerMovementController>.Instance.SetEnabled(false);
            yield return this.OnPreCombat();
            AudioSource loopSource = AudioController.Instance.BaseLoopSource;
            manager.PreBattleBGMTimeNormalized = (loopSource.clip != null && loopSource.clip.length > 0f) ? (loopSource.time / loopSource.clip.length) : 0f;
            yield return Singleton<CameraEffects>.Instance.NPCTransitionOut(this.npcCardSprite, base.transform.position);
            // Everything needed after the scene change is read now, while this object exists.
            SaveData.ObjectStateData state = this.State;
            EncounterData encounterData = this.BuildEncounter();
            string battleId = this.specialBattleId;
            PixelBoardSpriteSetter.BoardTheme theme = this.boardTheme;
            DialogueSpeaker.Params speakerParams = this.speaker != null ? this.speaker.GetParams() : null;
            StoryEvent bossEvent = this.templeBoss ? BossDefeatedEvent(this.temple) : StoryEvent.NUM_EVENTS;
            SaveData.Data.overworldScene = SceneLoader.ActiveSceneName;
            SceneLoader.Load(BATTLE_SCENE);
            yield return null;
            if (Singleton<PixelBoardSpriteSetter>.Instance != null)
            {
                Singleton<PixelBoardSpriteSetter>.Instance.SetSpritesForTheme(theme);
            }
            Singleton<TurnManager>.Instance.StartGame(encounterData, battleId);
            // The opponent speaks with this NPC's voice and portrait.
            if (speakerParams != null && Singleton<TurnManager>.Instance.Opponent is PixelOpponent)
            {
                (Singleton<TurnManager>.Instance.Opponent as PixelOpponent).InitializeDialogueSpeaker(speakerParams);
            }
            // A battle may load another scene itself when it ends, which removes the turn manager.
            yield return new WaitUntil(() => Singleton<TurnManager>.Instance == null || Singleton<TurnManager>.Instance.GameEnded);
            if (Singleton<TurnManager>.Instance != null)
            {
                if (Singleton<TurnManager>.Instance.PlayerWon)
                {
                    state.boolVal = true;
                    state.intVal = DEFEAT_PENDING;
                    if (bossEvent != StoryEvent.NUM_EVENTS)
                    {
                        StoryEventsData.SetEventCompleted(bossEvent, false, true);
                    }
                }
                SceneLoader.Load(SaveData.Data.overworldScene);
                yield return null;
            }
            manager.EncounterOccurring = false;
        }

        private EncounterData BuildEncounter()
        {
            EncounterData encounterData = new EncounterData();
            encounterData.opponentType = this.opponentType;
            encounterData.Blueprint = this.blueprint;
            encounterData.Difficulty = this.difficulty;
            if (this.blueprint != null)
            {
                encounterData.opponentTurnPlan = EncounterBuilder.BuildOpponentTurnPlan(this.blueprint, this.difficulty, false);
            }
            return encounterData;
        }

        private IEnumerator DefeatedSequence()
        {
            // One frame lets the rest of the loaded scene set itself up first.
            yield return null;
            yield return this.OnNPCDefeated();
            this.onDefeated.Invoke();
            if (this.templeBoss && Singleton<ShowBossDefeatedSequencer>.Instance != null)
            {
                yield return Singleton<ShowBossDefeatedSequencer>.Instance.ShowBossDefeated(this.temple);
            }
            this.RunningSequence = false;
        }

        private static StoryEvent BossDefeatedEvent(CardTemple temple)
        {
            switch (temple)
            {
                case CardTemple.Undead:
                    return StoryEvent.GBCGrimoraDefeated;
                case CardTemple.Tech:
                    return StoryEvent.GBCPoeDefeated;
                case CardTemple.Wizard:
                    return StoryEvent.GBCMagnificusDefeated;
                default:
                    return StoryEvent.GBCLeshyDefeated;
            }
        }
    }
}
