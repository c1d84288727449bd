/*
 * Checks Part 3 card visuals in the cabin scene: how a disk card's shield, cracks, animator state
 * and screen react to damage and death, and how a bounty hunter's portrait is assembled from the
 * features it rolled. Part3Scene fills the Part 3 save deck with four Automatons, clears the
 * rigged draws and builds the Part3_Cabin scene, with an optional callback for extra setup during
 * the build. Assertions read child objects, materials and animator states directly.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    public class DiskCardTests : EngineTest
    {
        private static BattleScene Part3Scene(System.Action<BattleScene> extra = null)
        {
            // Filling the Part 3 deck and clearing riggedDraws come before BuildScene, so the
            // battle deals from a known deck.
            BattleScene.FillDeck(Part3SaveData.Data.deck, "Automaton", "Automaton", "Automaton", "Automaton");
            Part3SaveData.Data.riggedDraws.Clear();
            return BattleScene.BuildScene("Part3_Cabin", extra);
        }

        [Fact]
        public void DiskCardCracksWhenHitShowsItsShieldAndEnergyCellsAndShutsDownOnDeath()
        {
            BattleScene scene = Part3Scene();
            scene.StartBattle();
            // The DeathShield modification gives the card a shield for the first hit. A few frames
            // are then run so the card's visuals can refresh before they are read.
            PlayableCard bot = scene.PutCard("Automaton", scene.PlayerSlots[0], i => i.Mods.Add(new CardModificationInfo(Ability.DeathShield)));
            EngineHost.RunFrames(5);
            Transform anim = bot.Anim.transform;
            Assert.True(anim.Find("Shield").gameObject.activeSelf);
            // The test checks the emission of the energy cell materials: index 2 must be black and
            // index 3 lit.
            Material[] cells = anim.Find("StatsLayer/EnergyCells").GetComponent<Renderer>().materials;
            Assert.Equal(Color.black, cells[2].GetColor("_EmissionColor"));
            Assert.NotEqual(Color.black, cells[3].GetColor("_EmissionColor"));

            // The first point of damage takes the shield away.
            scene.Run(bot.TakeDamage(1, null));
            Assert.False(anim.Find("Shield").gameObject.activeSelf);
            // The second hit lands on the card itself, which should show exactly one of the three
            // crack objects and leave the animator in take_hit.
            scene.Run(bot.TakeDamage(1, null));
            Assert.Single(new List<Transform> { anim.Find("Crack0"), anim.Find("Crack1"), anim.Find("Crack2") }.FindAll(c => c.gameObject.activeSelf));
            Assert.Equal("take_hit", anim.GetComponent<Animator>().CurrentStateName);

            // Five more damage kills the card: the animator moves to die and the screen's emission
            // goes black.
            scene.Run(bot.TakeDamage(5, null));
            Assert.Equal("die", anim.GetComponent<Animator>().CurrentStateName);
            Assert.Equal(Color.black, anim.Find("Screen").GetComponent<Renderer>().material.GetColor("_EmissionColor"));
            AssertNoEngineErrors();
        }

        [Fact]
        public void BountyHunterFaceIsBuiltFromItsFourRolledFeatures()
        {
            BattleScene scene = Part3Scene(s =>
            {
                GameObject portrait = new GameObject("BountyHunterPortrait");
                BountyHunterPortrait hunter = portrait.AddComponent<BountyHunterPortrait>();
                foreach (string part in new[] { "face", "hat", "mouth", "eyes" })
                {
                    GameObject obj = new GameObject(part);
                    obj.transform.SetParent(portrait.transform);
                    Set(hunter, part, obj.AddComponent<SpriteRenderer>());
                }
                Resources.Register("Prefabs/Cards/AnimatedPortraits/BountyHunterPortrait", portrait);
            });
            // The card data was loaded (new save) before the prefab existed: link it as loading the
            // card's "animatedPortrait" path now would.
            Set(ScriptableObjectLoader<CardInfo>.AllData.Find(c => c.name == "!BOUNTYHUNTER_BASE"), "animatedPortrait", Resources.Load<GameObject>("Prefabs/Cards/AnimatedPortraits/BountyHunterPortrait"));
            // Learning the bounty mechanic and setting the bounty and the count of battles since
            // the last hunter are the conditions under which the generator is asked to add a
            // hunter.
            ProgressionData.SetMechanicLearned(MechanicsConcept.Part3Bounty);
            Part3SaveData.Data.bounty = 45;
            Part3SaveData.Data.battlesSinceBountyHunter = 5;
            // Six turns, each with a single LeapBot, give the generator a plan it can put the
            // hunter into.
            List<List<CardInfo>> plan = new List<List<CardInfo>>();
            for (int i = 0; i < 6; i++)
            {
                plan.Add(new List<CardInfo> { CardLoader.GetCardByName("LeapBot") });
            }
            BountyHunterGenerator.TryAddBountyHunterToTurnPlan(plan);
            // Finds the turn that holds the hunter card, then the hunter card within it.
            CardInfo hunterInfo = plan.Find(t => t.Exists(c => c.name == "!BOUNTYHUNTER_BASE")).Find(c => c.name == "!BOUNTYHUNTER_BASE");
            // The features the generator rolled live in the modification whose bountyHunterInfo is
            // set.
            BountyHunterInfo features = hunterInfo.Mods.Find(m => m.bountyHunterInfo != null).bountyHunterInfo;

            PlayableCard hunter = CardSpawner.SpawnPlayableCard(hunterInfo);
            EngineHost.RunFrames(3);

            // The portrait is rendered through the live render camera for the card's stats layer,
            // so the portrait's children are read there.
            BountyHunterPortrait shown = scene.RenderCamera.GetLiveRenderCamera(hunter.StatsLayer).GetComponentInChildren<BountyHunterPortrait>();
            // Feature indices start at 0 and sprite names at 1, so a faceIndex of 0 expects
            // "bountyhunter_face_1".
            Assert.Equal("bountyhunter_face_" + (features.faceIndex + 1), Get<SpriteRenderer>(shown, "face").sprite.name);
            Assert.Equal("bountyhunter_hat_" + (features.hatIndex + 1), Get<SpriteRenderer>(shown, "hat").sprite.name);
            Assert.Equal("bountyhunter_eyes_" + (features.eyesIndex + 1), Get<SpriteRenderer>(shown, "eyes").sprite.name);
            // The mouth is only checked to fall in the range 0 to 3; its sprite name is not
            // compared.
            Assert.InRange(features.mouthIndex, 0, 3);
            AssertNoEngineErrors();
        }
    }
}
