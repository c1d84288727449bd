/*
 * Tests P03's face switching, the canvas face editor, the currency display and counter, the
 * new-game save, bounty tiers, respawn resets, floating labels, line segments and world-data
 * coordinate lookups. Tests that need the whole table call LoadPart3Scene first. The others build
 * one component with Make, inject its serialized fields with Set inside the setup callback, and
 * advance time with EngineHost. Assertions read private fields back with Get. Several tests put
 * values into Part3SaveData.Data before the scene or component runs, because the code under test
 * reads the save rather than taking arguments.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Holo
{
    public class P03AndSaveTests : HoloTest
    {
        /// <summary>
        /// Covers the default face and two others, so the check below is not only passing for the
        /// face shown at load.
        /// </summary>
        [Theory]
        [InlineData(P03AnimationController.Face.Default)]
        [InlineData(P03AnimationController.Face.Currency)]
        [InlineData(P03AnimationController.Face.Laser2)]
        public void EachFaceShowsOnlyTheFaceObjectAtItsIndex(P03AnimationController.Face face)
        {
            LoadPart3Scene();

            GameObject shown = P03.SwitchToFace(face);

            Assert.Equal(face, P03.CurrentFace);
            Assert.Equal(face.ToString(), shown.name);
            foreach (Transform faceObj in FaceObjects.transform)
            {
                // A child counts as shown when it is active and not named Static, so a Static
                // child may stay active under any face. Exactly the object returned by
                // SwitchToFace must pass that test, and every other face object must fail it.
                Assert.Equal(faceObj == shown.transform, faceObj.gameObject.activeSelf && faceObj.name != "Static");
            }
        }

        [Fact]
        public void TheCanvasFaceStartsBlankAndItsEyesAndMouthWrapAroundTheirSprites()
        {
            // Two sprites of each eye kind make the eye wrap visible: decrementing from index 0
            // lands on open[1], and incrementing from 1 wraps back to open[0].
            List<Sprite> open = new List<Sprite> { new Sprite(), new Sprite() };
            List<Sprite> closed = new List<Sprite> { new Sprite(), new Sprite() };
            List<Sprite> mouths = new List<Sprite> { new Sprite(), new Sprite(), new Sprite() };
            P03CanvasFace face = Make<P03CanvasFace>("CanvasFace", f =>
            {
                Set(f, "eyes", Child(f.gameObject, "Eyes").AddComponent<SpriteRenderer>());
                Set(f, "mouth", Child(f.gameObject, "Mouth").AddComponent<SpriteRenderer>());
                // The blink animation sits on the same Eyes object as the eye renderer, which is
                // how GetComponentInChildren finds it at the blink-frame check.
                Set(f, "blinkAnim", f.transform.Find("Eyes").gameObject.AddComponent<AnimatingSprite>());
                Set(f, "eyeOpenSprites", open);
                Set(f, "eyeClosedSprites", closed);
                Set(f, "mouthSprites", mouths);
            });
            // After one frame the component has started, yet the eyes still show no sprite, so the
            // face begins blank rather than on index 0.
            EngineHost.RunFrame();
            SpriteRenderer eyes = Get<SpriteRenderer>(face, "eyes");
            SpriteRenderer mouth = Get<SpriteRenderer>(face, "mouth");
            Assert.Null(eyes.sprite);
            // The saved canvas face is not valid on a blank face; the final assert shows it turns
            // valid once the eyes and mouth have been changed.
            Assert.False(Part3SaveData.Data.ValidCanvasBossFace);

            face.DecrementEyes();
            face.IncrementMouth();
            Assert.Same(open[1], eyes.sprite);
            // The blink's second frame follows the eye index, giving the closed sprite that pairs
            // with the open sprite now shown.
            Assert.Same(closed[1], face.GetComponentInChildren<AnimatingSprite>().blinkFrames[1]);
            face.IncrementEyes();
            face.DecrementMouth();

            Assert.Same(open[0], eyes.sprite);
            Assert.Same(mouths[2], mouth.sprite);
            Assert.True(Part3SaveData.Data.ValidCanvasBossFace);
        }

        [Fact]
        public void TheCurrencyFaceCountsFromTheSavedAmountToTheNewOne()
        {
            // The currency is set before the scene loads, so the counter starts from the saved 10.
            Part3SaveData.Data.currency = 10;
            LoadPart3Scene();
            TextMeshPro amount = FaceObjects.transform.Find("Currency/Amount").GetComponent<TextMeshPro>();

            // ShowChangeCurrency runs as a coroutine, so time has to be advanced. At 0.3 s the
            // display still reads the old amount, and by 1.8 s it reads 10 + 3 = 13.
            P03.StartCoroutine(P03.ShowChangeCurrency(3, true));
            EngineHost.RunSeconds(0.3f);
            Assert.Equal("$10", amount.text);
            EngineHost.RunSeconds(1.5f);

            Assert.Equal("$13", amount.text);
            // Only the display counts up; the saved currency stays at 10.
            Assert.Equal(10, Part3SaveData.Data.currency);
            // The view lock is released once the counting sequence ends.
            Assert.Equal(ViewLockState.Unlocked, Views.Controller.LockState);
        }

        [Fact]
        public void ANewGameStartsWithFourBotsAtTheStartingAreaWithOneLife()
        {
            SaveManager.CreateNewSaveFile();

            List<string> deck = Part3SaveData.Data.deck.Cards.ConvertAll(c => c.name);
            Assert.Equal(new List<string> { "BatteryBot", "Shieldbot", "Sniper", "CloserBot" }, deck);
            Assert.Equal("StartingArea", Part3SaveData.Data.playerPos.worldId);
            // The checkpoint is compared as an [x, y] grid pair, here (2, 0).
            Assert.Equal(new[] { 2, 0 }, new[] { Part3SaveData.Data.checkpointPos.gridX, Part3SaveData.Data.checkpointPos.gridY });
            Assert.Equal(1, Part3SaveData.Data.playerLives);
            Assert.Contains("StartingArea", Part3SaveData.Data.reachedCheckpoints);
        }

        /// <summary>
        /// Rows read (north reached, gained, resulting bounty, tier). Without NorthNeutralPath, 30
        /// stays 30 but 60 is held at 44, still tier 0. With it, 60 stays 60 at tier 1 and 135
        /// stays 135 at tier 3.
        /// </summary>
        [Theory]
        [InlineData(false, 30, 30, 0)]
        [InlineData(false, 60, 44, 0)]
        [InlineData(true, 60, 60, 1)]
        [InlineData(true, 135, 135, 3)]
        public void BountyStaysUnderTheFirstTierUntilTheNorthPathIsReached(bool northReached, int gained, int bounty, int tier)
        {
            // The checkpoint is added before IncreaseBounty, and the rows that expect the uncapped
            // amount depend on that order.
            if (northReached)
            {
                Part3SaveData.Data.reachedCheckpoints.Add("NorthNeutralPath");
            }

            Part3SaveData.Data.IncreaseBounty(gained);

            Assert.Equal(bounty, Part3SaveData.Data.bounty);
            Assert.Equal(tier, Part3SaveData.Data.BountyTier);
        }

        [Fact]
        public void RespawningClearsBountyAndRefightsOnlyTheBattlesOfTheUnreachedZone()
        {
            // The player stands in the NorthNeutralPath zone. Its area has East cleared by a
            // battle and North cleared without one. The StartingArea area has a battle-cleared
            // South.
            Part3SaveData data = Part3SaveData.Data;
            data.playerPos = new Part3SaveData.WorldPosition("NorthNeutralPath", 1, 1);
            data.unlockedItems.Add(Part3SaveData.ItemUnlock.Battery);
            data.bounty = 50;
            Part3SaveData.MapAreaStateData here = new Part3SaveData.MapAreaStateData(MakeArea("Here"), "NorthNeutralPath");
            here.clearedDirections.AddRange(new[] { LookDirection.East, LookDirection.North });
            here.clearedBattles.Add(LookDirection.East);
            Part3SaveData.MapAreaStateData home = new Part3SaveData.MapAreaStateData(MakeArea("Home"), "StartingArea");
            home.clearedDirections.Add(LookDirection.South);
            home.clearedBattles.Add(LookDirection.South);
            data.areaData.AddRange(new[] { here, home });
            // Precondition: the East battle counts as completed in the current zone.
            Assert.True(data.SomeBattlesCompletedInCurrentZone());

            data.OnRespawn(false);

            // East was won in battle, so it reopens. North was cleared without a battle, so it
            // stays cleared. The StartingArea area keeps South because it is not in the player's
            // zone.
            Assert.Equal(new List<LookDirection> { LookDirection.North }, here.clearedDirections);
            Assert.Empty(here.clearedBattles);
            Assert.Contains(LookDirection.South, home.clearedDirections);
            Assert.False(data.SomeBattlesCompletedInCurrentZone());
            Assert.Equal(0, data.bounty);
            // After respawning, the item list holds exactly the unlocked Battery.
            Assert.Equal(new List<string> { "Battery" }, data.items);
        }

        private static HoloMapArea MakeArea(string name)
        {
            // Only moveAreaNodes is set, as an empty list; the area serves just to build
            // MapAreaStateData.
            return Make<HoloMapArea>(name, a => Set(a, "moveAreaNodes", new List<MoveHoloMapAreaNode>()));
        }

        [Fact]
        public void TheCurrencyTextFollowsTheSave()
        {
            // The currency is written after the text component exists, and one frame later the
            // text shows it, so the text reads the save on update.
            Part3CurrencyText currencyText = Make<Part3CurrencyText>("CurrencyText", t => Set(t, "text", t.gameObject.AddComponent<TextMeshPro>()));
            Part3SaveData.Data.currency = 12;
            EngineHost.RunFrame();

            // Expected layout: a size-60 dollar sign followed by the plain amount.
            Assert.Equal("<size=60>$</size>12", Get<TextMeshPro>(currencyText, "text").text);
        }

        [Fact]
        public void AFloatingLabelRevealsItsTextThroughGarbleAndDrawsItsLineFromTheAnchor()
        {
            HoloFloatingLabel label = Make<HoloFloatingLabel>("Label", l =>
            {
                Set(l, "line", Child(l.gameObject, "Line").AddComponent<LineRenderer>());
                Set(l, "text", Child(l.gameObject, "Text").AddComponent<TextMeshPro>());
            });
            TextMeshPro text = Get<TextMeshPro>(label, "text");
            label.SetShown(true);

            // Right after SetText, the text is a garble of the same five-character length; 0.2 s
            // later it resolves to the real string.
            label.SetText("WORLD");
            Assert.NotEqual("WORLD", text.text);
            Assert.Equal(5, text.text.Length);
            EngineHost.RunSeconds(0.2f);

            Assert.Equal("WORLD", text.text);
            // The line's first point is expected at (0.3, 0.3, 0) once the label is shown.
            Assert.Equal(new Vector3(0.3f, 0.3f, 0f), Get<LineRenderer>(label, "line").GetPosition(0));
            label.SetShown(false);
            // While hidden, SetText leaves the visible text unchanged.
            label.SetText("HIDDEN");
            Assert.Equal("WORLD", text.text);
        }

        [Fact]
        public void ALineSegmentBendsThroughTheMidpointAndCollapsesWhenAPointIsHidden()
        {
            // Both points are captured from the setup callback so the test can hide B later.
            Transform a = null;
            Transform b = null;
            HoloLineSegment segment = Make<HoloLineSegment>("Segment", s =>
            {
                Set(s, "line", s.gameObject.AddComponent<LineRenderer>());
                a = Child(s.gameObject, "A").transform;
                b = Child(s.gameObject, "B").transform;
                a.position = new Vector3(0f, 0f, 0f);
                b.position = new Vector3(2f, 0f, 4f);
                Set(s, "point1", a);
                Set(s, "point2", b);
            });
            LineRenderer line = segment.GetComponent<LineRenderer>();
            EngineHost.RunFrame();
            // The middle vertex is the midpoint of (0, 0, 0) and (2, 0, 4), which is (1, 0, 2).
            Assert.Equal(new Vector3(1f, 0f, 2f), line.GetPosition(1));

            b.gameObject.SetActive(false);
            EngineHost.RunFrame();

            // With B inactive, the third vertex collapses to the origin.
            Assert.Equal(Vector3.zero, line.GetPosition(2));
        }

        [Fact]
        public void WorldDataFindsTheCellLeadingToAnotherWorldAndTheWaypointCell()
        {
            // The world assets must be loaded before GetWorldById can find any world.
            ScriptableObjectLoader<HoloMapWorldData>.LoadData();
            HoloMapWorldData start = HoloMapDataLoader.GetWorldById("StartingArea");
            HoloMapWorldData north = HoloMapDataLoader.GetWorldById("NorthNeutralPath");

            // Coordinates come back as [x, y]. The StartingArea cell leading north is (1, 0), the
            // NorthNeutralPath cell leading back is (2, 1), the north waypoint is (1, 1), and
            // StartingArea has no waypoint. An unknown id returns null.
            Assert.Equal(new[] { 1, 0 }, start.GetCoordsOfWorldTransition(north));
            Assert.Equal(new[] { 2, 1 }, north.GetCoordsOfWorldTransition(start));
            Assert.Equal(new[] { 1, 1 }, north.GetCoordsOfWaypoint());
            Assert.Null(start.GetCoordsOfWaypoint());
            Assert.Null(HoloMapDataLoader.GetWorldById("NoSuchWorld"));
        }
    }
}
