/*
 * Drives the Part 3 canvas boss's rule editor through its arrow buttons and face collider, and
 * checks the rules the boss's handler records. Start fills an eight-Automaton deck and empties
 * rigged draws. It can also write a saved face as eye and mouth indices, so tests passing true go
 * straight to writing rules. It then builds a Part3Table and starts the boss battle. Press waits
 * for each arrow to be active before clicking it, and Confirm waits for the face collider to be
 * enabled and interactive. Both clear Physics.PointerHit afterwards. MakeRule cycles the trigger a
 * given number of steps, steps the effect once and confirms.
 */
using DiskCardGame;
using DiskCardGame.CompositeRules;
using TMPro;
using Tests.Battle;
using UnityEngine;
using Xunit;

namespace Tests.Bosses
{
    public class CanvasTests : EngineTest
    {
        private Part3Table table;

        private BattleScene Scene => table.Scene;

        /// <summary>
        /// Looked up on the current opponent at each read, so it follows the opponent in play.
        /// </summary>
        private CompositeRuleTriggerHandler Rules => Scene.Turns.Opponent.GetComponent<CompositeRuleTriggerHandler>();

        private void Start(bool faceSaved)
        {
            BattleScene.FillDeck(Part3SaveData.Data.deck, "Automaton", "Automaton", "Automaton", "Automaton", "Automaton", "Automaton", "Automaton", "Automaton");
            Part3SaveData.Data.riggedDraws.Clear();
            if (faceSaved)
            {
                // Any saved indices make the boss face valid without the player drawing it.
                Part3SaveData.Data.canvasBossEyeIndex = 1;
                Part3SaveData.Data.canvasBossMouthIndex = 0;
            }
            table = Part3Table.Build();
            Scene.StartBattle(BossTable.BossNode(Opponent.Type.CanvasBoss), false);
        }

        private void Press(string arrow, int times = 1)
        {
            for (int i = 0; i < times; i++)
            {
                BossTable.Until(() => table.Arrows[arrow].gameObject.activeInHierarchy);
                Scene.Click(table.Arrows[arrow]);
            }
            // Clearing the hit leaves the pointer off the arrow once the presses are done.
            Physics.PointerHit = null;
        }

        private void Confirm()
        {
            BossTable.Until(() => table.FaceCollider.enabled && table.FaceCollider.GetComponent<GenericMainInputInteractable>() != null);
            Scene.Click(table.FaceCollider);
            Physics.PointerHit = null;
        }

        private string Shown(string text)
        {
            // Reads the TextMeshPro text of the rule editor's child with the given name.
            return table.RuleEditor.transform.Find(text).GetComponent<TextMeshPro>().text;
        }

        private void MakeRule(int triggerSteps)
        {
            // Trigger steps follow the theory below: 1 is YOUR TURN STARTS, 2 YOU PLAY A CARD, 3 A
            // CARD IS ATTACKED, 4 A CARD DIES; e.g. MakeRule(2) gives the OtherCardResolve rule.
            Press("rightUpperArrowButton", triggerSteps);
            Press("rightLowerArrowButton");
            Confirm();
        }

        [Fact]
        public void ThePlayerDrawsTheFaceThenWritesTheFirstRuleWhichRunsAtTheNextUpkeep()
        {
            Start(false);
            Press("rightUpperArrowButton");
            // With only one part of the face changed, the face cannot be confirmed yet.
            Assert.False(table.FaceCollider.enabled);
            Press("rightLowerArrowButton");
            Confirm();
            Assert.True(Part3SaveData.Data.ValidCanvasBossFace);

            Press("rightUpperArrowButton");
            Assert.Equal("YOUR TURN STARTS", Shown("triggerText"));
            Assert.Equal("", Shown("effectText"));
            // With no effect chosen, the face has no input interactable, so Confirm would wait
            // here.
            Assert.Null(table.FaceCollider.GetComponent<GenericMainInputInteractable>());
            Press("rightLowerArrowButton");
            Assert.Equal("MAKE A NEW RULE", Shown("effectText"));
            Confirm();
            BossTable.Until(() => Rules.NumRules == 1);
            Assert.Equal(Trigger.Upkeep, Rules.Rules[0].trigger);
            Assert.IsType<MakeNewRuleEffect>(Rules.Rules[0].effect);
            Assert.NotNull(Rules.Rules[0].painting.GetComponent<RulePainting>());

            // The handler hears the same upkeep after the new rule is in, so the rule makes the
            // player write a second one at once.
            MakeRule(2);
            BossTable.Until(() => Scene.PlayerCanAct);
            Assert.Equal(2, Rules.NumRules);
            Assert.Equal(Trigger.OtherCardResolve, Rules.Rules[1].trigger);
            Assert.Equal(2, Object.FindObjectsOfType<RulePainting>().Length);

            // The next upkeep runs the first rule again; its third painting fills the table, so
            // the third rule (on upkeep too) asks for no fourth.
            Scene.RingBell();
            // Writes the third rule with one step, so it too runs on upkeep.
            MakeRule(1);
            BossTable.Until(() => Rules.NumRules == 3);
            // Extra time lets a fourth prompt appear if one would; the hidden arrow and the count
            // of three show none did.
            EngineHost.RunSeconds(2f);
            Assert.False(table.Arrows["rightUpperArrowButton"].gameObject.activeSelf);
            Assert.Equal(3, Rules.NumRules);
            Assert.Equal(3, Object.FindObjectsOfType<RulePainting>().Length);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(1, "YOUR TURN STARTS")]
        [InlineData(2, "YOU PLAY A CARD")]
        [InlineData(3, "A CARD IS ATTACKED")]
        [InlineData(4, "A CARD DIES")]
        [InlineData(5, "YOUR TURN STARTS")]
        public void TheTriggerArrowCyclesThroughTheFourTriggers(int steps, string shown)
        {
            Start(true);
            // Five steps wrap round to the first trigger.
            Press("rightUpperArrowButton", steps);

            Assert.Equal(shown, Shown("triggerText"));
            AssertNoEngineErrors();
        }

        [Fact]
        public void PhaseTwoAddsARuleClearsTheBoardAndSetsABrokenBotOppositeEachPlayerCard()
        {
            Start(true);
            // Writes the first rule with the A CARD DIES trigger.
            MakeRule(4);
            BossTable.Until(() => Scene.PlayerCanAct);
            Scene.PutCard("Thickbot", Scene.PlayerSlots[0]);
            Scene.PutCard("Thickbot", Scene.PlayerSlots[3]);
            // Started on Turns rather than run to the end, so the test can answer the rule prompt
            // this damage brings up.
            Scene.Turns.StartCoroutine(Singleton<LifeManager>.Instance.ShowDamageSequence(5, 5, false));
            // Writes the phase-two rule with the A CARD IS ATTACKED trigger.
            MakeRule(3);
            BossTable.Until(() => Scene.Turns.Opponent.NumLives == 1 && Scene.Turns.IsPlayerDrawPhase);

            Assert.Equal(2, Rules.NumRules);
            // Only the slots facing the two player cards, 0 and 3, get a BrokenBot; 1 and 2 stay
            // empty.
            Assert.Equal(new[] { "BrokenBot", null, null, "BrokenBot" }, Scene.OpponentSlots.ConvertAll(s => s.Card == null ? null : s.Card.Info.name));
            Assert.Equal("CanvasBossPX", Scene.Turns.Opponent.Blueprint.name);
            AssertNoEngineErrors();
        }
    }
}
