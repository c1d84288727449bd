/*
 * Covers Part 3 battle rules in the cabin scene: the energy drone, bounty and coin rewards, the
 * robot scales, turn mods that overclock queued cards, the sniper's target mark, and P03's
 * surrender. Part3Scene resets the Part 3 deck to five Automatons, clears rigged draws, and learns
 * the opponent queue before building the scene. CellLit reports whether a drone cell has emission
 * enabled. Most tests start a battle, ring the bell or end turns, then poll with RunUntil under a
 * numeric cap before checking save data, faces and renderers.
 */
using System.Collections.Generic;
using DiskCardGame;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    public class Part3BattleTests : EngineTest
    {
        private static BattleScene Part3Scene()
        {
            BattleScene.FillDeck(Part3SaveData.Data.deck, "Automaton", "Automaton", "Automaton", "Automaton", "Automaton");
            Part3SaveData.Data.riggedDraws.Clear();
            ProgressionData.SetMechanicLearned(MechanicsConcept.OpponentQueue);
            return BattleScene.BuildScene("Part3_Cabin");
        }

        /// <summary>
        /// A cell counts as lit when its material has the _EMISSION keyword on. Cell indexes follow
        /// the drone's private cellRenderers list.
        /// </summary>
        private static bool CellLit(BattleScene scene, int cell)
        {
            return Get<List<Renderer>>(scene.Drone, "cellRenderers")[cell].material.IsKeywordEnabled("_EMISSION");
        }

        [Fact]
        public void EachPart3TurnOpensAnotherEnergyCellAndRefillsTheDrone()
        {
            BattleScene scene = Part3Scene();
            scene.StartBattle();
            Assert.IsType<Part3Opponent>(scene.Turns.Opponent);
            // The first turn opens one cell, so energy starts at 1 with only cell 0 lit.
            Assert.Equal(1, scene.Resources.PlayerEnergy);
            Assert.True(CellLit(scene, 0));
            Assert.False(CellLit(scene, 1));

            // Two more turns raise max energy to 3, and the refill brings current energy to 3 as
            // well.
            scene.EndTurn(draw: true);
            scene.EndTurn(draw: true);
            Assert.Equal(3, scene.Resources.PlayerMaxEnergy);
            Assert.Equal(3, scene.Resources.PlayerEnergy);

            // Playing the Automaton drops energy from 3 to 0, and cell 0 goes dark.
            scene.PlayFromHand(scene.HandCard("Automaton"), scene.PlayerSlots[0]);
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(0, scene.Resources.PlayerEnergy);
            Assert.False(CellLit(scene, 0));
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(5, 0, 10)]
        [InlineData(8, 3, 13)]
        public void WinningGivesTenBountyAndOverkillBecomesCoins(int attack, int coins, int bounty)
        {
            BattleScene scene = Part3Scene();
            scene.StartBattle();
            // The attack modifier is attack - 2, for example +6 in the 8-attack case.
            scene.PutCard("Automaton", scene.PlayerSlots[0], i => i.Mods.Add(new CardModificationInfo(attack - 2, 0)));

            scene.RingBell();
            scene.RunUntil(() => scene.Turns.GameEnded, 6000);

            Assert.True(scene.Turns.PlayerWon);
            Assert.Equal(coins, Part3SaveData.Data.currency);
            Assert.Equal(bounty, Part3SaveData.Data.bounty);
            // The currency face is checked only when coins were earned; it shows "$" followed by
            // the count, such as "$3".
            if (coins > 0)
            {
                GameObject face = scene.P03.FaceRenderer.DisplayFace(P03AnimationController.Face.Currency);
                Assert.Equal("$" + coins, face.GetComponentInChildren<TextMeshPro>().text);
            }
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(true, 4, true, P03AnimationController.Face.Laser2)]
        [InlineData(true, 3, false, P03AnimationController.Face.Laser2)]
        [InlineData(false, 1, false, P03AnimationController.Face.Default)]
        public void RobotScalesWarnOfDangerFromFourDownAndBigHitsBringTheLaserFace(bool toPlayer, int damage, bool danger, P03AnimationController.Face face)
        {
            BattleScene scene = Part3Scene();
            EngineHost.RunFrame();
            scene.Run(scene.Life.Initialize(true));

            scene.Run(scene.Life.ShowDamageSequence(damage, damage, toPlayer));

            // Cases: 4 damage to the player shows the danger text and 3 does not, but both bring
            // the Laser2 face. 1 damage to the opponent keeps the default face. In every case one
            // Part3Weight appears per point of damage.
            Assert.Equal(danger, Get<GameObject>(scene.Scales, "dangerText").activeSelf);
            Assert.Equal(face, scene.P03.CurrentFace);
            Assert.Equal(damage, scene.Scales.GetComponentsInChildren<Part3Weight>().Length);
            AssertNoEngineErrors();
        }

        [Fact]
        public void TurnModsOverclockQueuedCardsAndTheDroneShowsTheHoveredCardsCost()
        {
            BattleScene scene = Part3Scene();
            // The blueprint has three empty turns and a turn mod on turn 1 that sets
            // overlockCards. The plan queues nothing on turn 0 and queues Thickbot plus Boulder on
            // turn 1.
            EncounterBlueprintData blueprint = ScriptableObject.CreateInstance<EncounterBlueprintData>();
            for (int i = 0; i < 3; i++)
            {
                blueprint.turns.Add(new List<EncounterBlueprintData.CardBlueprint>());
            }
            blueprint.turnMods.Add(new EncounterBlueprintData.TurnModBlueprint { turn = 1, overlockCards = true });
            EncounterData encounter = new EncounterData { Blueprint = blueprint };
            encounter.opponentTurnPlan.Add(new List<CardInfo>());
            encounter.opponentTurnPlan.Add(new List<CardInfo> { CardLoader.GetCardByName("Thickbot"), CardLoader.GetCardByName("Boulder") });
            scene.Turns.StartGame(encounter);
            scene.RunUntilMainPhase();

            scene.RingBell();
            scene.RunUntil(() => scene.Turns.Opponent.Queue.Count == 2, 3000);
            PlayableCard thickbot = scene.Turns.Opponent.Queue.Find(c => c.Info.name == "Thickbot");
            PlayableCard boulder = scene.Turns.Opponent.Queue.Find(c => c.Info.name == "Boulder");
            // Overclocking shows as Thickbot at attack 2 with an active Lightning child on its
            // animation object, while the Boulder stays at 0 attack.
            Assert.Equal(2, thickbot.Attack);
            Assert.True(thickbot.Anim.transform.Find("Lightning").gameObject.activeSelf);
            Assert.Equal(0, boulder.Attack);

            // Once the player can draw again, hovering the Automaton makes the drone preview its
            // cost: cell 2 takes the invalid colour and cell 3 does not.
            scene.RunUntil(() => scene.CanDrawFrom(scene.Pile), 3000);
            scene.Hover(scene.Hand.CardsInHand.Find(c => c.Info.name == "Automaton"));
            EngineHost.RunSeconds(0.5f);
            List<Renderer> cells = Get<List<Renderer>>(scene.Drone, "cellRenderers");
            Color invalid = Get<Color>(scene.Drone, "invalidCellColor");
            Assert.Equal(invalid, cells[2].material.GetColor("_EmissionColor"));
            Assert.NotEqual(invalid, cells[3].material.GetColor("_EmissionColor"));
            AssertNoEngineErrors();
        }
    
        [Fact]
        public void OpponentSniperMarksItsTargetSlotWhileAiming()
        {
            BattleScene scene = Part3Scene();
            // The target icon is registered as a bare object with a SpriteRenderer under its
            // resource path. Unity names instantiated copies with a "(Clone)" suffix, which is
            // what the slot search looks for.
            EngineHost.Build(() =>
            {
                GameObject icon = new GameObject("SniperTargetIcon");
                icon.AddComponent<SpriteRenderer>();
                Resources.Register("Prefabs/Cards/SpecificCardModels/SniperTargetIcon", icon);
            });
            scene.StartBattle(Opponent.Type.Default);
            // The Sniper in opponent slot 1 gets a (0, 5) modification and is marked as an
            // opponent card. Thickbots fill player slots 0 to 2, leaving slot 3 empty.
            scene.PutCard("Sniper", scene.OpponentSlots[1], i => i.Mods.Add(new CardModificationInfo(0, 5))).SetIsOpponentCard(true);
            scene.PutCard("Thickbot", scene.PlayerSlots[0]);
            scene.PutCard("Thickbot", scene.PlayerSlots[1]);
            scene.PutCard("Thickbot", scene.PlayerSlots[2]);

            scene.RingBell();
            CardSlot marked = null;
            // The lambda assigns marked as a side effect, so the marked slot is already captured
            // when RunUntil stops. The expected target is slot 3, the one empty player slot.
            scene.RunUntil(() => (marked = scene.PlayerSlots.Find(s => s.transform.Find("SniperTargetIcon(Clone)") != null)) != null, 3000);
            Assert.Same(scene.PlayerSlots[3], marked);
            scene.RunUntil(() => scene.PlayerCanAct || scene.CanDrawFrom(scene.Pile), 3000);

            // After the sniper's turn the icon is removed, and the player has taken exactly 1
            // damage.
            Assert.Null(marked.transform.Find("SniperTargetIcon(Clone)"));
            Assert.Equal(1, scene.Life.PlayerDamage);
            AssertNoEngineErrors();
        }
    
        [Fact]
        public void BeatenP03RaisesTheFlagAndClickingHisFaceAcceptsTheSurrender()
        {
            BattleScene scene = Part3Scene();
            scene.StartBattle(Opponent.Type.Default);
            // As in the Part 1 test, zero extra turns makes the surrender offer come as soon as
            // possible, and the loop gives up after four turns.
            scene.Turns.Opponent.ExtraTurnsToSurrender = 0;
            scene.PutCard("LeapBot", scene.PlayerSlots[0]);
            for (int i = 0; i < 4 && !scene.Turns.Opponent.OfferingSurrender; i++)
            {
                scene.EndTurn(draw: true);
            }
            Assert.Equal(P03AnimationController.Face.SurrenderFlag, scene.P03.CurrentFace);

            // Hovering the face changes it from SurrenderFlag to SurrenderAccept before any click,
            // and the click then ends the game.
            scene.Hover(scene.P03.FaceRenderer);
            Assert.Equal(P03AnimationController.Face.SurrenderAccept, scene.P03.CurrentFace);
            scene.Click(scene.P03.FaceRenderer);
            scene.RunUntil(() => scene.Turns.GameEnded, 3000);

            Assert.True(scene.Turns.PlayerWon);
            AssertNoEngineErrors();
        }
    }
}
