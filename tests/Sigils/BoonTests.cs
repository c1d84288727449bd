/*
 * Checks the battle-start boons kept on the run's deck. Each test adds boons to
 * RunState.Run.playerDeck and then builds a Stoat-deck board, whose setup also registers the boon
 * card animation prefab and a first-person rig. The boons fire either through a full StartBattle
 * or by running the BoonsHandler pre-combat coroutine directly, and the player row is then read
 * back by card name.
 */
using System.Linq;
using DiskCardGame;
using Tests.Battle;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Sigils
{
    public class BoonTests : EngineTest
    {
        /// <summary>
        /// The player's first-person rig (its animations show the boon card) beside the table.
        /// </summary>
        private static SigilBoard Build()
        {
            BattleScene.SetDeck("Stoat", "Stoat", "Stoat", "Stoat", "Stoat", "Stoat");
            return SigilBoard.Build(s =>
            {
                // The animation prefab is a parent with a child named Card that carries a wired
                // SelectableCard, registered under its FirstPersonAnimations Resources path.
                GameObject boonCard = new GameObject("BoonCardTriggerAnimation");
                GameObject card = new GameObject("Card");
                card.transform.SetParent(boonCard.transform);
                Tests.Pixel.SceneWiring.Wire(card.AddComponent<SelectableCard>());
                Resources.Register("Prefabs/FirstPersonAnimations/BoonCardTriggerAnimation", EngineHost.MakePrefab(boonCard));
                GameObject player = new GameObject("FirstPersonController");
                player.AddComponent<FirstPersonController>();
                // The animation controller gets the board views' camera when there is one, and a
                // fresh PixelCamera otherwise.
                Set(player.AddComponent<FirstPersonAnimationController>(), "pixelCamera", s.Views.GetComponentInChildren<Camera>() ?? new GameObject("PixelCamera").AddComponent<Camera>());
            });
        }

        private static string[] Row(SigilBoard scene)
        {
            // Gives one entry per player slot, with null where the slot is empty, so a row might
            // read Goat, null, Tree, Tree.
            return scene.PlayerSlots.Select(s => s.Card?.Info.name).ToArray();
        }

        [Fact]
        public void PreCombatBoonsSetUpTheBoardBeforeTheFirstTurn()
        {
            // The boons go on the deck before Build, so they are already in place when StartBattle
            // runs the pre-combat step.
            RunState.Run.playerDeck.AddBoon(BoonData.Type.StartingGoat);
            RunState.Run.playerDeck.AddBoon(BoonData.Type.StartingTrees);
            RunState.Run.playerDeck.AddBoon(BoonData.Type.MinorStartingBones);
            RunState.Run.playerDeck.AddBoon(BoonData.Type.MinorStartingBones);
            RunState.Run.playerDeck.AddBoon(BoonData.Type.StartingBones);
            RunState.Run.playerDeck.AddBoon(BoonData.Type.StartingBones);
            SigilBoard scene = Build();

            scene.Battle.StartBattle();

            string[] row = Row(scene);
            // One Goat and three Trees fill all four player slots, and the four bone boons
            // together must come to 10 bones.
            Assert.Single(row.Where(n => n == "Goat"));
            Assert.Equal(3, row.Count(n => n == "Tree"));
            Assert.Equal(10, scene.Resources.PlayerBones);
            Assert.True(scene.Battle.PlayerCanAct);
            AssertNoEngineErrors();
        }

        [Fact]
        public void GoatTakesARandomEmptySlot()
        {
            RunState.Run.playerDeck.AddBoon(BoonData.Type.StartingGoat);
            string[] slotsTaken = new string[6];
            for (int i = 0; i < slotsTaken.Length; i++)
            {
                EngineHost.Reset();
                // Seeds 0, 31, ..., 155 give six random states, each one used on a freshly reset
                // host and a new board.
                Random.InitState(i * 31);
                SigilBoard scene = Build();
                SigilBoard.Run(Singleton<BoonsHandler>.Instance.ActivatePreCombatBoons());
                slotsTaken[i] = string.Join(",", Row(scene));
            }

            Assert.All(slotsTaken, r => Assert.Single(r.Split(',').Where(n => n == "Goat")));
            // More than one distinct row across the six seeds shows that the Goat's slot is picked
            // at random and not fixed.
            Assert.True(slotsTaken.Distinct().Count() > 1);
            AssertNoEngineErrors();
        }

        [Fact]
        public void BoonsOnlyWorkInPartOne()
        {
            // The Part 3 scene is loaded before the boons and the board, so activation must leave
            // the row empty and bones at 0.
            SceneManager.LoadScene("Part3_CardBattle");
            RunState.Run.playerDeck.AddBoon(BoonData.Type.StartingTrees);
            RunState.Run.playerDeck.AddBoon(BoonData.Type.StartingBones);
            SigilBoard scene = Build();

            SigilBoard.Run(Singleton<BoonsHandler>.Instance.ActivatePreCombatBoons());

            Assert.All(scene.PlayerSlots, s => Assert.Null(s.Card));
            Assert.Equal(0, scene.Resources.PlayerBones);
            AssertNoEngineErrors();
        }
    }
}
