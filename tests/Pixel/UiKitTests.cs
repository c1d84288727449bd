/*
 * Checks pixel UI components one at a time, each built bare in a fresh scene or with Make, with
 * fields filled by Set and Wire. The cases are scroll areas under different languages and the
 * mouse wheel, the collection book as a modal window, and a button pressed by key or mapped
 * button. Pixel text colour and prefab tags and the start screen version label are also covered.
 * Input is driven through Input.TapKey and Input.SetAxis, and the engine is advanced with
 * EngineHost before asserting on the components' fields.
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
    /// The pixel UI kit: scrolling text, windows and buttons, pixel text tags and the version
    /// label.
    /// </summary>
    public class UiKitTests : EngineTest
    {
        [Theory]
        [InlineData(Language.English, 4)]
        [InlineData(Language.Japanese, 3)]
        [InlineData(Language.ChineseSimplified, 2)]
        public void ScrollAreaShowsItsLanguagesLineCountAndLookDownScrollsOne(Language language, int visible)
        {
            PixelScrollArea area = null;
            // The finally block puts the language back to English so later tests are not affected.
            try
            {
                PixelWorldScene.Load(extras: s =>
                {
                    area = new GameObject("ScrollArea").AddComponent<PixelScrollArea>();
                    Set(area, "numVisibleLinesDefault", 4);
                    Set(area, "numVisibleLinesJapanese", 3);
                    Set(area, "numVisibleLinesChinese", 2);
                    Wire(area);
                });
                EngineHost.RunFrame();
                List<string> lines = new List<string>();
                for (int i = 0; i < 10; i++)
                {
                    // Ten lines, with a newline after each but the last.
                    lines.Add(i < 9 ? "line" + i + "\n" : "line9");
                }

                Localization.CurrentLanguage = language;
                Assert.Equal(language, Localization.CurrentLanguage);
                area.SetText(string.Concat(lines));
                Input.TapKey(KeyCode.DownArrow);
                EngineHost.RunFrames(2);

                Assert.Equal(string.Concat(lines.GetRange(1, visible)), Get<PixelText>(area, "boundedText").Text);
                Assert.Equal(1f / (10 - visible), area.NormalizedScroll, 4);
                Assert.True(Get<PixelScrollBar>(area, "scrollBar").Shown);
                AssertNoEngineErrors();
            }
            finally
            {
                Localization.CurrentLanguage = Language.English;
            }
        }

        [Fact]
        public void WheelScrollsUpAndTheTopIsTheLimitAndShortTextHidesTheBar()
        {
            PixelScrollArea area = null;
            PixelWorldScene.Load(extras: s =>
            {
                area = new GameObject("ScrollArea").AddComponent<PixelScrollArea>();
                // Two visible lines of three give one scroll step, so one tap down reaches 1.
                Set(area, "numVisibleLinesDefault", 2);
                Wire(area);
            });
            EngineHost.RunFrame();
            area.SetText("a\nb\nc");
            Input.TapKey(KeyCode.DownArrow);
            EngineHost.RunFrames(2);
            Assert.Equal(1f, area.NormalizedScroll);

            // A positive wheel axis scrolls up; after three frames the area is at the top, 0,
            // showing the first two lines.
            Input.SetAxis("ScrollWheel", 1f);
            EngineHost.RunFrames(3);
            Input.SetAxis("ScrollWheel", 0f);
            Assert.Equal(0f, area.NormalizedScroll);
            Assert.Equal("a\nb\n", Get<PixelText>(area, "boundedText").Text);

            area.SetText("short");
            // Text that fits needs no scroll bar.
            Assert.False(Get<PixelScrollBar>(area, "scrollBar").Shown);
            AssertNoEngineErrors();
        }

        [Fact]
        public void CollectionBookOpensAsAModalWindowAndCancelClosesIt()
        {
            CollectionBookVolume volume = null;
            CollectionBookUI book = null;
            // A card in the collection gives the book something to show.
            SaveData.Data.collection.Cards.Add(CardLoader.GetCardByName("Stoat"));
            PixelWorldScene scene = PixelWorldScene.Load(extras: s =>
            {
                Wire(new GameObject("PixelResourcesManager").AddComponent<PixelResourcesManager>());
                book = new GameObject("CollectionBook").AddComponent<CollectionBookUI>();
                GenericUIButton exit = Child<GenericUIButton>(book, "Exit");
                exit.gameObject.AddComponent<AnimatingSprite>();
                Set(book, "exitButton", exit);
                Wire(book);
                Get<GameObject>(book, "mainPanel").SetActive(false);
                volume = PixelWorldScene.MakeVolume<CollectionBookVolume>("Book");
                Set(volume, "ui", book);
            });
            EngineHost.RunFrame();

            scene.Use(volume);
            Assert.True(book.Active);
            Assert.True(Get<GameObject>(book, "mainPanel").activeSelf);
            Assert.False(scene.Player.enabled);
            // Opening the book takes control from the player and disables pausing; after 0.6 s the
            // base loop has dropped to about 0.35.
            Assert.True(PauseMenu.pausingDisabled);
            EngineHost.RunSeconds(0.6f);
            Assert.Equal(0.35f, AudioController.Instance.BaseLoopSource.volume, 2);

            // Backspace closes the book and undoes each of those changes.
            Input.TapKey(KeyCode.Backspace);
            EngineHost.RunSeconds(0.3f);
            Assert.False(book.Active);
            Assert.False(Get<GameObject>(book, "mainPanel").activeSelf);
            Assert.True(scene.Player.enabled);
            Assert.False(PauseMenu.pausingDisabled);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(KeyCode.Space, Button.None, KeyCode.Space)]
        [InlineData(KeyCode.None, Button.EndTurn, KeyCode.Space)]
        public void ButtonIsPressedByItsKeyOrItsMappedButton(KeyCode inputKey, Button inputButton, KeyCode pressed)
        {
            GenericUIButton button = Make<GenericUIButton>("Button", x =>
            {
                x.gameObject.AddComponent<SpriteRenderer>();
                Set(x, "inputKey", inputKey);
                Set(x, "inputButton", inputButton);
                Wire(x);
            });
            Make<GamepadInputHandler>();
            int down = 0, up = 0;
            button.OnButtonDown += b => down++;
            button.OnButtonUp += b => up++;

            Input.TapKey(pressed);
            EngineHost.RunFrames(3);

            // One tap gives exactly one down and one up.
            Assert.Equal(1, down);
            Assert.Equal(1, up);
            AssertNoEngineErrors();
        }

        [Fact]
        public void PixelTextColoursTaggedLettersAndSpawnsPrefabTags()
        {
            GameObject star = new GameObject("Star");
            Resources.Register("Prefabs/GBCUI/TextAdditive/Star", star);
            GameObject parent = null;
            PixelText text = Make<PixelText>("Text", x =>
            {
                parent = new GameObject("Parent");
                x.transform.SetParent(parent.transform);
                Wire(x);
            });

            // [c:bR] turns the following letters bright red, [c:] returns to the default
            // near-black, and the prefab tag spawns the registered Star.
            text.SetText("a[c:bR]b[c:]c[prefab:Star]", true);

            string expected = GameColors.ColorCharacter('a', GameColors.Instance.nearBlack) + GameColors.ColorCharacter('b', GameColors.Instance.brightRed) + GameColors.ColorCharacter('c', GameColors.Instance.nearBlack);
            Assert.Equal(expected, text.Text);
            // The parent holds the text and the spawned star; Clear removes the star, and the
            // frame lets Unity's deferred destroy take effect.
            Assert.Equal(2, parent.transform.childCount);
            text.Clear();
            EngineHost.RunFrame();
            Assert.Equal(1, parent.transform.childCount);
        }

        [Fact]
        public void VersionLabelShowsTheVersionAtTheBottomRight()
        {
            StartScreenVersionText label = null;
            EngineHost.Build(() =>
            {
                // A camera tagged MainCamera lets Camera.main find the screen's right edge.
                GameObject cameraObj = new GameObject("Camera");
                cameraObj.tag = "MainCamera";
                cameraObj.AddComponent<Camera>();
                GameObject parent = new GameObject("Parent");
                label = new GameObject("Version").AddComponent<StartScreenVersionText>();
                label.transform.SetParent(parent.transform);
                label.transform.localPosition = new Vector3(0f, -1f);
                VersionInfo info = ScriptableObject.CreateInstance<VersionInfo>();
                info.version = "1.2.3";
                Set(label, "versionInfo", info);
                Wire(label);
            });
            EngineHost.RunFrames(2);

            Assert.Equal("1.2.3", Get<PixelText>(label, "pixelText").Text);
            float right = Camera.main.ViewportToWorldPoint(new Vector2(1f, 0f)).x;
            // The label sits 0.4 right of the viewport's right edge, while its local y stays at
            // -1.
            Assert.Equal(right + 0.4f, label.transform.position.x, 3);
            Assert.Equal(-1f, label.transform.localPosition.y, 3);
            AssertNoEngineErrors();
        }
    }
}
