/*
 * Checks the slider chest puzzle end to end. LoadChest describes the layout in a SliderPuzzleInfo
 * and builds four tracks of four sliders, each slider linked both ways with its own up and down
 * arrow interactables, plus a chest volume that opens the UI. Move clicks an arrow on a track's
 * first non-null slider and then waits. The test rings the bell once without enough damage and
 * then again with enough.
 */
using System.Collections.Generic;
using DiskCardGame;
using GBC;
using UnityEngine;
using Xunit;
using static Tests.Pixel.SceneWiring;

namespace Tests.Pixel
{
    /// <summary>
    /// The card slider chest: cards slid into the attacking row, the bell scores them, and five
    /// damage opens the chest.
    /// </summary>
    public class SliderChestTests : EngineTest
    {
        private SliderPuzzleUI ui;

        /// <summary>
        /// The list is created once per test instance and cleared at each load, so it holds only
        /// the current scene's tracks.
        /// </summary>
        private List<PixelSliderPuzzleTrack> tracks = new List<PixelSliderPuzzleTrack>();

        private SliderPuzzleContainer chest;

        /// <summary>
        /// Four tracks of four rows (row 1 faces row 2, which attacks): a wolf at the top of the
        /// first track, a coyote at the bottom of the second, a locked stump in the second's row 1.
        /// </summary>
        private PixelWorldScene LoadChest()
        {
            SliderPuzzleInfo info = ScriptableObject.CreateInstance<SliderPuzzleInfo>();
            for (int t = 0; t < 4; t++)
            {
                // Every slot starts empty; the two cards below then overwrite their slots.
                info.tracks[t] = new SliderPuzzleInfo.Track();
                for (int s = 0; s < 4; s++)
                {
                    info.tracks[t].sliders[s] = new SliderPuzzleInfo.Slider { empty = true };
                }
            }
            info.tracks[0].sliders[0] = new SliderPuzzleInfo.Slider { cardInfo = CardLoader.GetCardByName("Wolf") };
            info.tracks[1].sliders[3] = new SliderPuzzleInfo.Slider { cardInfo = CardLoader.GetCardByName("Coyote") };
            return PixelWorldScene.Load("GBC_Vault", s =>
            {
                tracks.Clear();
                ui = new GameObject("SliderPuzzleUI").AddComponent<SliderPuzzleUI>();
                PixelWorldScene.MakeExitButton(ui);
                for (int t = 0; t < 4; t++)
                {
                    PixelSliderPuzzleTrack track = new GameObject("Track" + t).AddComponent<PixelSliderPuzzleTrack>();
                    track.transform.SetParent(ui.transform);
                    // Tracks sit one unit apart in x. With the top at y 2 and a slot spacing of 1,
                    // a slider two slots down sits at y 0, as the test asserts after two moves.
                    track.transform.position = new Vector3(t, 2f);
                    Set(track, "slotSpacing", 1f);
                    for (int i = 0; i < 4; i++)
                    {
                        PixelSliderPuzzleSlider slider = new GameObject("Slider" + i).AddComponent<PixelSliderPuzzleSlider>();
                        slider.gameObject.AddComponent<SpriteRenderer>();
                        slider.gameObject.AddComponent<BoxCollider2D>();
                        slider.transform.SetParent(track.transform);
                        foreach (string arrow in new[] { "moveUpInteractable", "moveDownInteractable" })
                        {
                            // Depth 1 lets the arrow's own empty fields get children but no deeper
                            // levels.
                            PixelSliderPuzzleInteractable button = Child<PixelSliderPuzzleInteractable>(slider, arrow, 1);
                            button.moveUp = arrow == "moveUpInteractable";
                            // The arrow and the slider reference each other; both links are set by
                            // hand.
                            Set(button, "slider", slider);
                            Set(slider, arrow, button);
                        }
                        Wire(slider);
                    }
                    tracks.Add(track);
                }
                // The UI's field holds base-type tracks, so the list is converted to that type.
                Set(ui, "tracks", tracks.ConvertAll(x => (SliderPuzzleTrack)x));
                Wire(ui);
                Get<GameObject>(ui, "mainPanel").SetActive(false);
                chest = PixelWorldScene.MakeVolume<SliderPuzzleContainer>("Chest", x =>
                {
                    Set(x, "sliderPuzzleUI", ui);
                    Set(x, "puzzleInfo", info);
                    Set(x, "saveState", x.gameObject.AddComponent<ObjectSaveState>());
                });
                // These text lines are the message the test expects when the chest opens.
                Set(chest, "textLines", new List<string> { "Inside lies a card." });
            });
        }

        private void Move(int track, bool up, int times)
        {
            for (int i = 0; i < times; i++)
            {
                // Each track here holds one card, so the first non-null slider is the one to move.
                SliderPuzzleSlider slider = tracks[track].Sliders.Find(x => x != null);
                PixelWorldScene.Click(Get<PixelSliderPuzzleInteractable>(slider, up ? "moveUpInteractable" : "moveDownInteractable"));
                // Each click is followed by a 0.15-second wait before the next one.
                EngineHost.RunSeconds(0.15f);
            }
        }

        [Fact]
        public void SlidingCardsIntoTheAttackRowScoresTheBellAndFiveOpensTheChest()
        {
            PixelWorldScene scene = LoadChest();
            EngineHost.RunFrame();

            scene.Use(chest);
            Assert.True(ui.Active);
            // The wolf moves from the top slot down two, into the row at y 0.
            Move(0, false, 2);
            Assert.Equal(0f, tracks[0].Sliders[2].transform.position.y, 2);
            PixelWorldScene.Click(Get<GenericUIButton>(ui, "bellButton"));
            EngineHost.RunSeconds(1.5f);
            Assert.True(ui.Active);
            // A ring with only the wolf in place leaves the puzzle unsolved, and the UI stays
            // open.
            Assert.False(ui.Solved);

            // Moving the coyote up from the bottom slot puts it in the same row as the wolf before
            // the second ring.
            Move(1, true, 1);
            PixelWorldScene.Click(Get<GenericUIButton>(ui, "bellButton"));
            scene.RunUntil(() => chest.Open && scene.Player.enabled);

            Assert.True(ui.Solved);
            Assert.False(ui.Active);
            Assert.Equal(new List<string> { "Inside lies a card." }, scene.Messages);
            AssertNoEngineErrors();
        }
    }
}
