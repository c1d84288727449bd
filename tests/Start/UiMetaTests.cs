/*
 * Drives small UI components through the engine host. Each test sets save, run or story state,
 * builds components whose private fields are filled by Set, advances frames with
 * EngineHost.RunFrame, and then reads back what the component showed. The conditional-object
 * theory checks its target before and after its condition is made to hold, for four kinds of
 * condition. The last two tests call the colour palette and the mechanic graph directly and run no
 * frames.
 */
using System.Collections.Generic;
using DiskCardGame;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// Small UI pieces: the autosave indicator, objects shown on a condition, the avatar figurine and the currency
    /// tabs.
    /// </summary>
    public class UiMetaTests : EngineTest
    {
        [Fact]
        public void AutosaveIndicatorPlaysOnEverySaveUntilDestroyed()
        {
            Animator anim = null;
            // The callback adds an Animator to the indicator's object, writes it into the private
            // anim field and keeps it in the local for the checks below.
            AutoSaveUI ui = Make<AutoSaveUI>("AutoSave", a => Set(a, "anim", anim = a.gameObject.AddComponent<Animator>()));

            SaveManager.SaveToFile(false);
            Assert.Equal("save", anim.CurrentStateName);
            SaveManager.SaveToFile(false);
            // The second save must play the state again rather than be skipped, so two entries are
            // expected.
            Assert.Equal(2, anim.PlayedStates.Count);

            Object.Destroy(ui.gameObject);
            // Object.Destroy takes effect at the end of the frame, so a frame runs before the next
            // save. That save must log no engine errors even though the indicator is gone.
            EngineHost.RunFrame();
            SaveManager.SaveToFile(false);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData("runs", true)]
        [InlineData("runs", false)]
        [InlineData("mechanic", true)]
        [InlineData("flag", false)]
        [InlineData("holo", true)]
        public void ConditionalObjectsShowWhenTheirConditionHoldsOrInvertedWhenItDoesNot(string condition, bool activeIfMet)
        {
            GameObject target = null;
            ActiveIfCondition shown = null;
            EngineHost.Build(() =>
            {
                GameObject obj = new GameObject("Conditional");
                target = new GameObject("Target");
                switch (condition)
                {
                    case "runs":
                        shown = obj.AddComponent<ActiveAfterAmountOfRuns>();
                        Set(shown, "numRuns", 2);
                        break;
                    case "mechanic":
                        shown = obj.AddComponent<ActiveIfMechanicLearned>();
                        Set(shown, "mechanic", MechanicsConcept.AltInput);
                        break;
                    case "flag":
                        shown = obj.AddComponent<ActiveIfStoryFlag>();
                        Set(shown, "storyFlag", StoryEvent.BasicTutorialCompleted);
                        break;
                    default:
                        shown = obj.AddComponent<ActiveIfHoloMapZone>();
                        // The zone id is the player's current saved world, lower-cased, so the
                        // zone already matches. The test later makes the condition hold by
                        // changing the game state.
                        Set(shown, "zoneId", Part3SaveData.Data.playerPos.worldId.ToLower());
                        GameFlowManager flow = new GameObject("GameFlow").AddComponent<GameFlowManager>();
                        // It is disabled so none of its per-frame updates run. The test sets its
                        // state by hand further down.
                        flow.enabled = false;
                        break;
                }
                // Every kind checks its condition each frame, so each RunFrame below re-evaluates
                // it.
                Set(shown, "activeIfConditionMet", true);
                Set(shown, "checkConditionEveryFrame", true);
                Set(shown, "targetObject", target);
            });
            // The row's value is written after the build. With false, the target is shown while
            // the condition is unmet and hidden once it is met.
            Set(shown, "activeIfConditionMet", activeIfMet);
            EngineHost.RunFrame();
            Assert.Equal(!activeIfMet, target.activeSelf);

            // Each branch makes its condition hold. Two new Part 1 runs reach numRuns 2, and
            // learning AltInput or completing the tutorial matches the configured value. Entering
            // FirstPerson3D completes the holo-zone case.
            if (condition == "runs")
            {
                SaveManager.SaveFile.NewPart1Run();
                SaveManager.SaveFile.NewPart1Run();
            }
            else if (condition == "mechanic")
            {
                ProgressionData.SetMechanicLearned(MechanicsConcept.AltInput);
            }
            else if (condition == "flag")
            {
                StoryEventsData.SetEventCompleted(StoryEvent.BasicTutorialCompleted);
            }
            else
            {
                GameFlowManager.Instance.CurrentGameState = GameState.FirstPerson3D;
            }
            EngineHost.RunFrame();
            Assert.Equal(activeIfMet, target.activeSelf);
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheFigurineTakesTheSavedPlayerAvatar()
        {
            RunState.Run.playerAvatarHead = CompositeFigurine.FigurineType.Robot;
            RunState.Run.playerAvatarArms = CompositeFigurine.FigurineType.Chief;
            RunState.Run.playerAvatarBody = CompositeFigurine.FigurineType.Wildling;
            List<CompositeFigurine.FigurineData> figurines = new List<CompositeFigurine.FigurineData>();
            // One entry per figurine type, up to NUM_FIGURINES. Each material is named "mat" plus
            // the type's integer value, so the assertions can tell which type's material a
            // renderer took.
            for (int i = 0; i < (int)CompositeFigurine.FigurineType.NUM_FIGURINES; i++)
            {
                figurines.Add(new CompositeFigurine.FigurineData { type = (CompositeFigurine.FigurineType)i, material = new Material((Shader)null) { name = "mat" + i }, headMesh = new Mesh(), armsMesh = new Mesh(), bodyMesh = new Mesh() });
            }
            Renderer head = null;
            Renderer arms = null;
            Renderer body = null;
            Make<CompositeFigurine>("Figurine", f =>
            {
                Set(f, "figurines", figurines);
                Set(f, "generateAsPlayer", true);
                // Each part gets a child object whose renderer and filter go into fields named
                // from the part. For example, "head" fills headRenderer and headFilter.
                foreach (string part in new[] { "head", "arms", "body" })
                {
                    GameObject obj = new GameObject(part);
                    obj.transform.SetParent(f.transform);
                    Set(f, part + "Renderer", obj.AddComponent<MeshRenderer>());
                    Set(f, part + "Filter", obj.AddComponent<MeshFilter>());
                }
                head = Get<Renderer>(f, "headRenderer");
                arms = Get<Renderer>(f, "armsRenderer");
                body = Get<Renderer>(f, "bodyRenderer");
            });

            EngineHost.RunFrame();

            // Head, arms and body were saved as three different types, so each renderer must hold
            // its own part's material. Only the start of the material's name is compared.
            Assert.StartsWith("mat" + (int)CompositeFigurine.FigurineType.Robot, head.sharedMaterial.name);
            Assert.StartsWith("mat" + (int)CompositeFigurine.FigurineType.Chief, arms.sharedMaterial.name);
            Assert.StartsWith("mat" + (int)CompositeFigurine.FigurineType.Wildling, body.sharedMaterial.name);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(1)]
        [InlineData(3)]
        public void CurrencyTabsShowTheirPartsCurrency(int part)
        {
            TextMeshPro text = null;
            // The two parts get different amounts, 7 and 12, so the shown text proves which save
            // the tab read.
            RunState.Run.currency = 7;
            Part3SaveData.Data.currency = 12;
            EngineHost.Build(() =>
            {
                GameObject obj = new GameObject("Tab");
                CurrencyTab tab = part == 1 ? obj.AddComponent<CurrencyTabPart1>() : (CurrencyTab)obj.AddComponent<CurrencyTabPart3>();
                Set(tab, "currencyText", text = obj.AddComponent<TextMeshPro>());
            });

            EngineHost.RunFrame();

            Assert.Equal(part == 1 ? "7" : "12", text.text);
            AssertNoEngineErrors();
        }

        [Fact]
        public void PaletteLoadsFromItsDataAndColoursRichText()
        {
            GameColors colors = GameColors.Instance;

            Assert.NotEqual(colors.nearBlack, colors.nearWhite);
            Assert.Equal(1f, colors.nearBlack.a);
            // The character is expected to be wrapped in a rich-text colour tag whose hex is the
            // colour's RGBA string.
            Assert.Equal("<color=#" + ColorUtility.ToHtmlStringRGBA(colors.red) + ">x</color>", GameColors.ColorCharacter('x', colors.red));
        }

        [Fact]
        public void AMechanicNodeIsSatisfiedOnceItsMechanicAndItsPrerequisitesAreLearned()
        {
            MechanicNode first = ScriptableObject.CreateInstance<MechanicNode>();
            first.mechanic = MechanicsConcept.AltInput;
            MechanicNode second = ScriptableObject.CreateInstance<MechanicNode>();
            second.mechanic = MechanicsConcept.Rulebook;
            // Linking second's prerequisite port to first's dependant port makes first a
            // prerequisite of second.
            second.GetPort("prerequisite").Connect(first.GetPort("dependant"));

            ProgressionData.SetMechanicLearned(MechanicsConcept.Rulebook);
            // Second's own mechanic is learned but its prerequisite's is not, so it must still be
            // unsatisfied. Learning AltInput then satisfies both nodes.
            Assert.False(second.IsSatisfied());
            ProgressionData.SetMechanicLearned(MechanicsConcept.AltInput);
            Assert.True(second.IsSatisfied());
            Assert.True(first.IsSatisfied());
        }
    }
}
