/*
 * Runs the Magnificus duel in the 3D cabin and checks its decks, its combat and the switch to his
 * second phase. DuelScene takes a plain battle scene and swaps its combat phase manager, draw
 * piles and life manager for the wizard's own components, then adds his animator, the glitch
 * effect, a rule book and his game flow manager, which it returns. The test builds the cabin with
 * that scene, reaches the battlefield and plays turns against fixed decks. It then runs the resist
 * sequence and compares the new decks through Names, which reads a deck's private card list in
 * sorted order.
 */
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using Tests.Battle;
using Tests.Explore;
using Tests.Start;
using UnityEngine;
using Xunit;
using static Tests.Pixel.SceneWiring;

namespace Tests.Bosses
{
    public class MagnificusManagersTests : EngineTest
    {
        /// <summary>
        /// Every card the opening hand may hold, as nineteen names: four JuniorSage, five
        /// MoxEmerald, five MoxRuby, two OrangeMage, one PracticeMage and two RubyGolem, so both
        /// the main deck and the mox side deck are covered.
        /// </summary>
        private static readonly string[] Phase1 = { "JuniorSage", "JuniorSage", "JuniorSage", "JuniorSage", "MoxEmerald", "MoxEmerald", "MoxEmerald", "MoxEmerald", "MoxEmerald", "MoxRuby", "MoxRuby", "MoxRuby", "MoxRuby", "MoxRuby", "OrangeMage", "OrangeMage", "PracticeMage", "RubyGolem", "RubyGolem" };

        /// <summary>
        /// The wizard's scene: the duel's own piles (duel disk latches and lit icons), combat phase
        /// manager and 400-life counters on the table, the wizard, his game flow, and a rule book.
        /// </summary>
        internal static MagnificusGameFlowManager DuelScene(BattleScene s)
        {
            // DestroyImmediate removes the component at once, so any lookup later in this setup
            // finds only the wizard's replacement on the same object.
            Object.DestroyImmediate(s.Turns.GetComponent<CombatPhaseManager3D>());
            s.Turns.gameObject.AddComponent<MagnificusCombatPhaseManager>();
            // The GameObject is kept before the piles component is destroyed, because the new
            // piles component must go onto that same object and s.Piles is reassigned to it.
            GameObject pilesObj = s.Piles.gameObject;
            Object.DestroyImmediate(s.Piles);
            s.Piles = pilesObj.AddComponent<MagnificusCardDrawPiles>();
            // The new piles point at the scene's existing pile and side pile objects, so cards are
            // still drawn from the piles the test clicks.
            Set(s.Piles, "pile", s.Pile);
            Set(s.Piles, "sidePile", s.SidePile);
            Wire(s.Piles);
            Object.DestroyImmediate(s.Life);
            // Ten meshes named "0" to "9" form one shared digit set for both life counters.
            List<Mesh> digits = Enumerable.Range(0, 10).Select(i => new Mesh { name = i.ToString() }).ToList();
            s.Life = BattleScene.Obj("MagnificusLifeManager").AddComponent<MagnificusLifeManager>();
            foreach (string counter in new[] { "playerLifeCounter", "opponentLifeCounter" })
            {
                LifeTotalCounter3D made = BattleScene.Obj(counter, s.Life.transform).AddComponent<LifeTotalCounter3D>();
                // Each counter gets three numeral filters, one per digit, so a total such as 400
                // shows as three meshes from the shared set.
                Set(made, "numerals", Enumerable.Range(0, 3).Select(i => BattleScene.Obj("Numeral" + i, made.transform).AddComponent<MeshFilter>()).ToList());
                Set(made, "numeralMeshes", digits);
                // Each loop name is both the counter's object name and the life manager field it
                // fills, so the player and opponent counters each land in their own field.
                Set(s.Life, counter, made);
            }

            Wire(BattleScene.Obj("Magnificus").AddComponent<MagnificusAnimationController>());
            BattleScene.Obj("CameraEffects").AddComponent<DiskCardGame.CameraEffects>();
            // The glitch object is parented under a ScreenEffectsLayer that must already be in the
            // scene.
            Wire(BattleScene.Obj("Glitch", Object.FindObjectOfType<ScreenEffectsLayer>().transform).AddComponent<ScreenGlitchEffect>());
            RulebookTests.BuildBook(AbilityMetaCategory.MagnificusRulebook, new List<PageRangeInfo>());
            MagnificusGameFlowManager flow = BattleScene.Obj("MagnificusFlow").AddComponent<MagnificusGameFlowManager>();
            Set(flow, "combatBell", s.Bell);
            Set(flow, "startInFirstPerson", true);
            Wire(flow);
            // The glitchModelSpawner object is read after Wire has run on the flow; it gets a
            // spawner and is then switched off.
            Get<GameObject>(flow, "glitchModelSpawner").AddComponent<GlitchedModelSpawner>().gameObject.SetActive(false);
            return flow;
        }

