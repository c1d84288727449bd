/*
 * Tests first-person movement and interaction in the cabin: found cards, holdable items, shelves,
 * zoom spots, rooms and the keys that turn and walk the player between navigation zones. Each test
 * builds the cabin through Cabin.Build, enters first person, then uses Cabin.Press, Cabin.Click
 * and Cabin.Hover as input while EngineHost advances time. Assertions read the player's move and
 * look locks, current zone and facing, the held item, the deck and story events. The Room helper
 * adds NavigationRoom3D components so one test can watch objects switch as rooms change.
 */
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using Tests.Battle;
using Tests.Run;
using UnityEngine;
using Xunit;
using static Tests.Pixel.SceneWiring;

namespace Tests.Explore
{
    public class WalkTests : EngineTest
    {
        [Fact]
        public void AFoundTalkingCardComesCloseIsReadAndJoinsTheDeck()
        {
            DiscoverableCardInteractable card = null;
            Cabin c = Cabin.Build(b =>
            {
                card = Cabin.Add<DiscoverableTalkingCardInteractable>("CageCard", b.Seat);
                // A selectable Wolf card is parented under the interactable so that there is a
                // visible card to bring to the camera.
                Tests.Battle.BattleScene.MakeSelectableCard("Wolf").transform.SetParent(card.transform);
                Set(card, "storyEvent", StoryEvent.CageCardDiscovered);
                Set(card, "onDiscoverText", "A card lies in the cage.");
                Set(card, "cardsToUnlock", new List<CardInfo> { CardLoader.GetCardByName("Wolf") });
                // rigDraws reuses the cardsToUnlock list, so the unlocked Wolf is also expected in
                // the save file's rigged draws.
                Set(card, "rigDraws", Get<List<CardInfo>>(card, "cardsToUnlock"));
            }).EnterFirstPerson();
            // The deck size is read before the click so the single added card can be checked.
            int deckSize = RunState.Run.playerDeck.Cards.Count;

            Cabin.Click(card);
            // While the card is being discovered, moving, looking and the interaction cursor are
            // all locked.
            Assert.True(card.Discovering && c.Player.MoveLocked && c.Player.LookLocked && InteractionCursor.Instance.InteractionDisabled);
            // The card is reparented under the camera parent to bring it close, and the story
            // event is recorded at once.
            Assert.True(card.transform.parent == ViewManager.Instance.CameraParent && Cabin.Done(StoryEvent.CageCardDiscovered));
            Assert.True(RunState.Run.playerDeck.Cards.Count == deckSize + 1 && SaveManager.SaveFile.RiggedDraws.Contains("Wolf"));
            EngineHost.RunSeconds(1.5f);
            // The discovery text shows in upper case after 1.5 seconds.
            Assert.Equal("A CARD LIES IN THE CAGE.", Cabin.Line);

            // Clicks through the dialogue until the card object is destroyed, which Unity's null
            // comparison reports as null.
            TableScene.RunClickingThrough(() => card == null);
            Assert.False(c.Player.MoveLocked || c.Player.LookLocked || InteractionCursor.Instance.InteractionDisabled);
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheWolfStatueOnlyJittersUntilTheCageIsBrokenThenItsSlotFreesTheDagger()
        {
            HoldableWolfStatue statue = null;
            WolfStatueSlotInteractable slot = null;
            DiscoverableDaggerInteractable dagger = null;
            Cabin c = Cabin.Build(b =>
            {
                statue = Cabin.ShelfItem<HoldableWolfStatue>("WolfStatue", b.Seat, LookDirection.North);
                slot = Cabin.Add<WolfStatueSlotInteractable>("StatueSlot", b.Seat);
                dagger = Cabin.Add<DiscoverableDaggerInteractable>("Dagger", b.Seat);
                Set(slot, "wolfStatue", statue);
                Set(slot, "dagger", dagger);
                Wire(slot);
            }).EnterFirstPerson();

            // Before WolfCageBroken a click does not pick the statue up; it only nudges it off its
            // rest position.
            Cabin.Click(statue);
            Assert.True(c.Player.ItemHolder.Holdable == null && statue.transform.localPosition != Vector3.zero);
            EngineHost.RunSeconds(0.2f);
            // Within 0.2 seconds the jitter has settled back to the rest position.
            Assert.Equal(Vector3.zero, statue.transform.localPosition);

            StoryEventsData.SetEventCompleted(StoryEvent.WolfCageBroken);
            Cabin.Click(statue);
            Assert.Equal(statue, c.Player.ItemHolder.Holdable);
            // While the statue is held, the dagger shows CannotGrab.
            Assert.Equal(CursorType.CannotGrab, Cabin.Hover(dagger));
            Cabin.Click(slot);
            // Placing the statue records WolfStatuePlaced and starts the pulleys' unlock state.
            Assert.True(Cabin.Done(StoryEvent.WolfStatuePlaced) && Get<Animator>(slot, "pulleysAnim").CurrentStateName == "unlock");
            EngineHost.RunSeconds(2f);
            // The dagger is still locked at 2 seconds, and by 2.6 seconds it is grabbable and the
            // statue object has been destroyed.
            Assert.False(dagger.Grabbable);
            EngineHost.RunSeconds(0.6f);
            Assert.True(statue == null && dagger.Grabbable);
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheGooBottleIntroducesItselfThenSpeaksOfTheLatestStepOnceThenRepeatsItsDefault()
        {
            GooBottleDialogueInteractable bottle = null;
            Cabin.Build(b => bottle = Wire(Cabin.Add<GooBottleDialogueInteractable>("GooBottle", b.Seat))).EnterFirstPerson();

            Assert.Equal(CursorType.Point, Cabin.Hover(bottle));
            // The expected line for each click, in order. The intro plays first, then the default
            // line. Once WolfCageBroken is set, the next click plays GooCageBroken and the click
            // after it returns to GooDefault.
            foreach (string line in new[] { "GooIntro", "GooDefault", "GooCageBroken", "GooDefault" })
            {
                if (line == "GooCageBroken")
                {
                    StoryEventsData.SetEventCompleted(StoryEvent.WolfCageBroken);
                }
                // The repeat count before the click; each click must add exactly one play of the
                // expected line.
                int played = DialogueEventsData.GetEventRepeatCount(line);
                Cabin.Click(bottle);
                Assert.True(Get<Animator>(bottle, "bottleAnim").GetBool("speaking"));
                // Runs frames, clicking through the text, until no dialogue event is playing.
                TableScene.RunClickingThrough(() => !TextDisplayer.Instance.PlayingEvent);
                Assert.Equal(played + 1, DialogueEventsData.GetEventRepeatCount(line));
            }
            // The speaking flag is cleared once the last line ends.
            Assert.False(Get<Animator>(bottle, "bottleAnim").GetBool("speaking"));
            AssertNoEngineErrors();
        }

        [Fact]
        public void AShelfItemIsPickedUpCarriedAndPlacedBack()
        {
            HoldableInteractable key = null;
            Cabin c = Cabin.Build(b => key = Cabin.ShelfItem<HoldableInteractable>("Key", b.Seat, LookDirection.East)).EnterFirstPerson();
            // ShelfItem places the item under a ShelfInteractable, so the shelf is found through
            // the key's parent.
            ShelfInteractable shelf = key.transform.parent.GetComponent<ShelfInteractable>();
            Assert.Equal(key, shelf.CurrentHoldable);
            // Turning east faces the shelf, where the key shows the Pickup cursor.
            Cabin.Press(KeyCode.RightArrow);
            Assert.Equal(CursorType.Pickup, Cabin.Hover(key));
            Cabin.Click(key);
            Assert.True(c.Player.ItemHolder.Holdable == key && key.transform.parent.name == "HeldItem");
            // The emptied shelf stays enabled so the key can be placed back on it.
            Assert.True(shelf.CurrentHoldable == null && shelf.Enabled);

            Assert.Equal(CursorType.Place, Cabin.Hover(shelf));
            Cabin.Click(shelf);
            Assert.True(c.Player.ItemHolder.Holdable == null && key.transform.parent == shelf.transform);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Each reward is picked up from an east-facing shelf and carried back to the table, which
        /// is expected to consume it and record its found event.
        /// </summary>
        [Theory]
        [InlineData(typeof(HoldableBeeFigurine), StoryEvent.BeeFigurineFound)]
        [InlineData(typeof(HoldableCandleArm), StoryEvent.CandleArmFound)]
        [InlineData(typeof(HoldableCloverPot), StoryEvent.CloverFound)]
        public void APaintingRewardCarriedToTheTableIsRedeemed(System.Type type, StoryEvent found)
        {
            HoldableInteractable reward = null;
            // ShelfItem is generic, so reflection builds ShelfItem for each reward type in turn.
            Cabin c = Cabin.Build(b => reward = (HoldableInteractable)typeof(Cabin).GetMethod("ShelfItem").MakeGenericMethod(type)
                .Invoke(null, new object[] { "Reward", b.Seat, LookDirection.East })).EnterFirstPerson();
            int lives = RunState.Run.playerLives;

            Cabin.Press(KeyCode.RightArrow);
            Cabin.Click(reward);
            c.ReturnToTable();

            Assert.True(Cabin.Done(found) && reward == null && c.Player.ItemHolder.Holdable == null);
            // Only the candle arm raises max lives to 3 and adds one current life; the bee
            // figurine and the clover leave max lives at 2 and current lives unchanged.
            Assert.Equal(found == StoryEvent.CandleArmFound ? 3 : 2, RunState.Run.maxPlayerLives);
            Assert.Equal(found == StoryEvent.CandleArmFound ? lives + 1 : lives, RunState.Run.playerLives);
            AssertNoEngineErrors();
        }
    

        [Fact]
        public void LookingDownFromTheMapStandsThePlayerUpAndTheKeysTurnAndWalk()
        {
            Cabin c = Cabin.Build().EnterFirstPerson();
            // With no setup, entering first person puts the player at (0, 9.5, 0).
            Assert.True(c.Player.enabled && c.Player.transform.position == new Vector3(0f, 9.5f, 0f));

            Cabin.Press(KeyCode.RightArrow);
            // RightArrow faces east, a yaw of 90 degrees, checked to within 0.1 degree.
            Assert.True(c.Player.LookDirection == LookDirection.East && Mathf.Abs(90f - c.Player.transform.eulerAngles.y) < 0.1f);
            // UpArrow walks in the facing direction, east, into the hall.
            Cabin.Press(KeyCode.UpArrow);
            Assert.Equal(c.Hall, c.Player.CurrentZone);
            // A steps to the left of the facing; facing east that is north, and the test expects
            // the corner at (10, 9.5, 10).
            Cabin.Press(KeyCode.A);
            Assert.Equal(c.Corner, c.Player.CurrentZone);
            Assert.Equal(new Vector3(10f, 9.5f, 10f), c.Player.transform.position);
            AssertNoEngineErrors();
        }

        [Fact]
        public void RoomsFlickerOnAsTheyAreEnteredAndZoneObjectsAndEventsFollowThePlayer()
        {
            GameObject[] shown = null;
            Cabin c = Cabin.Build(b =>
            {
                // Four objects whose activity is read as a T or F string in this order.
                shown = new[] { "SeatLamp", "HallLamp", "HallCurtain", "CornerRug" }.Select(n => BattleScene.Obj(n)).ToArray();
                // The seat room shows SeatLamp, and it is the starting room because it has nothing
                // to hide.
                Room(b.Seat, shown[0], null, b.Seat);
                // The hall room covers the hall and the corner, showing HallLamp and hiding
                // HallCurtain when entered.
                Room(b.Hall, shown[1], shown[2], b.Hall, b.Corner);
                // The rug is shown only while the player is in the corner zone.
                SetActiveInNavZones rug = Cabin.Add<SetActiveInNavZones>("Rug", b.Corner);
                Set(rug, "activeObject", shown[3]);
                Set(rug, "navigationZones", new List<NavigationZone> { b.Corner });
                // Entering the corner forces the facing to west; the event's own action does
                // nothing.
                b.Corner.events.Add(new NavigationEvent { triggerOnEnter = true, forceLookInDirection = true, direction = LookDirection.West, eventToTrigger = () => { } });
            }).EnterFirstPerson();
            System.Func<string> lit = () => string.Concat(shown.Select(o => o.activeSelf ? "T" : "F"));
            // TFTF at start: SeatLamp on, HallLamp off, HallCurtain still shown, CornerRug off.
            Assert.Equal("TFTF", lit());
            Cabin.Press(KeyCode.D);
            // Just after entering the hall, the lamp and the curtain differ, partway through the
            // flicker.
            Assert.NotEqual(shown[1].activeSelf, shown[2].activeSelf);
            EngineHost.RunSeconds(1f);
            // After a second the switch is complete: the seat lamp and curtain are off and the
            // hall lamp is on.
            Assert.Equal("FTFF", lit());
            // Walking into the corner stays in the hall room, turns the player west and shows the
            // rug.
            Cabin.Press(KeyCode.W);
            Assert.Equal(LookDirection.West, c.Player.LookDirection);
            Assert.Equal("FTFT", lit());
            // Facing west, A steps south, back into the hall, which hides the rug again.
            Cabin.Press(KeyCode.A);
            Assert.Equal("FTFF", lit());
            AssertNoEngineErrors();
        }

        // A room over the zones given; one without objects to hide is the room the player starts in.
        private static void Room(NavigationZone3D at, GameObject active, GameObject inactive, params NavigationZone3D[] zones)
        {
            // The room component lives on the first zone's object.
            NavigationRoom3D room = at.gameObject.AddComponent<NavigationRoom3D>();
            room.zones = zones.ToList();
            Set(room, "initialRoom", inactive == null);
            Set(room, "objectsActive", new List<GameObject> { active });
            // FindAll drops a null inactive object, so the starting room gets an empty hide list.
            Set(room, "objectsInactive", new List<GameObject> { inactive }.FindAll(o => o != null));
        }

        [Fact]
        public void ZoomingTakesTheCameraToTheMarkerAndALookKeyLeavesAndTurns()
        {
            ZoomInteractable zoom = null;
            MainInputInteractable drawer = null;
            Cabin c = Cabin.Build(b =>
            {
                zoom = Cabin.Add<ZoomInteractable>("Desk", b.Seat);
                // The zoom target position that the camera parent must reach.
                zoom.transform.position = new Vector3(3f, 4f, 5f);
                drawer = Cabin.Add<MainInputInteractable>("Drawer", b.Seat, parent: zoom.transform);
                Set(zoom, "enableWhenZoomed", new List<MainInputInteractable> { drawer });
                Wire(zoom);
            }).EnterFirstPerson();
            // The drawer starts disabled so that zooming visibly enables it.
            drawer.SetEnabled(false);

            Assert.Equal(CursorType.Zoom, Cabin.Hover(zoom));
            Cabin.Click(zoom);
            // 0.3 seconds lets the camera move finish.
            EngineHost.RunSeconds(0.3f);
            // While zoomed, the player is locked, the drawer is enabled and the zoom spot itself
            // is disabled.
            Assert.True(zoom.Zoomed && c.Player.MoveLocked && c.Player.LookLocked && drawer.Enabled && !zoom.Enabled);
            Assert.Equal(new Vector3(3f, 4f, 5f), ViewManager.Instance.CameraParent.position);

            // A look key leaves the zoom: the locks clear, the drawer is disabled again and the
            // player turns west.
            Cabin.Press(KeyCode.LeftArrow);
            Assert.False(zoom.Zoomed || c.Player.MoveLocked || c.Player.LookLocked || drawer.Enabled || c.Player.LookDirection != LookDirection.West);
            // The camera parent returns to the first-person view position.
            Assert.Equal(ViewManager.GetViewInfo(View.FirstPerson).camPosition, ViewManager.Instance.CameraParent.localPosition);
            AssertNoEngineErrors();
        }
    
    }
}
