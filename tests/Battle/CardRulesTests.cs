/*
 * Checks card stat and trigger rules inside a running battle: temporary modifications and
 * neighbour buffs, death with its bone reward, overkill damage passing to a queued card, copying
 * modifications onto a spawned card, and the order in which upkeep triggers reach their receivers.
 * Each test builds a BattleScene, starts the battle, places cards directly into slots and then
 * moves the engine forward through the scene or EngineHost before asserting. Every test ends by
 * checking that the engine logged no errors. In the last test the nested receiver classes all
 * write into the static OrderLog, so it must be cleared before any of them runs.
 */
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    public class CardRulesTests : EngineTest
    {
        [Fact]
        public void StatsAddTemporaryModsAndNeighbourBuffsFloorAtZeroAndUpkeepModsDrop()
        {
            BattleScene scene = BattleScene.Build();
            scene.StartBattle();
            // The second Stoat sits in the slot next to this one, so its BuffNeighbours sigil
            // raises this card's attack; the expected 2 is base attack 1 plus that buff.
            PlayableCard stoat = scene.PutCard("Stoat", scene.PlayerSlots[1]);
            scene.PutCard("Stoat", scene.PlayerSlots[2], i => i.Mods.Add(new CardModificationInfo(Ability.BuffNeighbours)));
            Assert.Equal(2, stoat.Attack);

            // Both totem modifications share one singletonId, so the second replaces the first and
            // only +1/+1 counts: attack 1 + 1 (neighbour) + 1 = 3 and health 2 + 1 = 3. If both
            // counted, attack would come to 4.
            stoat.AddTemporaryMod(new CardModificationInfo(2, 1) { singletonId = "totem" });
            stoat.AddTemporaryMod(new CardModificationInfo(1, 1) { singletonId = "totem" });
            Assert.Equal(3, stoat.Attack);
            Assert.Equal(3, stoat.MaxHealth);

            // Together these give 3 - 9 = -6, which the attack getter floors at 0. RemoveOnUpkeep
            // means the next upkeep drops the modification.
            stoat.AddTemporaryMod(new CardModificationInfo(-9, 0) { RemoveOnUpkeep = true });
            Assert.Equal(0, stoat.Attack);
            // Ending the turn with a draw runs on through the player's next upkeep, which removes
            // the -9 modification, so attack is back to 3.
            scene.EndTurn(draw: true);
            Assert.Equal(3, stoat.Attack);
            AssertNoEngineErrors();
        }

        [Fact]
        public void KilledPlayerCardGivesABoneAndIsDestroyedAfterTwoSeconds()
        {
            // The Bones mechanic is marked learned before the scene is built, because the test
            // expects a bone and a bone token to appear.
            ProgressionData.SetMechanicLearned(MechanicsConcept.Bones);
            BattleScene scene = BattleScene.Build();
            scene.StartBattle();
            PlayableCard squirrel = scene.PutCard("Squirrel", scene.PlayerSlots[0]);
            // The Wolf is flagged as an opponent card so it attacks the Squirrel across from it on
            // the opponent's turn.
            scene.PutCard("Wolf", scene.OpponentSlots[0]).SetIsOpponentCard(true);

            scene.RingBell();
            // Each RunUntil is a bounded wait for the condition. The first waits for the card to
            // die.
            EngineHost.RunUntil(() => squirrel.Dead, 2000);
            float died = Time.time;
            // This uses Unity's overloaded equality, which makes the card compare equal to null
            // once its GameObject is destroyed, so the loop ends when the card is removed and not
            // merely when it dies.
            EngineHost.RunUntil(() => squirrel == null, 2000);

            // The gap between death and destruction must fall between 2 and 3 seconds.
            Assert.InRange(Time.time - died, 2f, 3f);
            Assert.Null(scene.PlayerSlots[0].Card);
            Assert.Equal(1, scene.Resources.PlayerBones);
            Assert.Single(Object.FindObjectsOfType<BoneTokenInteractable>());
            AssertNoEngineErrors();
        }

        [Fact]
        public void OverkillDamageGoesOnToTheCardQueuedBehind()
        {
            // The OpponentQueue mechanic is learned and a Leshy opponent is built so the Stoat in
            // the first turn plan shows up as a queued card behind the board.
            ProgressionData.SetMechanicLearned(MechanicsConcept.OpponentQueue);
            BattleScene scene = BattleScene.Build(s => s.BuildLeshy());
            scene.StartBattle(Opponent.Type.Default, new[] { "Stoat" });
            PlayableCard queued = scene.Turns.Opponent.Queue[0];
            // A Squirrel goes into the board slot in front of the queued Stoat, and the player's
            // Wolf is placed in the matching column opposite it.
            scene.PutCard("Squirrel", queued.QueuedSlot).SetIsOpponentCard(true);
            scene.PutCard("Wolf", scene.PlayerSlots[queued.QueuedSlot.Index]);

            scene.RingBell();
            EngineHost.RunUntil(() => !scene.Turns.IsPlayerTurn, 2000);

            // No damage reaches the opponent, because the damage left over after the Squirrel dies
            // lands on the queued Stoat and brings it to 0 health.
            Assert.Equal(0, scene.Life.OpponentDamage);
            Assert.Equal(0, queued.Health);
            Assert.True(queued.Dead);
            AssertNoEngineErrors();
        }

        [Fact]
        public void SpawnWithCopiedModsDropsTheFirstModCarryingTheExcludedSigil()
        {
            BattleScene scene = BattleScene.Build();
            scene.StartBattle();
            // Only the first two modifications here can be copied; the +5 health one is flagged
            // nonCopyable.
            PlayableCard source = scene.PutCard("Stoat", scene.PlayerSlots[0], i =>
            {
                i.Mods.Add(new CardModificationInfo(Ability.Sharp));
                i.Mods.Add(new CardModificationInfo(2, 0));
                i.Mods.Add(new CardModificationInfo(0, 5) { nonCopyable = true });
            });
            source.AddTemporaryMod(new CardModificationInfo(Ability.Sharp));
            source.AddTemporaryMod(new CardModificationInfo(0, 1));

            // Spawns a Wolf that copies the source's modifications, with Sharp excluded.
            PlayableCard copy = CardSpawner.SpawnPlayableCardWithCopiedMods(CardLoader.GetCardByName("Wolf"), source, Ability.Sharp);

            // The copy has no Sharp, although Sharp was on the source both as a base modification
            // and as a temporary one.
            Assert.False(copy.HasAbility(Ability.Sharp));
            // Wolf attack 3 plus the copied +2 gives 5. Health is Wolf's 2 plus the temporary +1,
            // and the nonCopyable +5 is not carried over.
            Assert.Equal(3 + 2, copy.Attack);
            Assert.Equal(2 + 1, copy.Health);
            AssertNoEngineErrors();
        }

        [Fact]
        public void TriggersReachEarlyReceiversThenBoardThenLateReceiversThenHand()
        {
            BattleScene scene = BattleScene.Build();
            scene.StartBattle();
            // OrderLog is static and shared between tests, so entries left by an earlier run must
            // be cleared first.
            OrderLog.Entries.Clear();
            PlayableCard onBoard = scene.PutCard("Stoat", scene.PlayerSlots[0]);
            onBoard.gameObject.AddComponent<BoardLogReceiver>();
            PlayableCard faceDown = scene.PutCard("Stoat", scene.PlayerSlots[1]);
            faceDown.gameObject.AddComponent<BoardLogReceiver>();
            // This card is turned face down, and the expected log holds only one "board" entry, so
            // the receiver on this face-down card is not called.
            faceDown.SetFaceDown(true, true);
            scene.Hand.CardsInHand[0].gameObject.AddComponent<HandLogReceiver>();
            LateLogReceiver late = new GameObject("Late").AddComponent<LateLogReceiver>();
            new GameObject("Early").AddComponent<EarlyLogReceiver>();

            // The trigger count is read before the run because the early receiver's seed depends
            // on it.
            int triggersBefore = scene.Triggers.NumTriggersThisBattle;
            scene.Run(scene.Triggers.TriggerAll(Trigger.Upkeep, false, true));

            // The order is early non-card receivers, then cards on the board, then the remaining
            // non-card receivers, then cards in hand.
            Assert.Equal(new[] { "early", "board", "late", "hand" }, OrderLog.Entries.ToArray());
            // TriggerAll has already counted this trigger when the early receiver asks for a seed,
            // so the seed is the save's seed plus the earlier count plus 1.
            Assert.Equal(SaveManager.SaveFile.GetCurrentRandomSeed() + triggersBefore + 1, OrderLog.EarlySeed);
            // The late receiver destroys itself inside its own handler. Once the run finishes it
            // compares equal to null.
            Assert.True(late == null);
            // The trigger stack must be empty again after the dispatch.
            Assert.Equal(0, scene.Triggers.StackSize);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Shared record that the test receivers write into: the order of the labels they log, and
        /// the seed the early receiver read.
        /// </summary>
        private static class OrderLog
        {
            public static readonly List<string> Entries = new List<string>();

            public static int EarlySeed;
        }

        /// <summary>
        /// Base non-card receiver that answers every upkeep and logs its Label. Subclasses change
        /// the label or when it runs.
        /// </summary>
        private class LogReceiver : NonCardTriggerReceiver
        {
            protected virtual string Label => "late";

            public override bool RespondsToUpkeep(bool playerUpkeep)
            {
                return true;
            }

            public override IEnumerator OnUpkeep(bool playerUpkeep)
            {
                OrderLog.Entries.Add(Label);
                // The short wait makes OnUpkeep a coroutine that takes time, so the order only
                // holds if the dispatcher waits for each receiver before calling the next.
                yield return new WaitForSeconds(0.1f);
            }
        }

        private class EarlyLogReceiver : LogReceiver
        {
            /// <summary>
            /// TriggerBeforeCards places this receiver ahead of the board cards.
            /// </summary>
            public override bool TriggerBeforeCards => true;

            protected override string Label => "early";

            public override IEnumerator OnUpkeep(bool playerUpkeep)
            {
                OrderLog.EarlySeed = GetRandomSeed();
                yield return base.OnUpkeep(playerUpkeep);
            }
        }

        private class LateLogReceiver : LogReceiver
        {
            public override IEnumerator OnUpkeep(bool playerUpkeep)
            {
                // It calls Destroy and then checks that the object still exists within the same
                // handler, before it logs its label.
                Destroy();
                Assert.True(this != null);
                yield return base.OnUpkeep(playerUpkeep);
            }
        }

        /// <summary>
        /// Receiver attached to a card's GameObject. It is added to a board card and to a hand card
        /// in the trigger-order test.
        /// </summary>
        private class BoardLogReceiver : TriggerReceiver
        {
            public override bool RespondsToUpkeep(bool playerUpkeep)
            {
                return true;
            }

            public override IEnumerator OnUpkeep(bool playerUpkeep)
            {
                OrderLog.Entries.Add("board");
                yield break;
            }
        }

        /// <summary>
        /// Goes on a hand card and logs "hand" rather than "board", so hand dispatch shows up on
        /// its own in the log.
        /// </summary>
        private class HandLogReceiver : BoardLogReceiver
        {
            public override IEnumerator OnUpkeep(bool playerUpkeep)
            {
                OrderLog.Entries.Add("hand");
                yield break;
            }
        }
    }
}
