/*
 * Checks the layout of the battle hand inside an engine-hosted scene. It covers the fan tilt, the
 * anchor and spacing of cards in hand, the rise of a hovered card, and the spread of cards moved
 * above the hand. Each test builds a scene and advances simulated time so the cards settle. It
 * then reads transforms and private fields through the base class's Get helper and ends by
 * checking that the engine logged no errors.
 */
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    public class HandLayoutTests : EngineTest
    {
        /// <summary>
        /// Unity reports Euler angles in the range 0..360, so anything above 180 is folded to a
        /// signed angle. For example, 349 becomes -11, which lets a tilt either way be compared
        /// with a signed expectation.
        /// </summary>
        private static float ZRot(Component c)
        {
            float z = c.transform.localEulerAngles.z;
            return z > 180f ? z - 360f : z;
        }

        [Theory]
        [InlineData(5)]
        [InlineData(7)]
        public void HandFansTheCardsFromElevenDegreesAndSpreadsWiderFromSixCards(int handSize)
        {
            BattleScene.SetDeck("Stoat", "Stoat", "Stoat", "Stoat");
            BattleScene scene = BattleScene.Build(s =>
            {
                // The expanded range and anchor are set explicitly so the assertions at the bottom
                // can use fixed numbers for hands of six or more cards.
                BattleScene.SetField(s.Hand, "expandedCardPlacementRangeX", 3.5f);
                BattleScene.SetField(s.Hand, "expandedCardPlacementLeftAnchor", -2.5f);
            });
            scene.StartBattle();
            // Draws side-pile cards one at a time until the hand holds handSize cards.
            while (scene.Hand.CardsInHand.Count < handSize)
            {
                scene.Run(scene.Piles.DrawFromSidePile());
            }
            // Switching to the default view and clearing hover puts the hand in its resting
            // layout, and the two seconds let the cards finish moving before positions are read.
            scene.Views.SwitchToView(View.Default);
            scene.Hover(null);
            EngineHost.RunSeconds(2f);

            // Worked cases: at 5 cards the compact layout starts at -1.9 with spacing 1.75 / 5 =
            // 0.35; at 7 cards the expanded layout starts at -2.5 with spacing 3.5 / 7 = 0.5.
            bool expanded = handSize >= 6;
            float range = expanded ? 3.5f : 1.75f;
            float anchor = expanded ? -2.5f : -1.9f;
            var cards = scene.Hand.CardsInHand;
            Assert.Equal(11f, ZRot(cards[0]), 2);
            Assert.Equal(anchor, cards[0].transform.localPosition.x, 2);
            Assert.Equal(range / cards.Count, cards[1].transform.localPosition.x - cards[0].transform.localPosition.x, 2);
            Assert.Equal(1.0f, cards[0].transform.localPosition.y, 2);
            AssertNoEngineErrors();
        }

        [Fact]
        public void HoveredHandCardRisesATenthAndFloatingCardsSpreadAboveTheHand()
        {
            BattleScene.SetDeck("Stoat", "Stoat", "Stoat", "Stoat");
            BattleScene scene = BattleScene.Build();
            scene.StartBattle();
            // Index 2 is a middle card, and its neighbour at index 1 serves as the control that
            // must stay flat.
            PlayableCard hovered = scene.Hand.CardsInHand[2];

            scene.Hover(hovered);
            EngineHost.RunSeconds(1f);

            // The rise is applied to the renderer inside the card's animation object, not to the
            // card transform, so the private cardRenderer field is read.
            Transform renderer = Get<Renderer>(hovered.Anim, "cardRenderer").transform;
            Assert.Equal(0.1f, renderer.localPosition.y, 3);
            Assert.Equal(0f, Get<Renderer>(scene.Hand.CardsInHand[1].Anim, "cardRenderer").transform.localPosition.y, 3);

            PlayableCard a = scene.Hand.CardsInHand[0];
            PlayableCard b = scene.Hand.CardsInHand[1];
            // Both cards leave the hand before they are floated, so they are laid out by the
            // above-hand placement and not by the hand fan.
            scene.Hand.RemoveCardFromHand(a);
            scene.Hand.RemoveCardFromHand(b);
            scene.Hand.MoveCardAboveHand(a);
            scene.Hand.MoveCardAboveHand(b);
            EngineHost.RunSeconds(0.5f);
            // Two floating cards sit 1.75 apart in world x, and their midpoint lines up with the
            // cardAboveHandMarker.
            Assert.Equal(1.75f, b.transform.position.x - a.transform.position.x, 3);
            Assert.Equal(0f, (a.transform.position.x + b.transform.position.x) / 2f - Get<Transform>(scene.Hand, "cardAboveHandMarker").position.x, 3);
            AssertNoEngineErrors();
        }
    }
}
