/*
 * Tests on how the 3D board behaves. They check that the queue row and the bell depend on learned
 * mechanics, that a giant card drops and the table thumps, and that a card waiting for sacrifices
 * is parked and then returned to the hand. Each test builds a BattleScene and starts the battle.
 * It then advances the engine through EngineHost by seconds or frames. Each ends by checking that
 * no engine errors were logged.
 */
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    public class Board3DTests : EngineTest
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void QueueRowAndBellAppearOnlyOnceTheirMechanicsAreLearned(bool learned)
        {
            // Both concepts are marked only in the learned case; otherwise progression is left as
            // it is.
            if (learned)
            {
                ProgressionData.SetMechanicLearned(MechanicsConcept.OpponentQueue);
                ProgressionData.SetMechanicLearned(MechanicsConcept.EndingTurn);
            }
            BattleScene scene = BattleScene.Build(s => s.BuildLeshy());
            // The bell position is read before StartBattle, so the check compares against where
            // the bell was placed at build time.
            Vector3 bellStart = scene.Bell.transform.localPosition;
            scene.StartBattle();
            EngineHost.RunSeconds(0.5f);

            // In the learned case, queue slot 3 must be fully opaque (alpha 1); otherwise it is
            // invisible (alpha 0). Player slot 0 is opaque in both cases.
            float queueAlpha = scene.QueueSlots[3].GetComponentInChildren<MeshRenderer>().material.color.a;
            Assert.Equal(learned ? 1f : 0f, queueAlpha);
            Assert.Equal(1f, scene.PlayerSlots[0].GetComponentInChildren<MeshRenderer>().material.color.a);
            // If unlearned, the bell must have moved by (-4, 0, 0) from its start; if learned, it
            // stays where it was.
            Assert.Equal(learned ? bellStart : bellStart + new Vector3(-4f, 0f, 0f), scene.Bell.transform.localPosition);
            AssertNoEngineErrors();
        }

        [Fact]
        public void GiantDropsFromFiveUnitsAboveItsSlotAndThumpsTheTable()
        {
            BattleScene scene = BattleScene.Build();
            scene.StartBattle();
            CardSlot slot = scene.OpponentSlots[1];
            // Both trackers start at 0, so only a rise above 0 or a dip below 0 changes them.
            float highest = 0f;
            float tableLowest = 0f;
            // slot.Card is read right after StartCoroutine. This relies on the coroutine's first
            // step, which runs before its first yield, already putting the card in the slot.
            scene.Board.StartCoroutine(scene.Board.CreateCardInSlot(CardLoader.GetCardByName("!GIANTCARD_MOON"), slot, 0.1f, false));
            PlayableCard giant = slot.Card;
            // Over 30 frames, records the giant's highest world y and the table's lowest local y.
            for (int i = 0; i < 30; i++)
            {
                highest = Mathf.Max(highest, giant.transform.position.y);
                tableLowest = Mathf.Min(tableLowest, scene.Table.localPosition.y);
                EngineHost.RunFrame();
            }

            Assert.True(giant.Info.HasTrait(Trait.Giant));
            // The giant must rise above 4, land 0.025 above its slot, and make the table dip below
            // -0.05 and come back to 0. The last three checks are to three decimals.
            Assert.True(highest > 4f, "highest " + highest);
            Assert.Equal(slot.transform.position.y + 0.025f, giant.transform.position.y, 3);
            Assert.True(tableLowest < -0.05f, "table " + tableLowest);
            Assert.Equal(0f, scene.Table.localPosition.y, 3);
            AssertNoEngineErrors();
        }

        [Fact]
        public void CardWaitingForSacrificesIsParkedBesideTheBoardAndLeavingTheBoardCancels()
        {
            // The deck holds only Stoats. The test first plays the Squirrel so that a card is on
            // the board when the Stoat is clicked.
            BattleScene.SetDeck("Stoat", "Stoat", "Stoat", "Stoat");
            BattleScene scene = BattleScene.Build();
            scene.StartBattle();
            scene.PlayFromHand(scene.HandCard("Squirrel"), scene.PlayerSlots[0]);
            PlayableCard stoat = scene.HandCard("Stoat");

            // After 20 frames the clicked Stoat must be waiting for sacrifices, be parented under
            // "CardNearBoard", and have the view switched to Board.
            scene.Click(stoat);
            EngineHost.RunFrames(20);
            Assert.True(scene.Board.ChoosingSacrifices);
            Assert.Equal("CardNearBoard", stoat.transform.parent.name);
            Assert.Equal(View.Board, scene.Views.CurrentView);

            // Leaving the Board view must cancel the whole play. The Stoat goes back into the hand
            // under "Cards", and the Squirrel stays in slot 0.
            scene.Views.SwitchToView(View.Default);
            EngineHost.RunFrames(30);

            Assert.False(scene.Board.ChoosingSacrifices);
            Assert.False(scene.Hand.ChoosingSlot);
            Assert.Contains(stoat, scene.Hand.CardsInHand);
            Assert.Equal("Cards", stoat.transform.parent.name);
            Assert.Equal("Squirrel", scene.PlayerSlots[0].Card.Info.name);
            AssertNoEngineErrors();
        }
    }
}
