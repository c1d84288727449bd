/*
 * Checks table props, each built alone through Make with private fields filled in by Set. The
 * props are the candle flicker, a Morse light, Grimora's scales, the gem lights, the duel disk,
 * the finale glitch models and the moon portrait. Each test advances simulated time, then reads
 * light intensity, object activity, angles, materials or animator states.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    public class TableVisualsTests : EngineTest
    {
        [Fact]
        public void CandleLightFlickersAboveItsBaseIntensityEachTick()
        {
            // The Light component is added in the Make callback so the flicker component can find
            // it.
            FlickerLight flicker = Make<FlickerLight>("Light", f => f.gameObject.AddComponent<Light>());
            Light light = flicker.GetComponent<Light>();
            List<float> seen = new List<float>();
            EngineHost.RunSeconds(0.5f);
            // After a half-second warm-up, intensity is sampled once a second. Each sample must
            // lie within 4.75..5.25, and at least two samples must differ.
            for (int i = 0; i < 5; i++)
            {
                EngineHost.RunSeconds(1f);
                seen.Add(light.intensity);
                Assert.InRange(light.intensity, 4.75f, 5.25f);
            }
            Assert.True(new HashSet<float>(seen).Count > 1);
            AssertNoEngineErrors();
        }

        [Fact]
        public void MorseLightBlinksItsMessageOnAndOff()
        {
            GameObject bulb = null;
            MorseCodeFlickerLight morse = Make<MorseCodeFlickerLight>("Morse", m =>
            {
                bulb = new GameObject("Bulb");
                AudioKeyframeEvents events = m.gameObject.AddComponent<AudioKeyframeEvents>();
                Set(events, "events", new List<AudioKeyframeEvents.KeyframeEvent> { new AudioKeyframeEvents.KeyframeEvent { id = "on", soundId = "light_on" } });
                Set(m, "flickerObject", bulb);
                Set(m, "audioEvents", events);
                Set(m, "turnOnKeyframeEvent", "on");
                Set(m, "message", "E");
                Set(m, "timerDuration", 0.5f);
            });
            List<bool> states = new List<bool>();
            // Sixteen samples taken every 0.5 seconds cover two eight-sample cycles. "E" shows as
            // one on sample followed by seven off samples, and the second cycle must repeat the
            // first.
            for (int i = 0; i < 16; i++)
            {
                EngineHost.RunSeconds(0.5f);
                states.Add(bulb.activeSelf);
            }

            Assert.Equal(new[] { true, false, false, false, false, false, false, false }, states.GetRange(0, 8).ToArray());
            Assert.Equal(states.GetRange(0, 8), states.GetRange(8, 8));
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(2, 12f, 32f)]
        [InlineData(-9, -30f, -80f)]
        public void GrimoraScalesTiltSixDegreesAndTheirPointerSixteenAPoint(int weight, float arms, float pointer)
        {
            GrimoraScales scales = Make<GrimoraScales>("GrimoraScales", s =>
            {
                Set(s, "rotator", new GameObject("Rotator").transform);
                Set(s, "pointer", new GameObject("Pointer").transform);
                Set(s, "anim", s.gameObject.AddComponent<Animator>());
                Set(s, "highlightedInteractable", s.gameObject.AddComponent<HighlightedInteractable>());
            });

            scales.ShowBalance(weight, false);
            EngineHost.RunSeconds(0.5f);

            // Local copy of the signed-angle fold, so 348 reads as -12.
            float Signed(float a) => a > 180f ? a - 360f : a;
            Assert.Equal(arms, Signed(Get<Transform>(scales, "rotator").localEulerAngles.x), 2);
            Assert.Equal(pointer, Signed(Get<Transform>(scales, "pointer").localEulerAngles.x), 2);
            AssertNoEngineErrors();
        }

        [Fact]
        public void GemLightsFlickerToTheirNewColourAndInvalidGemsGlowWhite()
        {
            Color lit = new Color(0f, 1f, 0f);
            Color dark = Color.black;
            Color invalid = new Color(1f, 0f, 0f);
            // The white material is kept so the invalid gem can be checked by reference.
            Material white = new Material();
            List<Renderer> gems = new List<Renderer>();
            GemsModule module = Make<GemsModule>("Gems", m =>
            {
                for (int i = 0; i < 3; i++)
                {
                    gems.Add(new GameObject("Gem" + i).AddComponent<MeshRenderer>());
                }
                Set(m, "gemRenderers", gems);
                Set(m, "defaultMat", new Material());
                Set(m, "whiteEmissionMat", white);
                m.baseGemColor = lit;
                m.darkGemColor = dark;
                m.invalidGemColor = invalid;
            });
            // All gems start off, so the next step only has to light one.
            module.SetAllGemsOn(false, true);

            // Orange maps to renderer index 1, which flickers to baseGemColor within half a
            // second.
            module.SetGemOn(GemType.Orange, true);
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(lit, gems[1].material.GetColor("_EmissionColor"));

            // An invalid colour on gem 0 swaps its material for the white-emission one, checked
            // with Same.
            module.SetGemColors(new List<Color> { invalid, dark, dark }, true);
            Assert.Same(white, gems[0].material);
            AssertNoEngineErrors();
        }

        [Fact]
        public void DuelDiskRetractsOutsideTheWizardBattleViews()
        {
            BattleScene scene = BattleScene.Build();
            MagnificusDuelDisk disk = null;
            EngineHost.Build(() =>
            {
                disk = new GameObject("DuelDisk").AddComponent<MagnificusDuelDisk>();
                // A retract amount of 2 means the disk should sit at z = -2 when retracted and at
                // z = 0 when out.
                Set(disk, "retractAmountZ", 2f);
                Set(disk, "emissiveRenderers", new List<Renderer>());
            });
            // One frame lets the new disk start up before any view change.
            EngineHost.RunFrame();

            scene.Views.SwitchToView(View.Board);
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(-2f, disk.transform.position.z, 3);
            scene.Views.SwitchToView(View.WizardBattleSlots);
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(0f, disk.transform.position.z, 3);
            AssertNoEngineErrors();
        }

        [Fact]
        public void FinaleModelsGlitchOutAndAreDestroyed()
        {
            Transform models = null;
            FinaleGlitchModels glitch = Make<FinaleGlitchModels>("Finale", f =>
            {
                models = new GameObject("Models").transform;
                new GameObject("Model").AddComponent<MeshRenderer>().transform.SetParent(models);
                Set(f, "modelsParent", models);
            });

            glitch.GlitchModels();
            EngineHost.RunFrame();
            // One frame after GlitchModels, the child's material name starts with "Glitch".
            Assert.StartsWith("Glitch", models.GetComponentInChildren<Renderer>().material.name);
            EngineHost.RunSeconds(0.5f);
            // Half a second later the models parent is destroyed, which Unity's == null detects.
            Assert.True(models == null);
            AssertNoEngineErrors();
        }

        [Fact]
        public void MoonPortraitSpawnsOrbitersAndPlaysItsDestroyAnimation()
        {
            MoonAnimatedPortrait moon = Make<MoonAnimatedPortrait>("Moon", m =>
            {
                GameObject orbiter = new GameObject("Orbiter");
                // The orbiter template is kept inactive, yet the second spawned copy must be
                // active.
                orbiter.SetActive(false);
                Set(m, "orbitParent", new GameObject("Orbit").transform);
                Set(m, "orbitingObject", orbiter);
                m.gameObject.AddComponent<Animator>();
            });

            // Two spawns should leave exactly two children under the orbit parent.
            moon.InstantiateOrbitingObject();
            moon.InstantiateOrbitingObject();
            moon.PlayDestroyAnimation();

            Transform orbit = Get<Transform>(moon, "orbitParent");
            Assert.Equal(2, orbit.childCount);
            Assert.True(orbit.GetChild(1).gameObject.activeSelf);
            // PlayDestroyAnimation switches the portrait's animator to the destroy state.
            Assert.Equal("destroy", moon.GetComponent<Animator>().CurrentStateName);
            AssertNoEngineErrors();
        }
    }
}
