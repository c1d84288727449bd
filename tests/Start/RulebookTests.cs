/*
 * Builds a rule book in code and tests how its pages are generated from the game data, opened at a
 * page, flipped and closed. The constructor, which xUnit runs before each test, marks the rule
 * book mechanic as learned, builds the camera rig, view manager and UI hint animators around the
 * book, and then calls BuildBook with three ranges: abilities, stat icons and boons. The static
 * builders BuildBook, Range, Page, Fill and Mesh are shared with RulebookSigilTests. Tests drive
 * the book with key taps through Key and read the visible page through TopPage and Find.
 */
using System.Collections.Generic;
using DiskCardGame;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// The rule book of the table: its pages built from the sigil, stat icon, boon and item data, opening at a page,
    /// flipping with the look keys and closing.
    /// </summary>
    public class RulebookTests : EngineTest
    {
        private RuleBookController book;
        private RulebookPageFlipper flipper;
        /// <summary>
        /// The flipper's object, which BuildBook leaves inactive; tests read its activeSelf to see
        /// whether the book is open.
        /// </summary>
        private GameObject rig;
        /// <summary>
        /// The Animator on the book's root object, read for its shown bool.
        /// </summary>
        private Animator bookAnim;

        public RulebookTests()
        {
            ProgressionData.SetMechanicLearned(MechanicsConcept.Rulebook);
            EngineHost.Build(() =>
            {
                GameObject cameraParent = new GameObject("PixelCameraParent");
                GameObject camObj = new GameObject("Camera");
                camObj.transform.SetParent(cameraParent.transform);
                camObj.tag = "MainCamera";
                GameObject managers = new GameObject("ViewManager");
                ViewManager views = managers.AddComponent<ViewManager>();
                Set(views, "cameraParent", cameraParent.transform);
                Set(views, "pixelCamera", camObj.AddComponent<Camera>());
                Set(views, "controller", managers.AddComponent<ViewController>());

                UIManager ui = new GameObject("UI").AddComponent<UIManager>();
                // The field names are built from the side, so the loop fills controlsHintRight and
                // then controlsHintLeft.
                foreach (string side in new[] { "Right", "Left" })
                {
                    GameObject hint = new GameObject("Hint" + side);
                    hint.AddComponent<AnimatingSprite>();
                    Set(ui, "controlsHint" + side, hint.AddComponent<Animator>());
                }

                // Ranges are listed as abilities, then stat icons, then boons, the page order the
                // data test expects in PageData.
                book = BuildBook(AbilityMetaCategory.Part1Rulebook, new List<PageRangeInfo>
                {
                    Range(PageRangeType.Abilities, Page<AbilityPage>(p =>
                    {
                        // Ability text sits in a child AbilityPageContent that is set as
                        // mainAbilityGroup, whereas stat icon and boon pages are filled directly
                        // by Fill.
                        GameObject content = new GameObject("Content");
                        content.transform.SetParent(p.transform);
                        AbilityPageContent group = content.AddComponent<AbilityPageContent>();
                        Set(group, "iconRenderer", content.AddComponent<MeshRenderer>());
                        Set(group, "nameTextMesh", Mesh("Name", content));
                        Set(group, "descriptionTextMesh", Mesh("Description", content));
                        Set(p, "mainAbilityGroup", group);
                    })),
                    Range(PageRangeType.StatIcons, Page<StatIconPage>(Fill)),
                    Range(PageRangeType.Boons, Page<BoonPage>(p =>
                    {
                        Fill(p);
                        Set(p, "iconRenderer2", p.gameObject.AddComponent<MeshRenderer>());
                    })),
                });
                // Passing true includes inactive objects; the rig is still inactive at this point,
                // so without it the flipper would not be found.
                flipper = book.GetComponentInChildren<RulebookPageFlipper>(true);
                rig = flipper.gameObject;
                bookAnim = book.GetComponent<Animator>();
            });
            EngineHost.RunFrame();
        }

        /// <summary>
        /// A rule book with its two flipping pages, holding the given page ranges of one category.
        /// </summary>
        internal static RuleBookController BuildBook(AbilityMetaCategory category, List<PageRangeInfo> ranges)
        {
            // The book's own Animator sits on the root object, separate from the Animator on each
            // page.
            GameObject obj = new GameObject("RuleBook");
            RuleBookController book = obj.AddComponent<RuleBookController>();
            GameObject rig = new GameObject("Rig");
            rig.transform.SetParent(obj.transform);
            // The rig starts inactive, the closed state that the tests check again after closing.
            rig.SetActive(false);
            RulebookPageFlipper flipper = rig.AddComponent<RulebookPageFlipper>();
            // Two pages, page1 and page2, each with its own loader; TopPage relies on these being
            // the only two when it swaps to the page underneath.
            foreach (int i in new[] { 1, 2 })
            {
                GameObject page = new GameObject("Page" + i);
                page.transform.SetParent(rig.transform);
                page.AddComponent<Animator>();
                Set(flipper, "page" + i, page.transform);
                Set(flipper, "pageLoader" + i, page.AddComponent<PageContentLoader>());
            }
            // A fresh RuleBookInfo that holds only the given ranges.
            RuleBookInfo info = ScriptableObject.CreateInstance<RuleBookInfo>();
            info.pageRanges = ranges;
            Set(book, "abilityCategory", category);
            Set(book, "rigParent", rig);
            Set(book, "bookInfo", info);
            Set(book, "flipper", flipper);
            Set(book, "bookAnim", obj.AddComponent<Animator>());
            return book;
        }

        /// <summary>
        /// Each range gets an empty list of additive prefabs rather than null.
        /// </summary>
        internal static PageRangeInfo Range(PageRangeType type, GameObject prefab)
        {
            return new PageRangeInfo { type = type, rangePrefab = prefab, additivePrefabs = new List<AdditivePrefabInfo>() };
        }

        /// <summary>
        /// Creates a page of type T with a header mesh, lets fill add the rest, and returns it made
        /// into a prefab by EngineHost.MakePrefab.
        /// </summary>
        internal static GameObject Page<T>(System.Action<T> fill) where T : RuleBookPage
        {
            GameObject obj = new GameObject(typeof(T).Name);
            T page = obj.AddComponent<T>();
            Set(page, "headerTextMesh", Mesh("Header", obj));
            fill(page);
            return EngineHost.MakePrefab(obj);
        }

        /// <summary>
        /// Gives a plain page its icon renderer and its name and description meshes, which are
        /// named so that Find can read them back.
        /// </summary>
        internal static void Fill(RuleBookPage page)
        {
            GameObject icon = new GameObject("Icon");
            icon.transform.SetParent(page.transform);
            Set(page, "iconRenderer", icon.AddComponent<MeshRenderer>());
            Set(page, "nameTextMesh", Mesh("Name", page.gameObject));
            Set(page, "descriptionTextMesh", Mesh("Description", page.gameObject));
        }

        /// <summary>
        /// The object's name is what Find matches on.
        /// </summary>
        internal static TextMeshPro Mesh(string name, GameObject parent)
        {
            GameObject obj = new GameObject(name);
            obj.transform.SetParent(parent.transform);
            return obj.AddComponent<TextMeshPro>();
        }

        /// <summary>
        /// The texts of the page the player reads, header, name, description: the top page after a forward flip,
        /// the one under it after a backward flip.
        /// </summary>
        private string[] TopPage(bool afterBackwardFlip = false)
        {
            Transform top = Get<Transform>(flipper, "topPage");
            // After a backward flip the readable page is the other one of the pair, so topPage is
            // swapped for page1 or page2, whichever it is not.
            if (afterBackwardFlip)
            {
                top = top == Get<Transform>(flipper, "page1") ? Get<Transform>(flipper, "page2") : Get<Transform>(flipper, "page1");
            }
            RuleBookPage page = top.GetComponentInChildren<RuleBookPage>();
            // Texts come back as header, name and description in that order; any mesh Find cannot
            // locate gives null.
            return new[] { Find(page, "Header"), Find(page, "Name"), Find(page, "Description") };
        }

        /// <summary>
        /// Scans every TextMeshPro under the page and returns the text of the first one with a
        /// matching name, or null if none matches.
        /// </summary>
        private static string Find(Component page, string name)
        {
            foreach (TextMeshPro mesh in page.GetComponentsInChildren<TextMeshPro>())
            {
                if (mesh.name == name)
                {
                    return mesh.text;
                }
            }
            return null;
        }

        /// <summary>
        /// Each tap is followed by 0.3 simulated seconds, so the flip or close it starts can finish
        /// before the page is read.
        /// </summary>
        private static void Key(KeyCode key)
        {
            Input.TapKey(key);
            EngineHost.RunSeconds(0.3f);
        }

        /// <summary>
        /// Opening at Flying shows its rulebook name, Airborne. Right arrow shows the next PageData
        /// entry, and the flipping mechanic is expected to be learned only after the flip back with
        /// left arrow. Up arrow closes the book and hides the rig.
        /// </summary>
        [Fact]
        public void OpensAtASigilPageThenFlipsWithTheLookKeysAndCloses()
        {
            book.OpenToAbilityPage("Flying", null);
            EngineHost.RunSeconds(0.3f);

            Assert.True(book.Shown);
            Assert.True(rig.activeSelf);
            Assert.True(bookAnim.GetBool("shown"));
            string[] page = TopPage();
            Assert.StartsWith("APPENDIX XII, SUBSECTION VI - ABILITIES ", page[0]);
            Assert.Equal("Airborne", page[1]);
            Assert.Equal("A card bearing this sigil flies over cards and strikes the opponent directly. Only cards with Reach block it.", page[2]);

            // The position of Flying in the generated list; the entry after it is what a forward
            // flip should show.
            int index = book.PageData.FindIndex(p => p.pageId == "Flying");
            Key(KeyCode.RightArrow);
            Assert.Equal(book.PageData[index + 1].pageId, AbilityNameOnTop());
            Assert.False(ProgressionData.LearnedMechanic(MechanicsConcept.RulebookPageFlipping));
            Key(KeyCode.LeftArrow);
            Assert.Equal("Airborne", TopPage(true)[1]);
            Assert.True(ProgressionData.LearnedMechanic(MechanicsConcept.RulebookPageFlipping));

            Key(KeyCode.UpArrow);
            Assert.False(book.Shown);
            Assert.False(rig.activeSelf);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Maps the visible name back to a page id by finding the ability page whose translated
        /// rulebook name equals it, so it works only while an ability page is on top.
        /// </summary>
        private string AbilityNameOnTop()
        {
            string name = TopPage()[1];
            return book.PageData.Find(p => p.abilityPage && Localization.Translate(AbilitiesUtil.GetInfo(p.ability).rulebookName) == name).pageId;
        }

        /// <summary>
        /// Every ability page must belong to the Part 1 rulebook category. The last ability header
        /// must end with the number of ability pages (with 3 ability pages, "ABILITIES 3"), so the
        /// numbering has no gaps. The boon ids must appear in exactly this order, and the first
        /// page after the abilities must be stat icon page 1.
        /// </summary>
        [Fact]
        public void PagesHoldThisBooksSigilsThenStatIconsThenBoonsWithAnIconNumberedWithoutGaps()
        {
            List<RuleBookPageInfo> pages = book.PageData;

            List<RuleBookPageInfo> abilities = pages.FindAll(p => p.abilityPage);
            Assert.All(abilities, p => Assert.Contains(AbilityMetaCategory.Part1Rulebook, AbilitiesUtil.GetInfo(p.ability).metaCategories));
            Assert.Equal("APPENDIX XII, SUBSECTION VI - ABILITIES " + abilities.Count, abilities[abilities.Count - 1].headerText);
            Assert.Equal(new[] { "DoubleDraw", "TutorDraw", "StartingGoat", "StartingTrees", "StartingBones", "MinorStartingBones" },
                pages.FindAll(p => p.headerText.Contains("BOONS")).ConvertAll(p => p.pageId));
            // pages[abilities.Count] is the first entry after all the ability pages, which come
            // first in the list.
            Assert.Equal("APPENDIX XII, SUBSECTION VII - VARIABLE STATS 1", pages[abilities.Count].headerText);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// StartingGoat is the third boon in the order checked above, so its header ends with BOONS
        /// 3. MinorStartingBones is the last boon and so the last page of the book; a forward flip
        /// from it wraps around to ability page 1.
        /// </summary>
        [Fact]
        public void BoonPageShowsItsNameAndTextAndFlippingPastTheEndWraps()
        {
            book.OpenToBoonPage("StartingGoat");
            EngineHost.RunSeconds(0.3f);
            Assert.Equal(new[] { "APPENDIX XII, SUBSECTION VIII - BOONS 3", "Starting Goat", "Each battle starts with a Goat in a random empty slot." }, TopPage());

            book.OpenToBoonPage("MinorStartingBones");
            EngineHost.RunSeconds(0.3f);
            Key(KeyCode.RightArrow);
            Assert.EndsWith("ABILITIES 1", TopPage()[0]);
            AssertNoEngineErrors();
        }
    }
}
