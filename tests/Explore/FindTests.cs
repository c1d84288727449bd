using System.Collections.Generic;
using DiskCardGame;
using Tests.Run;
using UnityEngine;
using Xunit;

namespace Tests.Explore
{
    public class FindTests : RunTest
    {
        [Fact]
        public void AFoundCardComesCloseIsReadAndJoinsTheDeck()
        {
            DiscoverableCardInteractable card = null;
            Cabin c = Cabin.Build(b =>
            {
                card = Cabin.Add<DiscoverableCardInteractable>("CageCard", b.Seat);
                Set(card, "storyEvent", StoryEvent.CageCardDiscovered);
                Set(card, "onDiscoverText", "A card lies in the cage.");
                Set(card, "cardsToUnlock", new List<CardInfo> { CardLoader.GetCardByName("Wolf") });
                Set(card, "rigDraws", new List<CardInfo> { CardLoader.GetCardByName("Wolf") });
            }).EnterFirstPerson();
            int deckSize = RunState.Run.playerDeck.Cards.Count;

            Assert.Equal(CursorType.Pickup, Cabin.Hover(card));
            Cabin.Click(card);
            Assert.True(card.Discovering && c.Player.MoveLocked && c.Player.LookLocked && InteractionCursor.Instance.InteractionDisabled);
            Assert.Equal(ViewManager.Instance.CameraParent, card.transform.parent);
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.CageCardDiscovered));
            Assert.Equal(deckSize + 1, RunState.Run.playerDeck.Cards.Count);
            Assert.Contains("Wolf", SaveManager.SaveFile.RiggedDraws);
            EngineHost.RunSeconds(0.5f);
            Assert.Equal("A CARD LIES IN THE CAGE.", Cabin.Line);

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
                Set(slot, "pulleysAnim", Cabin.Child<Animator>("Pulleys", slot));
                Set(slot, "wolfStatue", statue);
                Set(slot, "dagger", dagger);
            }).EnterFirstPerson();

            Cabin.Click(statue);
            Assert.Null(c.Player.ItemHolder.Holdable);
            Assert.NotEqual(Vector3.zero, statue.transform.localPosition);
            EngineHost.RunSeconds(0.2f);
            Assert.Equal(Vector3.zero, statue.transform.localPosition);

            StoryEventsData.SetEventCompleted(StoryEvent.WolfCageBroken);
            Cabin.Click(statue);
            Assert.Equal(statue, c.Player.ItemHolder.Holdable);
            Assert.Equal(CursorType.CannotGrab, Cabin.Hover(dagger));
            Assert.Equal(CursorType.Place, Cabin.Hover(slot));
            Cabin.Click(slot);
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.WolfStatuePlaced));
            Assert.Equal("unlock", Get<Animator>(slot, "pulleysAnim").CurrentStateName);
            EngineHost.RunSeconds(2f);
            Assert.False(dagger.Grabbable);
            EngineHost.RunSeconds(0.6f);
            Assert.True(statue == null && dagger.Grabbable);
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheGooBottleIntroducesItselfThenSpeaksOfTheLatestStepOnceThenRepeatsItsDefault()
        {
            GooBottleDialogueInteractable bottle = null;
            Cabin.Build(b =>
            {
                bottle = Cabin.Add<GooBottleDialogueInteractable>("GooBottle", b.Seat);
                Set(bottle, "bottleAnim", Cabin.Child<Animator>("Bottle", bottle));
                ZoomInteractable zoom = Cabin.Add<ZoomInteractable>("Shelf", b.Seat);
                Set(zoom, "cameraPosMarker", zoom.transform);
                Set(bottle, "zoomInteractable", zoom);
            }).EnterFirstPerson();

            Assert.Equal(CursorType.Point, Cabin.Hover(bottle));
            foreach (string line in new[] { "GooIntro", "GooDefault", "GooCageBroken", "GooDefault" })
            {
                if (line == "GooCageBroken")
                {
                    StoryEventsData.SetEventCompleted(StoryEvent.WolfCageBroken);
                }
                int played = DialogueEventsData.GetEventRepeatCount(line);
                Cabin.Click(bottle);
                Assert.True(Get<Animator>(bottle, "bottleAnim").GetBool("speaking"));
                TableScene.RunClickingThrough(() => !TextDisplayer.Instance.PlayingEvent);
                Assert.Equal(played + 1, DialogueEventsData.GetEventRepeatCount(line));
            }
            Assert.False(Get<Animator>(bottle, "bottleAnim").GetBool("speaking"));
            AssertNoEngineErrors();
        }
    }
}
