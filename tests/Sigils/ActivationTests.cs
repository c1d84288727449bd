/*
 * Builds a 3D battle in Part3_Cabin and checks that clicking an activated sigil's icon on the
 * board pays its energy and applies the ability. AddIcons gives the card prefab a CardAbilityIcons
 * that has one group with one clickable icon. After two turn ends, the test places an Automaton
 * modded with the stats-up-for-energy sigil and clicks it.
 */
using System.Collections.Generic;
using DiskCardGame;
using Tests.Battle;
using UnityEngine;
using Xunit;

namespace Tests.Sigils
{
    public class ActivationTests : EngineTest
    {
        /// <summary>
        /// The disk card gets the sigil icons that lie over its face: one group for one sigil.
        /// </summary>
        private static void AddIcons(BattleScene s)
        {
            GameObject iconsObj = new GameObject("AbilityIcons");
            iconsObj.transform.SetParent(s.CardPrefab.transform, false);
            CardAbilityIcons icons = iconsObj.AddComponent<CardAbilityIcons>();
            GameObject group = new GameObject("Group1");
            group.transform.SetParent(iconsObj.transform, false);
            GameObject icon = new GameObject("Icon");
            icon.transform.SetParent(group.transform, false);
            icon.AddComponent<BoxCollider>();
            icon.AddComponent<MeshRenderer>();
            icon.AddComponent<AbilityIconInteractable>();
            Set(icons, "defaultIconGroups", new List<GameObject> { group });
        }

        [Fact]
        public void ClickingAnActivatedSigilOnThe3DBoardPaysAndActs()
        {
            // The deck holds five Automatons and no rigged draws are set, so the turns draw from
            // this deck.
            BattleScene.FillDeck(Part3SaveData.Data.deck, "Automaton", "Automaton", "Automaton", "Automaton", "Automaton");
            Part3SaveData.Data.riggedDraws.Clear();
            ProgressionData.SetMechanicLearned(MechanicsConcept.OpponentQueue);
            ProgressionData.SetMechanicLearned(MechanicsConcept.Rulebook);
            BattleScene scene = BattleScene.BuildScene("Part3_Cabin", AddIcons);
            scene.StartBattle();
            // Two turn ends with draws raise the player's energy to the 3 that the check below
            // expects.
            scene.EndTurn(draw: true);
            scene.EndTurn(draw: true);
            PlayableCard card = scene.PutCard("Automaton", scene.PlayerSlots[0], i => i.Mods.Add(new CardModificationInfo(Ability.ActivatedStatsUpEnergy)));
            AbilityIconInteractable icon = card.GetComponentInChildren<AbilityIconInteractable>();
            Assert.Equal(3, scene.Resources.PlayerEnergy);

            scene.Click(icon);
            scene.RunUntil(() => scene.Triggers.StackSize == 0);

            // The clicked icon is bound to the modded sigil, which took all 3 energy and left the
            // Automaton at 3/3.
            Assert.Equal(Ability.ActivatedStatsUpEnergy, icon.Ability);
            Assert.Equal(0, scene.Resources.PlayerEnergy);
            Assert.Equal(3, card.Attack);
            Assert.Equal(3, card.Health);
            AssertNoEngineErrors();
        }
    }
}
