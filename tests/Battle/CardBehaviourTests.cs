/*
 * Checks per-card behaviours in a built battle scene. These cover a flying card's hover flag, the
 * hit trigger, the death state with detached particles, a component that assigns a card at start,
 * the conduit icon's emission and the minigame card flow that locks hand inspection. Components
 * that the scene does not build are added by hand. Their private fields are filled by name with
 * Set or BattleScene.SetField before a frame runs. Every test ends with AssertNoEngineErrors, so
 * any logged engine error fails it.
 */
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    public class CardBehaviourTests : EngineTest
    {
        [Fact]
        public void PaperCardHoversWhileFlyingFlashesWhenHitAndLeavesItsParticlesWhenItDies()
        {
            BattleScene scene = BattleScene.Build();
            scene.StartBattle();
            PlayableCard bee = scene.PutCard("Bee", scene.PlayerSlots[0]);
            Animator anim = bee.Anim.GetComponent<Animator>();
            Assert.True(anim.GetBool("hovering"));

            PlayableCard snapper = scene.PutCard("Snapper", scene.PlayerSlots[1]);
            Animator snapperAnim = snapper.Anim.GetComponent<Animator>();
            // Two damage does not kill the Snapper, so only the take_hit trigger is expected.
            scene.Run(snapper.TakeDamage(2, null));
            Assert.True(snapperAnim.IsTriggerSet("take_hit"));

            // The particles are looked up before the lethal hit because afterwards they are
            // unparented, and transform.Find would no longer reach them.
            Transform deathParticles = snapper.Anim.transform.Find("DeathParticles");
            // Nine more damage is lethal. The card enters the death state and the particles are
            // detached and left active.
            scene.Run(snapper.TakeDamage(9, null));
            Assert.Equal("death", snapperAnim.CurrentStateName);
            Assert.True(snapperAnim.GetBool("dying"));
            Assert.Null(deathParticles.parent);
            Assert.True(deathParticles.gameObject.activeSelf);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SceneCardShowsTheNamedCardOptionallyGlowingAndUntouchable(bool preset)
        {
            PlayableCard card = null;
            // The card and the AssignCardOnStart component are created inside the build callback,
            // before any frame runs. This means the component's start logic already sees every
            // field set here.
            BattleScene.Build(s =>
            {
                card = Object.Instantiate(s.CardPrefab).GetComponent<PlayableCard>();
                AssignCardOnStart assign = new GameObject("Preset").AddComponent<AssignCardOnStart>();
                BattleScene.SetField(assign, "cardInfo", CardLoader.GetCardByName("Wolf"));
                BattleScene.SetField(assign, "card", card);
                // One flag drives both the merge emission and the interaction lock, so each case
                // checks both outcomes together.
                BattleScene.SetField(assign, "showCardMergeEmission", preset);
                BattleScene.SetField(assign, "disableCardInteraction", preset);
            });
            EngineHost.RunFrame();

            Assert.Equal("Wolf", card.Info.name);
            Assert.Equal(preset, card.Info.HasModFromCardMerge());
            Assert.Equal(!preset, card.Enabled);
            AssertNoEngineErrors();
        }

        [Fact]
        public void ConduitIconLightsTheSideWhoseNeighbourHoldsAConduit()
        {
            // The emission colour is only compared for equality, so any colour other than black
            // would work.
            Color glow = new Color(0f, 0.5f, 1f);
            BattleScene scene = BattleScene.Build();
            scene.StartBattle();
            // The card goes in the middle slot so it has a neighbour on each side.
            PlayableCard card = scene.PutCard("Stoat", scene.PlayerSlots[1]);
            DiskCardConduitIcon icon = card.gameObject.AddComponent<DiskCardConduitIcon>();
            Renderer[] parts = new Renderer[4];
            // The order of these names matches the parts array: indexes 0 and 1 are the left
            // battery and cable, and 2 and 3 are the right ones.
            string[] fields = { "leftBattery", "leftCable", "rightBattery", "rightCable" };
            for (int i = 0; i < 4; i++)
            {
                parts[i] = new GameObject(fields[i]).AddComponent<MeshRenderer>();
                Set(icon, fields[i], parts[i]);
            }
            Set(icon, "card", card);
            Set(icon, "emissionColor", glow);
            // Only the left neighbour holds a conduit. So the left battery and cable glow, and the
            // right battery stays black.
            scene.PutCard("Stoat", scene.PlayerSlots[0], i => i.Mods.Add(new CardModificationInfo(Ability.ConduitNull)));
            scene.PutCard("Stoat", scene.PlayerSlots[2]);

            EngineHost.RunFrame();

            Assert.Equal(glow, parts[0].material.GetColor("_EmissionColor"));
            Assert.Equal(glow, parts[1].material.GetColor("_EmissionColor"));
            Assert.Equal(Color.black, parts[2].material.GetColor("_EmissionColor"));
            AssertNoEngineErrors();
        }

        [Fact]
        public void MinigameCardFlipsLocksTheHandUntilTheGameIsDone()
        {
            BattleScene scene = BattleScene.Build();
            scene.StartBattle();
            PlayableCard card = scene.Hand.CardsInHand[1];
            CardMinigameBehaviour minigame = card.gameObject.AddComponent<CardMinigameBehaviour>();

            // The minigame's OnDrawn coroutine runs on the card, and 1.5 seconds gives it time to
            // switch to the minigame view and lock inspection.
            card.StartCoroutine(minigame.OnDrawn());
            EngineHost.RunSeconds(1.5f);
            Assert.Equal(View.MinigameCard, scene.Views.CurrentView);
            Assert.True(scene.Hand.InspectingLocked);

            // Setting gameCompleted directly ends the minigame without playing it. Two frames let
            // the coroutine return to the default view, unlock the hand and set the hand's shaking
            // flag.
            Set(minigame, "gameCompleted", true);
            EngineHost.RunFrames(2);
            Assert.Equal(View.Default, scene.Views.CurrentView);
            Assert.False(scene.Hand.InspectingLocked);
            Assert.True(Get<Animator>(scene.Hand, "anim").GetBool("shaking"));
            AssertNoEngineErrors();
        }
    }
}
