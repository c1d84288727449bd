/*
 * Builds a boss table with a first-person rig, a finale sequencer and a finale deck trial. The
 * player then walks north through a one-column navigation grid whose zones call the finale's steps
 * on entry. Three steps reach the table, where two trial rounds are played; the test then checks
 * which major boons were added. It walks on to see the giant head shown, and two more steps end in
 * the cabin scene with the boss battle flag set. The fields keep the objects that the build
 * callback creates and the later steps need.
 */
using System.Collections.Generic;
using DiskCardGame;
using Tests.Battle;
using Tests.Bosses;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Run
{
    /// <summary>
    /// The Part 1 finale outside the cabin: a path of five zones north to the door (clearing, before
    /// the table, the table, on to the cabin, the door), whose events call the finale's steps; the
    /// giant arm's table holds the finale deck trial.
    /// </summary>
    public class FinaleTests : EngineTest
    {
        private readonly ITestOutputHelper output;
        private Part1FinaleSceneSequencer finale;
        private FirstPersonController player;
        private Transform trialCards;
        private GameObject head;

        public FinaleTests(ITestOutputHelper output)
        {
            this.output = output;
            MapTravelTests.StartPostTutorialRun();
            BattleScene.SetDeck("Wolf", "Wolf", "Wolf");
        }

        private static NavigationZone3D Zone(string name, NavigationGrid grid, int y, System.Action onEnter)
        {
            // Each zone sits 10 units further along negative z per row, so row 0, the door, is at
            // z 0 and row 4, the clearing, is at z -40.
            NavigationZone3D zone = BattleScene.Obj(name, null, new Vector3(0f, 0f, -10f * y)).AddComponent<NavigationZone3D>();
            // triggerOnEnter makes each zone call its finale step as soon as the player enters it.
            zone.events.Add(new NavigationEvent { triggerOnEnter = true, eventToTrigger = onEnter });
            // A negative row leaves the zone out of the grid; the past-table zone is built this
            // way, and the finale is given row 2 as its index separately.
            if (y >= 0)
            {
                grid.zones[0, y] = zone;
            }
            return zone;
        }

        private void Build(DeckTrialSequencer.Trial.Type type, int threshold)
        {
            BossTable.Build(t =>
            {
                t.Scene.BuildFirstPersonRig();
                TableScene.EnsureScreenColor();
                TableScene.BuildRuleBook();
                // The controller is looked up only after BuildFirstPersonRig has created it.
                player = Object.FindObjectOfType<FirstPersonController>();
                player.enabled = true;
                GameObject obj = BattleScene.Obj("Finale");
                FinaleDeckTrialSequencer trial = BattleScene.Child<FinaleDeckTrialSequencer>("DeckTrial", obj.transform);
                TableScene.Set(trial, "deckPile", BattleScene.MakePile("DeckPile", trial.transform, new Vector3(4f, 0f, -1f)));
                TableScene.Set(trial, "selectableCardPrefab", TableScene.SelectableCardTemplate());
                trialCards = BattleScene.Obj("TrialCards", trial.transform).transform;
                TableScene.Set(trial, "trialCardsAnchor", trialCards);
                TableScene.Set(trial, "drawnCardsAnchor", BattleScene.Obj("Drawn", trial.transform, new Vector3(0f, 0f, -2f)).transform);
                TableScene.Set(trial, "selectedTrialMarker", BattleScene.Obj("Selected", trial.transform).transform);
                // Each round takes its three trials out of the list, so the scene holds six.
                List<DeckTrialSequencer.Trial> trials = new List<DeckTrialSequencer.Trial>();
                for (int i = 0; i < 6; i++)
                {
                    trials.Add(new DeckTrialSequencer.Trial { type = type, threshold = threshold, cardTexture = new Texture2D() });
                }
                TableScene.Set(trial, "trials", trials);

                // The finale must exist before the zones are made, because each zone's event is a
                // delegate bound to it, and binding to a null finale would throw.
                finale = obj.AddComponent<Part1FinaleSceneSequencer>();
                TableScene.Set(finale, "deckTrialSequencer", trial);
                foreach (string light in new[] { "cabinLight", "caveLight", "firstPersonLight" })
                {
                    TableScene.Set(finale, light, BattleScene.Child<Light>(light, obj.transform));
                }
                TableScene.Set(finale, "cabinDoorLights", BattleScene.Obj("DoorLights", obj.transform));
                TableScene.Set(finale, "moonAnim", BattleScene.Child<Animator>("Moon", obj.transform));
                TableScene.Set(finale, "fireflyParticles", BattleScene.Child<ParticleSystem>("Fireflies", obj.transform));
                TableScene.Set(finale, "rockArch", BattleScene.Child<Animator>("RockArch", obj.transform).gameObject);
                GameObject arm = BattleScene.Obj("GiantArm", obj.transform);
                BattleScene.Child<Animator>("Model", arm.transform);
                TableScene.Set(finale, "giantArm", arm);
                TableScene.Set(finale, "lightOverTableMarker", BattleScene.Obj("OverTable", obj.transform).transform);
                head = BattleScene.Obj("GiantHead", obj.transform);
                // The head starts inactive, so the later activeSelf check shows that the walk past
                // the table turned it on.
                head.SetActive(false);
                TableScene.Set(finale, "giantHead", head);

                NavigationGrid grid = BattleScene.Obj("NavigationGrid").AddComponent<NavigationGrid>();
                // One column and five rows: row 0 is the door and row 4 the clearing where the
                // player starts.
                grid.zones = new NavigationZone[1, 5];
                Set(player, "currentZone", Zone("Clearing", grid, 4, finale.DropRockArch));
                TableScene.Set(finale, "preTableZone", Zone("BeforeTable", grid, 3, finale.ShowArm));
                TableScene.Set(finale, "tableZone", Zone("Table", grid, 2, finale.ApproachTable));
                TableScene.Set(finale, "postTableZone", Zone("PastTable", grid, -1, finale.ShowHead));
                TableScene.Set(finale, "postTableZoneIndex", 2);
                Zone("ToCabin", grid, 1, finale.ApproachCabin);
                Zone("Door", grid, 0, finale.StartTransition);
            });
            EngineHost.RunSeconds(4f);
        }

        private void Walk()
        {
            // Each Walk is one up-arrow tap followed by three seconds of engine time.
            Input.TapKey(KeyCode.UpArrow);
            EngineHost.RunSeconds(3f);
        }

        /// <summary>
        /// Takes the middle trial, then the first reward offered (if any).
        /// </summary>
        private void RunTrialRound()
        {
            TableScene.RunClickingThrough(() => TableScene.EnabledCards(trialCards).Count == 3);
            SelectableCard trial = TableScene.EnabledCards(trialCards)[1];
            // The middle trial is pressed repeatedly until it becomes disabled, which marks it as
            // taken.
            TableScene.RunClickingThrough(() => { Press(trial); return !trial.Enabled; }, 600);
            // The round either shows rewards with card info or ends without them, which the test
            // sees as the look lock being released.
            TableScene.RunClickingThrough(() => TableScene.EnabledCards(trialCards).Exists(c => c.Info != null) || !player.LookLocked, 3000);
            List<SelectableCard> rewards = TableScene.EnabledCards(trialCards).FindAll(c => c.Info != null);
            int boons = RunState.Run.playerDeck.Boons.Count;
            if (rewards.Count > 0)
            {
                // The first reward is pressed until the deck's boon count rises above the count
                // recorded before the press.
                TableScene.RunClickingThrough(() => { Press(rewards[0]); return RunState.Run.playerDeck.Boons.Count > boons; }, 600);
            }
        }

        private static void Press(Component target)
        {
            // A click is simulated by pointing the fake pointer ray at the target's collider for a
            // frame, tapping the mouse button, and then clearing the hit so later frames point at
            // nothing.
            Physics.PointerHit = target.GetComponent<Collider>();
            EngineHost.RunFrame();
            Input.TapKey(KeyCode.Mouse0);
            EngineHost.RunFrames(3);
            Physics.PointerHit = null;
        }

        /// <summary>
        /// Two trial rounds, each passed one giving a new major boon (the ring trial passes by
        /// itself once the ring is found; the wolves hold none).
        /// </summary>
        [Theory]
        [InlineData(DeckTrialSequencer.Trial.Type.Power, false, 2)]
        [InlineData(DeckTrialSequencer.Trial.Type.The_Ring, true, 2)]
        [InlineData(DeckTrialSequencer.Trial.Type.The_Ring, false, 0)]
        public void TheArmsTrialGivesMajorBoonsThenTheHeadRisesAndTheDoorLeadsToLeshysBattle(DeckTrialSequencer.Trial.Type type, bool ringFound, int boonsGained)
        {
            // Wolves pass a Power trial at threshold 1; the ring trial gives boons only when the
            // ring has been found.
            if (ringFound)
            {
                StoryEventsData.SetEventCompleted(StoryEvent.RingFound);
            }
            Build(type, 1);
            Walk();
            Walk();
            // The three walks take the player from the clearing, past the arm, to the table.
            Walk();
            RunTrialRound();
            RunTrialRound();
            TableScene.RunClickingThrough(() => !player.MoveLocked, 3000);
            foreach (var e in EngineHost.Errors) output.WriteLine(e.ToString());

            List<BoonData.Type> boons = RunState.Run.playerDeck.Boons.ConvertAll(b => b.type);
            Assert.Equal(boonsGained, boons.Count);
            // Counting distinct types proves that no boon was given twice.
            Assert.Equal(boonsGained, new HashSet<BoonData.Type>(boons).Count);
            // Only major boons are expected, so the minor starting-bones boon must not appear.
            Assert.DoesNotContain(BoonData.Type.MinorStartingBones, boons);

            Walk();
            TableScene.RunClickingThrough(() => !player.MoveLocked, 3000);
            Assert.True(head.activeSelf);
            Walk();
            Walk();
            EngineHost.RunSeconds(5f);
            // The door zone starts the transition that loads the cabin scene.
            Assert.Equal("Part1_Cabin", SceneManager.GetActiveScene().name);
            Assert.True(RunState.Run.leshyBossBattle);
            AssertNoEngineErrors();
        }
    }
}
