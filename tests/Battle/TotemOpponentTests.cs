/*
 * Checks a totem opponent: its composite totem, with a Canine top and a bottom granting Flying,
 * puts Flying on the queued Wolf but not the Stoat. It also checks that the Wolf's stats layer
 * glows red and that the totem's glow, the cabin's hanging light and the player's slots turn red.
 * The build callback adds the host, registers the totem and its pieces under the Resources paths
 * the opponent loads, and gives the table dust and the cabin its two lights. An encounter of
 * opponent type Totem, with one planned turn of two cards, is then started and run to the main
 * phase before the assertions.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    public class TotemOpponentTests : EngineTest
    {
        [Fact]
        public void TotemInscribesItsSigilOnQueuedCardsOfItsTribeAndTurnsTheTableRed()
        {
            ProgressionData.SetMechanicLearned(MechanicsConcept.OpponentQueue);
            // Both concepts are marked learned before StartGame, so the opponent is set up with
            // them already known.
            ProgressionData.SetMechanicLearned(MechanicsConcept.OpponentTotems);
            Light hanging = null;
            BattleScene scene = BattleScene.Build(s =>
            {
                s.BuildLeshy();
                // The totem object itself is registered below, not made into a prefab, so the
                // opponent instantiates from this object.
                GameObject totem = new GameObject("CompositeTotem_Opponent");
                totem.AddComponent<Animator>();
                OpponentTotem opponentTotem = totem.AddComponent<OpponentTotem>();
                Set(opponentTotem, "topPieceParent", new GameObject("Top").transform);
                Set(opponentTotem, "bottomPieceParent", new GameObject("Bottom").transform);
                GameObject effect = new GameObject("RedGlow");
                effect.transform.SetParent(totem.transform);
                // The glow starts inactive, so the activeSelf check at the end shows the opponent
                // switched it on.
                effect.SetActive(false);
                Set(opponentTotem, "effects", new List<GameObject> { effect });
                Resources.Register("Prefabs/Items/CompositeTotem_Opponent", totem);
                // The top's path is built from the enum name of Tribe.Canine; both pieces reuse
                // the shape made by Tests.Sigils.TotemTests.Piece.
                Resources.Register("Prefabs/Items/TotemPieces/TotemTop_" + Tribe.Canine, EngineHost.MakePrefab(Tests.Sigils.TotemTests.Piece("TotemTop")));
                Resources.Register("Prefabs/Items/TotemPieces/TotemBottom_CardGainAbility", EngineHost.MakePrefab(Tests.Sigils.TotemTests.Piece("TotemBottom")));
                Set(Object.FindObjectOfType<TableVisualEffectsManager>(), "dustParticles", new GameObject("Dust").AddComponent<ParticleSystem>());
                CabinManager cabin = new GameObject("Cabin").AddComponent<CabinManager>();
                // Kept outside the callback so its colour can be checked after the game starts.
                hanging = new GameObject("HangingLight").AddComponent<Light>();
                Set(cabin, "hangingLight", hanging);
                Set(cabin, "hangingCardsLight", new GameObject("CardsLight").AddComponent<Light>());
            });
            EncounterData encounter = new EncounterData { opponentType = Opponent.Type.Totem };
            // The top selects the tribe and the bottom the sigil it grants.
            encounter.opponentTotem = new TotemItemData { top = new TotemTopData(Tribe.Canine), bottom = new TotemDefinition { tribe = Tribe.Canine, ability = Ability.Flying }.MakeBottom() };
            // One planned turn holding both cards, so both are in the opponent's queue by the main
            // phase.
            encounter.opponentTurnPlan.Add(new List<CardInfo> { CardLoader.GetCardByName("Wolf"), CardLoader.GetCardByName("Stoat") });
            scene.Turns.StartGame(encounter);
            scene.RunUntilMainPhase();

            Assert.IsType<TotemOpponent>(scene.Turns.Opponent);
            PlayableCard wolf = scene.Turns.Opponent.Queue.Find(c => c.Info.name == "Wolf");
            PlayableCard stoat = scene.Turns.Opponent.Queue.Find(c => c.Info.name == "Stoat");
            Assert.True(wolf.HasAbility(Ability.Flying));
            // Exactly one totem mod, so the sigil is not applied twice to the same card.
            Assert.Single(wolf.TemporaryMods.FindAll(m => m.fromTotem));
            Assert.Equal(GameColors.Instance.glowRed, wolf.StatsLayer.Material.GetColor("_EmissionColor"));
            Assert.False(stoat.HasAbility(Ability.Flying));
            Assert.True(Object.FindObjectOfType<OpponentTotem>().transform.Find("RedGlow").gameObject.activeSelf);
            Assert.Equal(GameColors.Instance.glowRed, hanging.color);
            // The expected slot colour is darkRed with its alpha set to 0.5.
            Color slotColor = GameColors.Instance.darkRed;
            slotColor.a = 0.5f;
            Assert.Equal(slotColor, scene.PlayerSlots[0].GetComponentInChildren<MeshRenderer>().material.color);
            AssertNoEngineErrors();
        }
    }
}
