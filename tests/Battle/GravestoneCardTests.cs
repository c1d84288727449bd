/*
 * Checks gravestone card visuals: whether a gravestone's death glitches out or crumbles, and how
 * the gravestone face displays cost, name shadow and portrait. MakeGravestone builds a
 * PlayableCard by hand with an Animator and a GravestoneCardAnimationController, sets the
 * controller's private fields through reflection to fresh child objects, and then gives the card
 * Skeleton's info. The death test picks a random seed so the animation takes the branch it wants,
 * and the face test installs a GravestoneCardDisplayer on the scene's render camera before
 * creating the card.
 */
using System.Collections.Generic;
using DiskCardGame;
using ntw.CurvedTextMeshPro;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    public class GravestoneCardTests : EngineTest
    {
        private static PlayableCard MakeGravestone(BattleScene scene)
        {
            PlayableCard card = null;
            // The objects are created inside EngineHost.Build. The death particles start inactive
            // under the anim object, and the fade material is named GravestoneFade so its use can
            // be checked later.
            EngineHost.Build(() =>
            {
                GameObject obj = new GameObject("GravestoneCard");
                obj.AddComponent<BoxCollider>();
                card = obj.AddComponent<PlayableCard>();
                GameObject animObj = new GameObject("Anim");
                animObj.transform.SetParent(obj.transform);
                animObj.AddComponent<Animator>();
                GravestoneCardAnimationController anim = animObj.AddComponent<GravestoneCardAnimationController>();
                GameObject face = new GameObject("Gravestone");
                face.transform.SetParent(animObj.transform);
                Set(anim, "cardRenderer", face.AddComponent<MeshRenderer>());
                Set(anim, "statsLater", face.AddComponent<GravestoneRenderStatsLayer>());
                Set(anim, "armAnim", new GameObject("Arm").AddComponent<Animator>());
                Set(anim, "damageMarks", new GameObject("DamageMarks").AddComponent<MeshRenderer>());
                Set(anim, "damageParticles", new GameObject("Damage").AddComponent<ParticleSystem>());
                GameObject death = new GameObject("DeathParticles");
                death.transform.SetParent(animObj.transform);
                death.SetActive(false);
                Set(anim, "deathParticles", death.AddComponent<ParticleSystem>());
                Set(anim, "fadeMaterial", new Material { name = "GravestoneFade" });
            });
            card.SetInfo(CardLoader.GetCardByName("Skeleton"));
            return card;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AboutOneGravestoneDeathInThreeGlitchesOutInsteadOfCrumbling(bool glitch)
        {
            BattleScene scene = BattleScene.Build();
            PlayableCard card = MakeGravestone(scene);
            EngineHost.RunFrames(5);
            // Searches for the first seed whose first Random.value falls on the wanted side of
            // 0.33, then reseeds so that the death animation draws that same value.
            int seed = 0;
            Random.InitState(seed);
            while ((Random.value < 0.33f) != glitch)
            {
                Random.InitState(++seed);
            }
            Random.InitState(seed);

            card.Anim.PlayDeathAnimation(false);
            EngineHost.RunSeconds(1f);

            Transform face = card.Anim.transform.Find("Gravestone");
            // In the glitch case the Gravestone face object is gone from under the anim.
            Assert.Equal(glitch, face == null);
            if (!glitch)
            {
                Assert.Equal("die", card.Anim.GetComponent<Animator>().CurrentStateName);
                // StartsWith is used because Unity adds a suffix to a material's name when it
                // makes an instance copy.
                Assert.StartsWith("GravestoneFade", card.StatsLayer.Material.name);
                // After crumbling, no DeathParticles child is left under the anim.
                Assert.Null(card.Anim.transform.Find("DeathParticles"));
            }
            AssertNoEngineErrors();
        }

        [Fact]
        public void GravestoneFaceShowsItsBonesCostAndNameShadowWithAnEmissivePortrait()
        {
            BattleScene scene = BattleScene.Build();
            GravestoneCardDisplayer displayer = null;
            EngineHost.Build(() =>
            {
                // A displayer is created, its extra gravestone fields are filled, and it is set on
                // the render camera before the card exists, so the card renders through it.
                displayer = BattleScene.MakeDisplayer<GravestoneCardDisplayer>(null);
                Set(displayer, "portraitShadow", new GameObject("Shadow").AddComponent<SpriteRenderer>());
                Set(displayer, "emissionBlocker", new GameObject("Blocker").AddComponent<SpriteRenderer>());
                Set(displayer, "titleShadow", new GameObject("TitleShadow").AddComponent<TextMeshPro>());
                Set(displayer, "costText", new GameObject("Cost").AddComponent<TextMeshPro>());
                Set(displayer, "costShadow", new GameObject("CostShadow").AddComponent<TextMeshPro>());
                Set(displayer, "curvedText", new List<TextProOnACurve> { new GameObject("Curved").AddComponent<TextProOnACurve>() });
            });
            Set(scene.RenderCamera, "cardDisplayer", displayer);
            PlayableCard card = MakeGravestone(scene);
            card.SetInfo(CardLoader.GetCardByName("Bonehound"));
            EngineHost.RunFrames(5);

            CardInfo info = CardLoader.GetCardByName("Bonehound");
            // The cost text shows the bones cost as a number, the title shadow shows the localized
            // name and the portrait shadow shows the portrait sprite.
            Assert.Equal(info.BonesCost.ToString(), Get<TextMeshPro>(displayer, "costText").text);
            Assert.Equal(info.DisplayedNameLocalized, Get<TextMeshPro>(displayer, "titleShadow").text);
            Assert.Equal(info.portraitTex, Get<SpriteRenderer>(displayer, "portraitShadow").sprite);
            // The stats layer material must have a render texture assigned, which comes from the
            // displayer's output.
            Assert.NotNull(card.StatsLayer.Material.GetTexture("_RenderTexture"));
            AssertNoEngineErrors();
        }
    }
}
