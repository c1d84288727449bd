/*
 * Builds a battle whose card prefab carries one sigil icon and whose table holds a Part 1 rule
 * book with a single range of ability pages, then checks that right-clicking a placed card's sigil
 * opens the book at that sigil's page. AddIconsAndBook is passed to BattleScene.Build as extra
 * setup and reuses the book and page builders of RulebookTests.
 */
using System.Collections.Generic;
using DiskCardGame;
using Tests.Battle;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
    public class RulebookSigilTests : EngineTest
    {
        /// <summary>
        /// The paper card prefab gets the sigil icons that lie over its face (one group for one
        /// sigil), and the table gets the Part 1 rule book with its sigil pages. The camera rig
        /// has the name the book's view offset looks for.
        /// </summary>
        private static void AddIconsAndBook(BattleScene s)
        {
            Get<Transform>(s.Views, "cameraParent").name = "PixelCameraParent";
            GameObject iconsObj = new GameObject("AbilityIcons");
            iconsObj.transform.SetParent(s.CardPrefab.transform, false);
            GameObject group = new GameObject("Group1");
            group.transform.SetParent(iconsObj.transform, false);
            GameObject icon = new GameObject("Icon");
            icon.transform.SetParent(group.transform, false);
            // The collider gives the icon a shape for the hover below to land on.
            icon.AddComponent<BoxCollider>();
            icon.AddComponent<AbilityIconInteractable>();
            // The only icon group the card offers is this one, holding the one icon.
            Set(iconsObj.AddComponent<CardAbilityIcons>(), "defaultIconGroups", new List<GameObject> { group });

            // A single ability range is enough here: only a sigil page is opened.
            RulebookTests.BuildBook(AbilityMetaCategory.Part1Rulebook, new List<PageRangeInfo>
            {
                RulebookTests.Range(PageRangeType.Abilities, RulebookTests.Page<AbilityPage>(p =>
                {
                    GameObject content = new GameObject("Content");
                    content.transform.SetParent(p.transform);
                    AbilityPageContent pageContent = content.AddComponent<AbilityPageContent>();
                    Set(pageContent, "iconRenderer", content.AddComponent<MeshRenderer>());
                    Set(pageContent, "nameTextMesh", RulebookTests.Mesh("Name", content));
                    Set(pageContent, "descriptionTextMesh", RulebookTests.Mesh("Description", content));
                    Set(p, "mainAbilityGroup", pageContent);
                })),
            });
        }

        /// <summary>
        /// The rule book mechanic is marked as learned before the scene is built. A Bee goes into
        /// player slot 1; hovering its icon, tapping Mouse1 (the right mouse button) and waiting
        /// 0.4 s should leave the book shown with the Airborne page on top.
        /// </summary>
        [Fact]
        public void AltClickingACardsSigilOnTheBoardOpensTheRuleBookAtThatSigil()
        {
            ProgressionData.SetMechanicLearned(MechanicsConcept.Rulebook);
            BattleScene scene = BattleScene.Build(AddIconsAndBook);
            scene.StartBattle();
            PlayableCard bee = scene.PutCard("Bee", scene.PlayerSlots[1]);
            AbilityIconInteractable icon = bee.GetComponentInChildren<AbilityIconInteractable>();

            scene.Hover(icon);
            Input.TapKey(KeyCode.Mouse1);
            EngineHost.RunSeconds(0.4f);

            RuleBookController book = RuleBookController.Instance;
            Assert.True(book.Shown);
            // topPage is the flipper's current upper page; the name mesh of its ability content
            // holds the rulebook name of the sigil.
            Transform top = Get<Transform>(book.GetComponentInChildren<RulebookPageFlipper>(), "topPage");
            Assert.Equal("Airborne", Get<TextMeshPro>(top.GetComponentInChildren<AbilityPageContent>(), "nameTextMesh").text);
            AssertNoEngineErrors();
        }
    }
}
