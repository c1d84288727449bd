/*
 * Checks the localization layer end to end: table lookup, language-aware upper casing and accent
 * folding, plus each localizer component that rewrites text, fonts, sprites, textures or scrolling
 * labels. PlayIn fixes the language before anything is built. MakeText then builds a text
 * component and its localizer inside one engine build, so a localizer sees its text as soon as it
 * starts. Most tests assert on what is shown directly after construction; a few run frames first,
 * for localizers that act later.
 */
using System.Collections.Generic;
using DiskCardGame;
using GBC;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests.Start
{
    public class LocalizationTests : EngineTest
    {
        private static void PlayIn(Language language)
        {
            // Marking the first-run language pick as done makes the localizers read the language
            // assigned next instead of one chosen at initialization.
            GameOptions.Options.firstPlaySetSystemLanguage = true;
            GameOptions.Options.language = language;
        }

        /// <summary>
        /// An object with a text component and the localizer beside it, built as a scene holds them.
        /// </summary>
        private static TLocalizer MakeText<TText, TLocalizer>(string text, System.Action<TLocalizer> setup = null)
            where TText : Component
            where TLocalizer : Component
        {
            TLocalizer localizer = null;
            EngineHost.Build(() =>
            {
                GameObject obj = new GameObject("Label");
                // The text types share no base with a text property, so the English source is set
                // by reflection. A null text skips this step, which lets MeshRenderer, which has
                // no text property, serve as the component type; otherwise GetProperty would
                // return null and SetValue would throw.
                Component textComponent = obj.AddComponent<TText>();
                if (text != null)
                {
                    textComponent.GetType().GetProperty("text").SetValue(textComponent, text);
                }
                localizer = obj.AddComponent<TLocalizer>();
                setup?.Invoke(localizer);
            });
            return localizer;
        }

        [Fact]
        public void AMenuLabelShowsItsTranslationInCapitals()
        {
            PlayIn(Language.French);

            LocalizeUI label = MakeText<Text, LocalizeUI>("New Game");

            // The UI localizer upper-cases the French row "Nouvelle partie" as well as translating
            // it.
            Assert.Equal("NOUVELLE PARTIE", label.GetComponent<Text>().text);
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheFirstRunTakesTheSystemLanguageAndRemembersIt()
        {
            Localization.Initialize();

            // Initialize sets the flag and stores it in the options JSON in PlayerPrefs, so the
            // system-language pick happens on the first run only.
            Assert.True(GameOptions.Options.firstPlaySetSystemLanguage);
            Assert.Equal(Language.English, Localization.CurrentLanguage);
            Assert.Contains("\"firstPlaySetSystemLanguage\": true", PlayerPrefs.GetString("OptionsData"));
        }

        [Theory]
        [InlineData("New Game", "Nouvelle partie")]
        [InlineData("NEW\nGAME", "Nouvelle partie")]
        [InlineData("Press Space\nto go on.", "Appuie sur \"Espace\"\npour continuer.")]
        [InlineData("Options", "Options")]
        [InlineData("Not in the table", "Not in the table")]
        public void LookupIgnoresCaseSpacesLineBreaksAndQuotes(string english, string shown)
        {
            PlayIn(Language.French);

            Assert.Equal(shown, Localization.Translate(english));
        }

        [Theory]
        [InlineData(CompositeFigurine.FigurineType.Wildling, "Tu as l'air fatiguée.")]
        [InlineData(CompositeFigurine.FigurineType.Chief, "Tu as l'air fatigué.")]
        public void TheFemaleRowIsUsedForAWomanAvatar(CompositeFigurine.FigurineType head, string shown)
        {
            PlayIn(Language.French);
            // Loading the cabin scene comes before the avatar head is set on RunState.Run, and the
            // head then picks which row's wording is used: the Wildling head selects the feminine
            // "fatiguée".
            SceneManager.LoadScene("Part1_Cabin");
            RunState.Run.playerAvatarHead = head;

            Assert.Equal(shown, Localization.Translate("You look tired."));
        }

        [Fact]
        public void ARowIsFoundByIdAndAMissingLanguageFileFallsBackToEnglish()
        {
            PlayIn(Language.French);
            Assert.Equal("Continuer la partie", Localization.TranslateWithID("MENU_CONTINUE"));

            // German has no table, so lookups come back in English, and the assertion on
            // Translations.Count pins how many entries remain loaded after the fallback.
            Localization.CurrentLanguage = Language.German;

            Assert.Equal("Continue", Localization.Translate("Continue"));
            Assert.Equal(7, Localization.Translations.Count);
        }

        [Theory]
        [InlineData(Language.Turkish, "size", "SIZE")]
        [InlineData(Language.Turkish, "istanbul", "İSTANBUL")]
        [InlineData(Language.English, "istanbul", "ISTANBUL")]
        public void UpperCaseFollowsTheLanguage(Language language, string text, string upper)
        {
            PlayIn(language);

            Assert.Equal(upper, Localization.ToUpper(text));
        }

        [Fact]
        public void AccentsAreReducedToPlainLetters()
        {
            // Cedilla, breve, dotless i and acute accents all fold to their base ASCII letters.
            Assert.Equal("Cagri Ecole", SpecialCharacterConverter.ReplaceSpecialCharacters("Çağrı École"));
        }

        [Fact]
        public void TextMeshProKeepsItsEnglishSourceForLaterLocalizing()
        {
            PlayIn(Language.French);
            LocalizeTMPro label = MakeText<TextMeshPro, LocalizeTMPro>("New Game");
            TMP_Text text = label.GetComponent<TMP_Text>();
            Assert.Equal("Nouvelle partie", text.text);

            // SetEnglishText takes the current text as the new English source. Calling Localize
            // twice must still give the translation of "Continue" instead of looking up text that
            // is already French.
            text.text = "Continue";
            label.SetEnglishText();
            label.Localize();
            label.Localize();

            Assert.Equal("Continuer la partie", text.text);
        }

        [Fact]
        public void ALongerTranslationOnATextMeshShrinksAndWrapsOnce()
        {
            PlayIn(Language.French);

            LocalizeRegularTextMesh label = MakeText<TextMesh, LocalizeRegularTextMesh>("Continue", l =>
            {
                Set(l, "adjustCharacterSize", true);
                Set(l, "wrapOverflowingText", true);
            });

            TextMesh mesh = label.GetComponent<TextMesh>();
            // The translation is longer than "Continue", so a line break and a leading space are
            // inserted once at a word boundary.
            Assert.Equal("Continuer\n la partie", mesh.text);
            // The size scales by source length over translation length, 8 characters to 19, then
            // by 0.94: 1 × 8 / 19 × 0.94 ≈ 0.3958 from the default size of 1.
            Assert.Equal(8f / 19f * 0.94f, mesh.characterSize, 4);
        }

        [Fact]
        public void ATextMeshBuiltFromLinesTranslatesEachLine()
        {
            PlayIn(Language.French);

            LocalizeRegularTextMesh label = MakeText<TextMesh, LocalizeRegularTextMesh>("baked", l =>
            {
                Set(l, "hideTextIfNotEnglish", true);
                Set(l, "multiLine", new List<string> { "New Game", "Continue" });
            });

            // With lines given, the mesh shows each line translated and followed by a newline, and
            // the baked text is replaced even though hideTextIfNotEnglish is set.
            Assert.Equal("Nouvelle partie\nContinuer la partie\n", label.GetComponent<TextMesh>().text);
        }

        [Theory]
        [InlineData(Language.French, "Texte écrit à la main")]
        [InlineData(Language.English, "Hand-written text")]
        public void AHandWrittenTextAssetReplacesTheTextOnlyInItsLanguage(Language current, string shown)
        {
            PlayIn(current);

            ManuallyEnteredLocalization label = MakeText<TextMeshPro, ManuallyEnteredLocalization>("Hand-written text", l =>
            {
                l.language = Language.French;
                l.text = new TextAsset("Texte écrit à la main");
            });
            // A frame passes before the check, and the asset text is used only when the current
            // language equals the component's language; otherwise the English text stays.
            EngineHost.RunFrame();

            Assert.Equal(shown, label.GetComponent<TextMeshPro>().text);
        }

        [Theory]
        [InlineData(Language.Japanese, "MainFont_Japanese", 20)]
        [InlineData(Language.French, "MainFont", 16)]
        public void AUITextGetsTheFontAndSizeOfItsLanguage(Language language, string fontName, int size)
        {
            PlayIn(language);

            LocalizeFont label = MakeText<Text, LocalizeFont>("New Game", l => l.GetComponent<Text>().font = Resources.Load<Font>("Fonts/MainFont"));

            Text text = label.GetComponent<Text>();
            // Japanese swaps in its own font at size 20, while French keeps the main font and gets
            // size 16.
            Assert.Equal(fontName, text.font.name);
            Assert.Equal(size, text.fontSize);
        }

        [Theory]
        [InlineData(Language.French, "New Game", "NoText", true)]
        [InlineData(Language.English, "New Game", "Baked", false)]
        [InlineData(Language.French, "Options", "Baked", false)]
        public void ASpriteWithBakedTextGivesWayToTranslatedOverlays(Language language, string overlayText, string sprite, bool overlayShown)
        {
            PlayIn(language);
            TextMeshPro overlay = null;
            SpriteRenderer renderer = null;
            EngineHost.Build(() =>
            {
                GameObject sign = new GameObject("Sign");
                renderer = sign.AddComponent<SpriteRenderer>();
                renderer.sprite = new Sprite { name = "Baked" };
                GameObject overlayObject = new GameObject("Overlay");
                overlayObject.transform.SetParent(sign.transform);
                overlay = overlayObject.AddComponent<TextMeshPro>();
                overlay.text = overlayText;
                overlayObject.AddComponent<LocalizeTMPro>();
                overlayObject.SetActive(false);
                LocalizeSprite localizer = sign.AddComponent<LocalizeSprite>();
                Set(localizer, "noTextSprite", new Sprite { name = "NoText" });
                Set(localizer, "nonEnglishText", new List<TextMeshPro> { overlay });
            });

            EngineHost.RunFrame();

            Assert.Equal(sprite, renderer.sprite.name);
            Assert.Equal(overlayShown, overlay.gameObject.activeSelf);
        }

        [Theory]
        [InlineData(false, Language.French, true)]
        [InlineData(false, Language.English, false)]
        [InlineData(true, Language.French, false)]
        [InlineData(true, Language.English, true)]
        public void ATextureIsSwappedForItsLanguageOrForAllButIt(bool swapIfNot, Language current, bool swapped)
        {
            PlayIn(current);
            Texture alternate = new Texture2D(4, 4, TextureFormat.ARGB32, false);

            SwapTextureIfLanguage swapper = MakeText<MeshRenderer, SwapTextureIfLanguage>(null, s =>
            {
                Set(s, "language", Language.French);
                Set(s, "swapIfNot", swapIfNot);
                Set(s, "alternateTexture", alternate);
            });

            // Reading material creates a per-renderer instance, and its mainTexture is compared by
            // reference to the alternate.
            Assert.Equal(swapped, swapper.GetComponent<Renderer>().material.mainTexture == alternate);
        }

        [Fact]
        public void ALongTranslatedLabelScrollsOneCharacterATick()
        {
            PlayIn(Language.French);
            Text shown = null;
            UITextMarquee marquee = null;
            EngineHost.Build(() =>
            {
                GameObject obj = new GameObject("Marquee");
                shown = obj.AddComponent<Text>();
                PixelText pixelText = obj.AddComponent<PixelText>();
                Set(pixelText, "mainText", shown);
                marquee = obj.AddComponent<UITextMarquee>();
                Set(marquee, "baseText", "New Game");
                Set(marquee, "pixelText", pixelText);
            });

            EngineHost.RunFrame();
            // The first frame shows the full translation; later frames show a 12-character window
            // of "Nouvelle partie".
            Assert.Equal("Nouvelle partie", shown.text);
            EngineHost.RunSeconds(1f);
            // After one second the window has moved on by one character.
            Assert.Equal("ouvelle part", shown.text);
            EngineHost.RunSeconds(16f);

            // By 17 s the window has wrapped back to the start, and the marquee stays enabled to
            // keep scrolling.
            Assert.Equal("Nouvelle par", shown.text);
            Assert.True(marquee.enabled);
        }

        [Theory]
        [InlineData(Language.English, "Options")]
        [InlineData(Language.French, "Options")]
        public void AShortOrEnglishLabelDoesNotScroll(Language language, string text)
        {
            PlayIn(language);
            UITextMarquee marquee = MakeText<Text, UITextMarquee>(null, m => Set(m, "baseText", text));
            PixelText pixelText = null;
            EngineHost.Build(() =>
            {
                pixelText = marquee.gameObject.AddComponent<PixelText>();
                Set(pixelText, "mainText", marquee.GetComponent<Text>());
            });
            // The PixelText is linked after the build, so the marquee can only check the label
            // once frames run.
            Set(marquee, "pixelText", pixelText);

            EngineHost.RunFrames(2);

            // A label that is English, or the same length when translated, gets no scrolling, and
            // the marquee disables itself.
            Assert.False(marquee.enabled);
        }
    }
}
