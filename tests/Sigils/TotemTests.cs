/*
 * Tests the player's totem. It is expected to give its sigil to drawn cards of its tribe and flip
 * each card name once per battle. It must ignore draws for opponent totems, glow gold on hover,
 * and pick bottom sigils by seed. Build adds a totem definition to the run, sets a five-card deck,
 * and registers minimal totem prefabs under resource paths. It then builds the table with a
 * TotemItemSlot assigned to the items manager and initializes the piles. Draw returns the newest
 * card in hand, and Flips counts card_flip_inair in an animator's played states.
 */
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using Tests.Battle;
using Tests.Pixel;
using UnityEngine;
using Xunit;

namespace Tests.Sigils
{
    public class TotemTests : EngineTest
    {
        private SigilBoard scene;
        /// <summary>
        /// Assigned inside Build's extra callback, so it is null until Build runs.
        /// </summary>
        private TotemItemSlot totemSlot;

        /// <summary>
        /// The table's totem slot under the items manager, and the totem prefabs it builds from.
        /// </summary>
        private void Build(Tribe tribe, Ability ability)
        {
            // The totem definition is added to run state before the table is built; the first test
            // expects the slot's Item to be a Totem afterwards.
            RunState.Run.totems.Add(new TotemDefinition { tribe = tribe, ability = ability });
            // Three Wolves, a Stoat and a Bloodhound. The first test expects the Wolves and the
            // Bloodhound, but not the Stoat, to receive a Canine totem's sigil.
            BattleScene.SetDeck("Wolf", "Wolf", "Wolf", "Stoat", "Bloodhound");
            RegisterTotemPrefabs();
            scene = SigilBoard.Build(s =>
            {
                totemSlot = new GameObject("TotemSlot").AddComponent<TotemItemSlot>();
                totemSlot.gameObject.AddComponent<BoxCollider>();
                // Points the items manager's totemSlot field at the new slot; FindObjectOfType
                // takes the first Part1ItemsManager on the table.
                Set(Object.FindObjectOfType<Part1ItemsManager>(), "totemSlot", totemSlot);
            });
            SigilBoard.Run(scene.Battle.Piles.Initialize());
        }

        public static void RegisterTotemPrefabs()
        {
            // Registers a composite totem, one top piece per Tribe value and a single
            // CardGainAbility bottom, all under Prefabs/Items paths.
            EngineHost.Build(() =>
            {
                GameObject totem = new GameObject("CompositeTotem");
                totem.AddComponent<Animator>();
                Set(totem.AddComponent<Totem>(), "topPieceParent", new GameObject("Top").transform);
                Set(totem.GetComponent<Totem>(), "bottomPieceParent", new GameObject("Bottom").transform);
                totem.GetComponent<Totem>().Bottom.SetParent(totem.transform);
                Resources.Register("Prefabs/Items/CompositeTotem", EngineHost.MakePrefab(totem));
                // Every tribe gets an identical top piece, so a lookup for any tribe finds a
                // prefab.
                foreach (Tribe tribe in System.Enum.GetValues(typeof(Tribe)))
                {
                    Resources.Register("Prefabs/Items/TotemPieces/TotemTop_" + tribe, EngineHost.MakePrefab(Piece("TotemTop")));
                }
                Resources.Register("Prefabs/Items/TotemPieces/TotemBottom_CardGainAbility", EngineHost.MakePrefab(Piece("TotemBottom")));
            });
        }

        /// <summary>
        /// Builds a piece whose CompositeTotemPiece uses an Icon child's MeshRenderer as its
        /// emissive renderer. The child also carries a BoxCollider and an AbilityIconInteractable,
        /// which the hover test reads.
        /// </summary>
        internal static GameObject Piece(string name)
        {
            GameObject piece = new GameObject(name);
            GameObject icon = new GameObject("Icon");
            icon.transform.SetParent(piece.transform);
            icon.AddComponent<MeshRenderer>();
            icon.AddComponent<BoxCollider>();
            icon.AddComponent<AbilityIconInteractable>();
            Set(piece.AddComponent<CompositeTotemPiece>(), "emissiveRenderer", icon.GetComponent<MeshRenderer>());
            return piece;
        }

        private PlayableCard Draw(string name)
        {
            CardInfo info = scene.Battle.Piles.Deck.GetCardByName(name);
            SigilBoard.Run(scene.Battle.Piles.DrawCardFromDeck(info));
            // Assumes the drawn card is appended to the end of the hand.
            return scene.Hand.CardsInHand.Last();
        }

        private static int Flips(PlayableCard card)
        {
            // Looks at the first Animator under the card.
            return card.GetComponentInChildren<Animator>().PlayedStates.Count(s => s == "card_flip_inair");
        }

        [Fact]
        public void TotemGivesDrawnCardsOfItsTribeItsSigilFlippingEachNameOncePerBattle()
        {
            Build(Tribe.Canine, Ability.BeesOnHit);
            Totem totem = (Totem)totemSlot.Item;

            PlayableCard first = Draw("Wolf");
            PlayableCard second = Draw("Wolf");
            PlayableCard hound = Draw("Bloodhound");
            PlayableCard stoat = Draw("Stoat");

            Assert.True(first.HasAbility(Ability.BeesOnHit) && first.HasModFromTotem());
            Assert.True(second.HasAbility(Ability.BeesOnHit));
            Assert.True(hound.HasAbility(Ability.BeesOnHit));
            Assert.False(stoat.HasAbility(Ability.BeesOnHit));
            // Expected counts are 1, 0, 1. The second Wolf shares the first one's name, so it does
            // not flip; the Bloodhound is a new name and flips. The totem's trigger state plays
            // three times, once per Canine card, and not for the Stoat.
            Assert.Equal(new[] { 1, 0, 1 }, new[] { Flips(first), Flips(second), Flips(hound) });
            Assert.Equal(3, totem.Anim.PlayedStates.Count(s => s == "trigger"));
            Assert.True(first.GetComponent<BeesOnHit>() != null);
            AssertNoEngineErrors();
        }

