/*
 * Tests CardPile stacking, corner bending on hover, the figurine and collider sizing. Two tests
 * use a full battle scene with a Stoat-only deck and read the pile's private cards list. The third
 * builds a standalone pile with a prefab card back and a figurine. It runs SpawnCards from a local
 * coroutine that sets a flag when done, then measures how long spawning took.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    public class CardPileTests : EngineTest
    {
        [Fact]
        public void PilesStackOneCardBackPerCardTwoHundredthsApartOverTheSetup()
        {
            BattleScene.SetDeck("Stoat", "Stoat", "Stoat", "Stoat", "Stoat", "Stoat", "Stoat");
            BattleScene scene = BattleScene.Build();
            scene.StartBattle();
            // Two and a half seconds let the battle setup finish dealing before the piles are
            // counted.
            EngineHost.RunSeconds(2.5f);

            Assert.Equal(4, scene.Pile.NumCards);
            Assert.Equal(9, scene.SidePile.NumCards);
            Transform top = scene.SidePile.transform.GetChild(scene.SidePile.transform.childCount - 1);
            Assert.Same(top, Get<List<Transform>>(scene.SidePile, "cards")[8]);
            // Each card sits 0.01 above the one below it, so the top card at index 8 is at 8 ×
            // 0.01 = 0.08. TopCardPosition is one step higher, at 0.09 above the pile.
            Assert.Equal(8 * 0.01f, top.localPosition.y, 4);
            Assert.Equal(scene.SidePile.transform.position.y + 0.09f, scene.SidePile.TopCardPosition.y, 4);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void HoveringThePileBendsTheTopCardOnlyDuringTheDrawPhase(bool drawPhase)
        {
            BattleScene.SetDeck("Stoat", "Stoat", "Stoat", "Stoat", "Stoat", "Stoat");
            BattleScene scene = BattleScene.Build();
            scene.StartBattle();
            if (drawPhase)
            {
                // Ending the turn brings the player to the draw phase, which is the only time
                // hovering bends the corner.
                scene.EndTurn();
            }
            List<Transform> cards = Get<List<Transform>>(scene.Pile, "cards");
            Transform top = cards[cards.Count - 1];

            scene.Hover(scene.Pile);

            Assert.Equal(drawPhase, top.GetComponent<Animator>().GetBool("bend_corner"));
            scene.Hover(null);
            // Clearing the hover always drops the bend, in both cases.
            Assert.False(top.GetComponent<Animator>().GetBool("bend_corner"));
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(3, 0.61f)]
        [InlineData(10, 1.25f)]
        public void FigurineRisesOnceTheCardsLandAndTheColliderGrowsWithTheStackUpToACap(int cards, float height)
        {
            GameObject cardBack = new GameObject("CardBack");
            cardBack.AddComponent<Animator>();
            // The card back is registered as a prefab so the pile can instantiate one per card.
            EngineHost.MakePrefab(cardBack);
            GameObject figurine = null;
            CardPile pile = Make<CardPile>("Pile", p =>
            {
                figurine = new GameObject("Figurine");
                figurine.transform.SetParent(p.transform, false);
                // The figurine starts at a local height of 0.3 and is expected to end at that same
                // height once it rises.
                figurine.transform.localPosition = new Vector3(0f, 0.3f, 0f);
                Set(p, "cardbackPrefab", cardBack);
                Set(p, "shadow", new GameObject("Shadow"));
                Set(p, "figurine", figurine);
                Set(p, "drawSoundEvent", new AudioKeyframeEvents.KeyframeEvent { soundId = "card_tap" });
                Set(p, "tapSoundEvent", new AudioKeyframeEvents.KeyframeEvent { soundId = "card_tap" });
                // With variable collider size on, the collider grows 0.2 per card up to a cap.
                // Three cards give 0.61, while ten cards stop at 1.25. The centre is set to half
                // the height, so the collider's base stays at the pile.
                Set(p, "variableColliderSize", true);
                Set(p, "colliderHeightPerCard", 0.2f);
                Set(p, "drawCollider", p.gameObject.AddComponent<BoxCollider>());
            });
            EngineHost.RunFrame();
            // The figurine stays hidden until cards have been spawned and landed.
            Assert.False(figurine.activeSelf);

            bool done = false;
            pile.StartCoroutine(Spawn());
            float start = Time.time;
            // The test allows up to 600 frames for spawning, which must take between 0.55 and 0.8
            // seconds.
            EngineHost.RunUntil(() => done, 600);

            Assert.InRange(Time.time - start, 0.55f, 0.8f);
            EngineHost.RunSeconds(0.3f);
            Assert.True(figurine.activeSelf);
            Assert.Equal(0.3f, figurine.transform.localPosition.y, 3);
            Assert.Equal(height, pile.GetComponent<BoxCollider>().size.y, 3);
            Assert.Equal(height / 2f, pile.GetComponent<BoxCollider>().center.y, 3);
            AssertNoEngineErrors();

            // A local coroutine is used so that done becomes true only after SpawnCards has fully
            // finished.
            System.Collections.IEnumerator Spawn()
            {
                yield return pile.SpawnCards(cards, 1f);
                done = true;
            }
        }
    }
}
