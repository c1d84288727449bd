/*
 * Battles the Leshy boss on a BossTable at difficulty 20. StartLeshy sets the deck, builds the
 * table, starts the boss battle and waits for the player's turn. NextPlayerTurn rings the bell,
 * waits for the next draw phase or the end of the game, and draws from the pile. Mask reports
 * which mask Leshy's head wears. The table field is set only by StartLeshy and read through Scene
 * and Leshy, so each test calls StartLeshy first.
 */
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using Tests.Battle;
using UnityEngine;
using Xunit;

namespace Tests.Bosses
{
    public class LeshyBossTests : EngineTest
    {
        private BossTable table;

        private BattleScene Scene => table.Scene;

        /// <summary>
        /// Null when the current opponent is not a LeshyBossOpponent, because as is used.
        /// </summary>
        private LeshyBossOpponent Leshy => Scene.Turns.Opponent as LeshyBossOpponent;

        /// <summary>
        /// The battle the finale's return to the table starts: the Leshy boss at difficulty 20.
        /// </summary>
        private void StartLeshy(params string[] deck)
        {
            BossTable.LearnAllMechanics();
            // An empty params array falls back to five Squirrels; a non-empty one is used as
            // given.
            BattleScene.SetDeck(deck.Length > 0 ? deck : new[] { "Squirrel", "Squirrel", "Squirrel", "Squirrel", "Squirrel" });
            table = BossTable.Build();
            Scene.StartBattle(BossTable.BossNode(Opponent.Type.LeshyBoss, 20), false);
            BossTable.Until(() => Scene.PlayerCanAct);
        }

        private void NextPlayerTurn()
        {
            Scene.RingBell();
            BossTable.Until(() => Scene.Turns.IsPlayerDrawPhase || Scene.Turns.GameEnded);
            Scene.DrawFrom(Scene.Pile);
        }

        private string Mask()
        {
            Transform face = table.Leshy.Head.Find("Face");
            // Null while Face has no children; otherwise the first child's name, for example
            // MaskProspector(Clone) for an instantiated mask.
            return face.childCount == 0 ? null : face.GetChild(0).name;
        }

        [Fact]
        public void LeshyHasThreeLivesAMoleManInSlotTwoAndPlaysHisFirstBlueprint()
        {
            StartLeshy();

            Assert.Equal(3, Leshy.NumLives);
            Assert.Equal("MoleMan", Scene.OpponentSlots[2].Card.Info.name);
            Assert.Equal("Coyote", Leshy.Queue[0].Info.name);
            Assert.Equal(1, RunState.Run.playerLives);
            Assert.NotNull(Object.FindObjectOfType<LeshyMaskOrbiter>());
            AssertNoEngineErrors();
        }

        [Fact]
        public void MasksTakeTurnsProspectorStrikesAnglerHooksTraderTrades()
        {
            // Twelve PeltHares supply the pelts that the Trader step later counts in hand.
            StartLeshy(Enumerable.Repeat("PeltHare", 12).ToArray());
            Scene.RingBell();
            // The wait stops as soon as a mask appears, so the Prospector is seen while it is
            // still on.
            BossTable.Until(() => Mask() != null || Scene.Turns.IsPlayerDrawPhase);
            Assert.Equal("MaskProspector(Clone)", Mask());
            BossTable.Until(() => Scene.Turns.IsPlayerDrawPhase);
            Scene.DrawFrom(Scene.Pile);

            CardSlot coyoteSlot = Scene.OpponentSlots.Find(s => s.Card != null && s.Card.Info.name == "Coyote");
            // A Grizzly faces the Coyote. After the next turn that player slot holds a PeltGolden
            // and the mask is off again.
            Scene.PutCard("Grizzly", coyoteSlot.opposingSlot);
            NextPlayerTurn();
            Assert.Equal("PeltGolden", coyoteSlot.opposingSlot.Card.Info.name);
            Assert.Null(Mask());

            // Every empty player slot gets a PeltHare, so the Angler's target slot is sure to hold
            // a card.
            foreach (CardSlot slot in Scene.PlayerSlots.FindAll(s => s.Card == null))
            {
                Scene.PutCard("PeltHare", slot);
            }
            NextPlayerTurn();
            Assert.Equal("MaskAngler(Clone)", Mask());
            FishHookGrab hook = Leshy.GetComponent<FishHookGrab>();
            CardSlot target = Get<CardSlot>(hook, "targetSlot");
            PlayableCard hooked = target.Card;
            // Recorded before the turn: a pull is expected only when the slot across from the
            // hooked card is empty. In that case the hooked card becomes an opponent card standing
            // in that slot; otherwise neither holds.
            bool pulled = target.opposingSlot.Card == null;
            Assert.True(hooked.Status.anglerHooked);

            NextPlayerTurn();
            Assert.Null(Mask());
            Assert.Equal(pulled, hooked.OpponentCard);
            Assert.Equal(pulled, target.opposingSlot.Card == hooked);

            NextPlayerTurn();
            Assert.Equal("MaskTrader(Clone)", Mask());
            // Pelts are counted before the trade. The pointer is aimed at the first offer's
            // collider and a Mouse0 tap picks it, after which one fewer PeltHare and the offered
            // card are in hand.
            int pelts = Scene.Hand.CardsInHand.Count(c => c.Info.name == "PeltHare");
            Scene.RingBell();
            BossTable.Until(() => Object.FindObjectsOfType<SelectableCard>().Length > 0, 1500);
            SelectableCard offer = Object.FindObjectsOfType<SelectableCard>()[0];
            string offered = offer.Info.name;
            Physics.PointerHit = offer.GetComponent<Collider>();
            Input.TapKey(KeyCode.Mouse0);
            BossTable.Until(() => Scene.Turns.IsPlayerDrawPhase);

            Assert.Equal(pelts - 1, Scene.Hand.CardsInHand.Count(c => c.Info.name == "PeltHare"));
            Assert.NotNull(Scene.HandCard(offered));
            // None of the four mask turns costs Leshy a life.
            Assert.Equal(3, Leshy.NumLives);
            AssertNoEngineErrors();
        }