        [Fact]
        public void EachBattleFlipsTheTribesCardsAgain()
        {
            Build(Tribe.Canine, Ability.BeesOnHit);
            Draw("Wolf");

            // Board.CleanUp is treated as the end of a battle; a Wolf drawn afterwards must flip
            // once again.
            SigilBoard.Run(scene.Board.CleanUp());
            PlayableCard next = Draw("Wolf");

            Assert.Equal(1, Flips(next));
            AssertNoEngineErrors();
        }

        [Fact]
        public void OpponentTotemsDoNotReactToThePlayersDraws()
        {
            Build(Tribe.Canine, Ability.BeesOnHit);
            GameObject opponentTotem = new GameObject("OpponentTotem");
            opponentTotem.AddComponent<Animator>();
            Set(opponentTotem.AddComponent<OpponentTotem>(), "topPieceParent", new GameObject("Top").transform);
            Set(opponentTotem.GetComponent<OpponentTotem>(), "bottomPieceParent", new GameObject("Bottom").transform);
            // The opponent totem gets a Hooved top and a Deathtouch bottom. The deck is then
            // swapped for a single Goat and the piles are cleaned and reinitialized, so only the
            // opponent totem could match the drawn card.
            opponentTotem.GetComponent<OpponentTotem>().SetData(new TotemItemData { top = new TotemTopData(Tribe.Hooved), bottom = new TotemDefinition { tribe = Tribe.Hooved, ability = Ability.Deathtouch }.MakeBottom() });
            BattleScene.SetDeck("Goat");
            SigilBoard.Run(scene.Battle.Piles.CleanUp());
            SigilBoard.Run(scene.Battle.Piles.Initialize());

            PlayableCard goat = Draw("Goat");

            Assert.False(goat.HasAbility(Ability.Deathtouch));
            AssertNoEngineErrors();
        }

        [Fact]
        public void TotemPieceGlowsGoldOnHoverAndShowsItsSigil()
        {
            Build(Tribe.Canine, Ability.BeesOnHit);
            CompositeTotemPiece bottom = totemSlot.Item.GetComponentInChildren<Totem>().Bottom.GetComponentInChildren<CompositeTotemPiece>();
            MeshRenderer glow = Get<Renderer>(bottom, "emissiveRenderer") as MeshRenderer;
            AbilityIconInteractable icon = glow.GetComponent<AbilityIconInteractable>();

            scene.Battle.Hover(totemSlot);
            // At 0.2 s the emission red must lie strictly between zero and brightGold's red,
            // showing a fade. At 0.5 s in total it must equal brightGold exactly.
            EngineHost.RunSeconds(0.2f);
            Color half = glow.material.GetColor("_EmissionColor");
            EngineHost.RunSeconds(0.3f);

            Assert.Equal(Ability.BeesOnHit, icon.Ability);
            Assert.True(half.r > 0f && half.r < GameColors.Instance.brightGold.r);
            Assert.Equal(GameColors.Instance.brightGold, glow.material.GetColor("_EmissionColor"));

            scene.Battle.Hover(null);
            // Half a second after the hover ends, the emission must be back to black.
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(Color.black, glow.material.GetColor("_EmissionColor"));
            AssertNoEngineErrors();
        }

        [Fact]
        public void TotemBottomsGetASeededLearnedSigilTheirTribeDoesNotAlreadyHave()
        {
            ProgressionData.SetAbilityLearned(Ability.BeesOnHit);
            ProgressionData.SetAbilityLearned(Ability.CorpseEater);
            ProgressionData.SetAbilityLearned(Ability.DrawRabbits);
            List<Ability> learned = AbilitiesUtil.GetAbilities(true);

            // Insect bottoms for seeds 0 to 29, power 0 to 5. A second pass must match, every pick
            // must be learned, and BeesOnHit and CorpseEater are expected never to appear for
            // Insect, although a Canine bottom may still get BeesOnHit.
            Ability[] picks = Enumerable.Range(0, 30).Select(seed => Pick(Tribe.Insect, seed, 0, 5)).ToArray();

            Assert.Equal(picks, Enumerable.Range(0, 30).Select(seed => Pick(Tribe.Insect, seed, 0, 5)).ToArray());
            Assert.DoesNotContain(Ability.BeesOnHit, picks);
            Assert.DoesNotContain(Ability.CorpseEater, picks);
            Assert.All(picks, p => Assert.Contains(p, learned));
            Assert.Contains(Ability.BeesOnHit, Enumerable.Range(0, 30).Select(seed => Pick(Tribe.Canine, seed, 0, 5)));
            // A power window of 6 to 9 is expected to fall back to Sharp.
            Assert.Equal(Ability.Sharp, Pick(Tribe.Insect, 3, 6, 9));
        }

        /// <summary>
        /// Starts from a bottom holding Ability.None and returns whatever AssignAbilityToBottom
        /// wrote into effectParams.ability.
        /// </summary>
        private static Ability Pick(Tribe tribe, int seed, int minPower, int maxPower)
        {
            TotemBottomData bottom = new TotemBottomData(Ability.None);
            TotemsUtil.AssignAbilityToBottom(bottom, tribe, seed, minPower, maxPower);
            return bottom.effectParams.ability;
        }
    }
}
