/*
 * Covers playing cards from hand. It checks paying blood by sacrificing board cards, refusing
 * unaffordable cards with a shake and a hint, and limiting how often a repeated hint is shown. As
 * the first test uses it, PlayFromHand takes the card, then the slots to sacrifice, then the
 * target slot last.
 */
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    public class PlayCardTests : EngineTest
    {
        [Fact]
        public void BloodCardIsPlayedBySacrificingMarkedCardsThenPickingAnEmptySlot()
        {
            BattleScene.SetDeck("Stoat", "Stoat", "Stoat", "Stoat");
            BattleScene scene = BattleScene.Build();
            scene.StartBattle();
            // A Squirrel is played first so there is a card on the board to sacrifice.
            scene.PlayFromHand(scene.HandCard("Squirrel"), scene.PlayerSlots[0]);
            PlayableCard squirrel = scene.PlayerSlots[0].Card;

            // Slot 0 is sacrificed and slot 2 is the target, so the Stoat must end up in slot 2
            // and slot 0 must be empty.
            scene.PlayFromHand(scene.HandCard("Stoat"), scene.PlayerSlots[0], scene.PlayerSlots[2]);
            EngineHost.RunSeconds(2.5f);

            Assert.Equal("Stoat", scene.PlayerSlots[2].Card.Info.name);
            Assert.Null(scene.PlayerSlots[0].Card);
            // squirrel == null uses Unity's overloaded equality, so a destroyed card also passes;
            // the sacrifice must also leave exactly 1 bone.
            Assert.True(squirrel == null || squirrel.Dead);
            Assert.Equal(1, scene.Resources.PlayerBones);
            Assert.Equal(2, scene.Hand.CardsInHand.Count);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData("Wolf", 0, "Wolf needs 2 blood")]
        [InlineData("Coyote", 3, "Coyote costs 4 bones")]
        [InlineData("Stoat", 0, "one blood short for Stoat")]
        public void UnplayableCardShakesAndTheHintSaysWhy(string card, int bones, string hint)
        {
            BattleScene.SetDeck(card, card, card, card);
            BattleScene scene = BattleScene.Build();
            scene.StartBattle();
            // Bones are added before clicking; in the Coyote case, 3 bones leave it one short of
            // its 4-bone cost.
            scene.Run(scene.Resources.AddBones(bones));
            PlayableCard played = scene.HandCard(card);

            scene.Click(played);

            // The hand never entering slot choice shows the click was refused.
            Assert.False(scene.Hand.ChoosingSlot);
            // Both sides are upper-cased so the hint matches however the text box cases its
            // letters.
            Assert.Contains(hint.ToUpperInvariant(), Get<UnityEngine.UI.Text>(scene.Text, "textMesh").text.ToUpperInvariant());
            Assert.Equal("light_shake", played.GetComponentInChildren<Animator>().CurrentStateName);
            AssertNoEngineErrors();
        }
    
        [Fact]
        public void AHintRepeatsOnlyEveryThirdTry()
        {
            BattleScene.SetDeck("Wolf", "Wolf", "Wolf", "Wolf");
            BattleScene scene = BattleScene.Build();
            scene.StartBattle();
            UnityEngine.UI.Text text = Get<UnityEngine.UI.Text>(scene.Text, "textMesh");
            PlayableCard wolf = scene.HandCard("Wolf");
            // Records whether the hint text was active right after each of four clicks, waiting
            // between clicks for the text event to finish. The expected true, false, false, true
            // shows the hint on the first and fourth tries only.
            bool[] shown = new bool[4];
            for (int i = 0; i < 4; i++)
            {
                scene.Click(wolf);
                shown[i] = text.gameObject.activeSelf;
                scene.RunUntil(() => !scene.Text.PlayingEvent, 600);
            }

            Assert.Equal(new[] { true, false, false, true }, shown);
            AssertNoEngineErrors();
        }
    }
}
