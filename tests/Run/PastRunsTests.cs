/*
 * Checks how saved past runs are shown in the cabin. It saves four runs, builds three figurines
 * and three hidden victory cards by hand, runs one frame, and then reads what the two display
 * components chose. Display fields are filled through Set, so the components find their figurines
 * and cards without any scene asset.
 */
using System.Collections.Generic;
using DiskCardGame;
using Tests.Battle;
using UnityEngine;
using Xunit;

namespace Tests.Run
{
    public class PastRunsTests : EngineTest
    {
        [Fact]
        public void TheNewestRunsStandAsFigurinesAndEachWonRunShowsItsNamedVictoryCard()
        {
            // Empty names mark lost runs, because completed is true only when the name is not
            // empty. Runs 0 ("Ada") and 2 ("Bo") are won; runs 1 and 3 are lost.
            string[] names = { "Ada", "", "Bo", "" };
            for (int i = 0; i < names.Length; i++)
            {
                // Run i gets head type i. That lets the figurine assertions tell which run each
                // figurine shows.
                SaveManager.SaveFile.pastRuns.Add(new RunState { completed = names[i] != "", deathcardName = names[i], playerAvatarHead = (CompositeFigurine.FigurineType)i });
            }
            List<CompositeFigurine.FigurineData> data = new List<CompositeFigurine.FigurineData>();
            for (int i = 0; i < (int)CompositeFigurine.FigurineType.NUM_FIGURINES; i++)
            {
                // Each figurine type's data carries a material named "mat" plus its index, so a
                // figurine's head material name identifies its run.
                data.Add(new CompositeFigurine.FigurineData { type = (CompositeFigurine.FigurineType)i, material = new Material((Shader)null) { name = "mat" + i } });
            }
            List<CompositeFigurine> figurines = new List<CompositeFigurine>();
            List<SelectableCard> cards = new List<SelectableCard>();
            // The cabin's card render camera draws the cards.
            Tests.Battle.BattleScene.Build(_ =>
            {
                for (int i = 0; i < 3; i++)
                {
                    CompositeFigurine figurine = BattleScene.Child<CompositeFigurine>("Figurine" + i, null);
                    Set(figurine, "figurines", data);
                    foreach (string part in new[] { "head", "arms", "body" })
                    {
                        Set(figurine, part + "Renderer", BattleScene.Child<MeshRenderer>(part, figurine.transform));
                        Set(figurine, part + "Filter", figurine.transform.Find(part).gameObject.AddComponent<MeshFilter>());
                    }
                    figurines.Add(figurine);
                    GameObject card = Object.Instantiate(TableScene.SelectableCardTemplate());
                    card.SetActive(false);
                    cards.Add(card.GetComponent<SelectableCard>());
                }
                Set(BattleScene.Obj("Figurines").AddComponent<PastFigurinesDisplay>(), "figurines", figurines);
                Set(BattleScene.Obj("VictoryCards").AddComponent<PastVictoryDeathcards>(), "victoryDeathcards", cards);
            });
            EngineHost.RunFrame();

            // With four runs and three figurines, the expected heads are mat1, mat2 and mat3, so
            // figurine i shows run i + 1 and run 0 is left out. StartsWith leaves room for
            // anything appended to the material name.
            for (int i = 0; i < 3; i++)
            {
                Assert.StartsWith("mat" + (i + 1), Get<Renderer>(figurines[i], "headRenderer").sharedMaterial.name);
            }
            // Hidden cards map to null. The two won runs fill the first two cards in save order,
            // "Ada" then "Bo", and the third card stays inactive.
            Assert.Equal(new[] { "Ada", "Bo", null }, cards.ConvertAll(c => c.gameObject.activeSelf ? c.RenderInfo.nameOverride : null));
            Assert.Equal("!DEATHCARD_VICTORY", cards[1].Info.name);
            AssertNoEngineErrors();
        }
    }
}