        [Fact]
        public void FirstLifeLostBlocksAttackersAndPlansTheOpponentUsableDeathcardsTwoOneOneNoneTwoNoneOne()
        {
            StartLeshy();
            // Five usable deathcard mods with Sharp and one with ActivatedDealDamage are saved
            // before the first life is lost.
            for (int i = 0; i < 5; i++)
            {
                CardModificationInfo usable = new CardModificationInfo(1, 1);
                usable.nameReplacement = "Usable" + i;
                usable.abilities.Add(Ability.Sharp);
                SaveManager.SaveFile.deathCardMods.Add(usable);
            }
            CardModificationInfo unusable = new CardModificationInfo(1, 1);
            unusable.nameReplacement = "Unusable";
            unusable.abilities.Add(Ability.ActivatedDealDamage);
            SaveManager.SaveFile.deathCardMods.Add(unusable);
            Scene.PutCard("Bat", Scene.PlayerSlots[0]);
            Scene.PutCard("Wolf", Scene.PlayerSlots[1]);
            Scene.PutCard("Squirrel", Scene.PlayerSlots[3]);
            table.DamageOpponent();
            BossTable.Until(() => Scene.Turns.Opponent.NumLives == 2 && Scene.Turns.IsPlayerDrawPhase);

            // With Bat, Wolf and Squirrel in player slots 0, 1 and 3, the lost life puts Tree in
            // opponent slot 0 and Stump in slot 1. Slot 3 stays empty and two cards are queued.
            Assert.Equal("Tree", Scene.OpponentSlots[0].Card.Info.name);
            Assert.Equal("Stump", Scene.OpponentSlots[1].Card.Info.name);
            Assert.Null(Scene.OpponentSlots[3].Card);
            Assert.Equal(2, Leshy.Queue.Count);
            // TurnPlan is read through its non-public getter. The per-turn counts 2,1,1,0,2,0,1,0
            // add up to seven cards, which must carry seven distinct replacement names with no
            // Unusable among them.
            List<List<CardInfo>> plan = (List<List<CardInfo>>)typeof(Opponent).GetProperty("TurnPlan").GetGetMethod(true).Invoke(Leshy, null);
            Assert.Equal(new[] { 2, 1, 1, 0, 2, 0, 1, 0 }, plan.ConvertAll(t => t.Count));
            // Each card's name comes from its first mod with a nameReplacement.
            List<string> names = plan.SelectMany(t => t).Select(c => c.Mods.Find(m => m.nameReplacement != null).nameReplacement).ToList();
            Assert.Equal(7, names.Distinct().Count());
            Assert.DoesNotContain("Unusable", names);
            AssertNoEngineErrors();
        }

        [Fact]
        public void SecondLifeLostClearsTheBoardAndDropsTheMoonInSlotZero()
        {
            StartLeshy();
            Scene.PutCard("Wolf", Scene.PlayerSlots[1]);
            table.DamageOpponent();
            BossTable.Until(() => Scene.Turns.Opponent.NumLives == 2 && Scene.Turns.IsPlayerDrawPhase);
            // A draw between the two hits lets the turn continue before the second life is taken.
            Scene.DrawFrom(Scene.Pile);
            table.DamageOpponent();
            BossTable.Until(() => Scene.Turns.Opponent.NumLives == 1 && Scene.Turns.IsPlayerDrawPhase);

            Assert.Equal("!GIANTCARD_MOON", Scene.OpponentSlots[0].Card.Info.name);
            Assert.Empty(Scene.OpponentSlots.FindAll(s => s.Card != null && s.Card.Info.name != "!GIANTCARD_MOON"));
            Assert.Empty(Leshy.Queue);
            Assert.Null(Object.FindObjectOfType<LeshyMaskOrbiter>());
            AssertNoEngineErrors();
        }
    }
}
