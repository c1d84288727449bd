using System.Collections.Generic;
using DiskCardGame;
using Tests.Run;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Explore
{
    public class WardrobeTests : RunTest
    {
        [Fact]
        public void TheKeyOpensThePanelAndADrawerOpensOnceItsSlidersDealFiveDamage()
        {
            HoldableInteractable key = null;
            WardrobePanelInteractable panel = null;
            WardrobeDrawerInteractable drawer = null;
            WardrobeSlider slider = null;
            HighlightedInteractable bell = null;
            Cabin c = Cabin.Build(b =>
            {
                key = Cabin.ShelfItem<HoldableInteractable>("Key", b.Seat, LookDirection.North);
                panel = Cabin.Add<WardrobePanelInteractable>("Panel", b.Seat);
                drawer = Cabin.Add<WardrobeDrawerInteractable>("Drawer", b.Seat);
                Set(panel, "key", key);
                Set(panel, "wardrobeAnim", Cabin.Child<Animator>("Wardrobe", panel));
                Set(panel, "topDrawers", new List<WardrobeDrawerInteractable> { drawer });
                foreach (string marker in new[] { "cameraPosMarker", "drawerOpenCamMarker" })
                {
                    Set(drawer, marker, drawer.transform);
                }
                Set(drawer, "anim", Cabin.Child<Animator>("DrawerAnim", drawer));
                Set(drawer, "scalesIcon", Cabin.Child<MeshRenderer>("Scales", drawer));
                Set(drawer, "damageText", Cabin.Child<TextMeshPro>("Damage", drawer));
                bell = Cabin.Add<HighlightedInteractable>("Bell", b.Seat, parent: drawer.transform);
                Cabin.Child<Animator>("BellAnim", bell);
                Set(drawer, "button", bell);
                WardrobeSliderTrack track = Cabin.Add<WardrobeSliderTrack>("Track", b.Seat, parent: drawer.transform);
                slider = Cabin.Add<WardrobeSlider>("Grizzly", b.Seat, parent: track.transform);
                slider.CardInfo = CardLoader.GetCardByName("Grizzly");
                Set(slider, "mesh", Cabin.Child<MeshRenderer>("Mesh", slider).transform);
                foreach (bool up in new[] { true, false })
                {
                    WardrobeSliderInteractable arrow = Cabin.Add<WardrobeSliderInteractable>(up ? "Up" : "Down", b.Seat, parent: slider.transform);
                    arrow.moveUp = up;
                    Set(arrow, "slider", slider);
                    Set(slider, up ? "moveUpInteractable" : "moveDownInteractable", arrow);
                }
                Set(track, "sliders", new List<SliderPuzzleSlider> { null, null, null, slider });
                Set(drawer, "sliderTracks", new List<SliderPuzzleTrack> { track });
            }).EnterFirstPerson();
            TMP_Text damage = Get<TextMeshPro>(drawer, "damageText");

            Cabin.Click(key);
            Assert.Equal(CursorType.Place, Cabin.Hover(panel));
            Cabin.Click(panel);
            Assert.True(key == null && StoryEventsData.EventCompleted(StoryEvent.WardrobePanelOpened));
            Assert.Equal("open", Get<Animator>(panel, "wardrobeAnim").CurrentStateName);
            Assert.False(drawer.Enabled);
            EngineHost.RunSeconds(5f);
            Cabin.Click(drawer);
            EngineHost.RunSeconds(0.3f);

            Cabin.Click(bell);
            EngineHost.RunSeconds(2f);
            Assert.Equal("0<size=8>/5", damage.text);
            Assert.False(StoryEventsData.EventCompleted(StoryEvent.WardrobeDrawer1Opened));

            Cabin.Click(slider.GetComponentInChildren<WardrobeSliderInteractable>());
            EngineHost.RunSeconds(0.3f);
            Cabin.Click(bell);
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.WardrobeDrawer1Opened));
            EngineHost.RunSeconds(2f);
            Assert.Equal("5<size=8>/5", damage.text);
            Assert.Equal("unlock", Get<Animator>(drawer, "anim").CurrentStateName);
            AssertNoEngineErrors();
        }
    }
}