        private static string[] Names(Deck deck)
        {
            // The names are sorted, so the expected arrays list each card once per copy in
            // alphabetical order and ignore draw order.
            return Get<List<CardInfo>>(deck, "cards").Select(c => c.name).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void TheDuelDrawsFromFixedDecksThatRefillDealsNoOverkillAndTheResistSwapsToPhaseTwoDecks()
        {
            BossTable.LearnAllMechanics();
            MagnificusGameFlowManager flow = null;
            // The callback builds the wizard's scene while the cabin is built and keeps his flow
            // manager, which is needed to reach the battlefield.
            BattleScene scene = Cabin.BuildOnTable("finale_magnificus", c => flow = DuelScene(c.Battle)).Battle;
            CardDrawPiles3D piles = scene.Piles;
            flow.OnReachedBattlefield();
            Assert.True(scene.RunUntil(() => scene.PlayerCanAct, 8000));
            Assert.All(scene.Hand.CardsInHand, c => Assert.Contains(c.Info.name, Phase1));
            Assert.Equal(6, piles.Deck.CardsInDeck);

            // A card of the wizard's with a card queued behind it, opposite a wolf of 11 power.
            CardSlot lane = scene.OpponentSlots.Find(x => x.Card == null && !scene.Turns.Opponent.Queue.Exists(q => q.QueuedSlot == x));
            scene.PutCard("Squirrel", lane);
            scene.Run(scene.Turns.Opponent.QueueCard(CardLoader.GetCardByName("Stoat"), lane));
            PlayableCard queued = scene.Turns.Opponent.Queue.Find(q => q.QueuedSlot == lane);
            // A +9 attack mod gives the Wolf its 11 power; with no overkill the queued Stoat must
            // stay at full health after the Squirrel dies.
            scene.PutCard("Wolf", scene.PlayerSlots[lane.Index], i => i.Mods.Add(new CardModificationInfo(9, 0)));
            scene.EndTurn(draw: true);
            Assert.False(queued.Dead);
            Assert.Equal(queued.MaxHealth, queued.Health);

            // Five more turns with a draw each use up the six cards that were left in the deck
            // after the opening hand.
            for (int turn = 2; turn <= 6; turn++)
            {
                scene.EndTurn(draw: true);
            }
            EngineHost.RunSeconds(0.2f);
            // The main deck holds nine cards again, more than the six left at the start, so it has
            // been refilled from its fixed list.
            Assert.Equal(new[] { "JuniorSage", "JuniorSage", "JuniorSage", "JuniorSage", "OrangeMage", "OrangeMage", "PracticeMage", "RubyGolem", "RubyGolem" }, Names(piles.Deck));

            // The wizard's resist (a scene event of the duel's music) swaps both decks for his
            // second phase and clears the player's board.
            flow.StartCoroutine(flow.MagnificusResistSequence());
            // The wait ends only when the new deck is in place, input is enabled again and the
            // bell can be rung, which marks the end of the resist.
            Assert.True(scene.RunUntil(() => Names(piles.Deck).Contains("GemFiend") && !InteractionCursor.Instance.InteractionDisabled && scene.Bell.enabled, 3000));
            Assert.Equal(new[] { "BlueMage", "BlueMage", "BlueMage", "GemFiend", "GemFiend", "OrangeMage", "OrangeMage", "RubyGolem", "RubyGolem" }, Names(piles.Deck));
            Assert.Equal(new[] { "MoxRuby", "MoxRuby", "MoxRuby", "MoxRuby", "MoxSapphire", "MoxSapphire", "MoxSapphire", "MoxSapphire", "MoxSapphire", "MoxSapphire" }, Names(piles.SideDeck));
            // phase2 is a private flag on the opponent and is read to confirm the switch.
            Assert.True(Get<bool>(scene.Turns.Opponent, "phase2"));
            Assert.All(scene.PlayerSlots, x => Assert.Null(x.Card));
            AssertNoEngineErrors();
        }
    }
}
