using System.Collections.Generic;
using DiskCardGame;
using GBC;
using UnityEngine;
using Xunit;

namespace Tests.Pixel
{
    /// <summary>
    /// Drives a pixel battle as the player would: the deck in the save, the battle scene loaded,
    /// the game started, then clicks on cards, slots and the bell, and Select to read on.
    /// </summary>
    public class PixelBattle
    {
        public PixelBattleScene Scene;

        /// <summary>
        /// Every message the text box showed and the player read on from.
        /// </summary>
        public List<string> Messages => reader.Messages;

        private TextBoxReader reader = new TextBoxReader();

        /// <summary>
        /// Runs before each frame, where a test plays the engine's part of firing animation
        /// events.
        /// </summary>
        public System.Action EachFrame;

        public static PixelBattle Start(string deckCard, EncounterData encounter, int deckSize = 20, string specialBattleId = null)
        {
            PixelBattle battle = Begin(deckCard, encounter, deckSize, specialBattleId);
            battle.RunUntil(() => battle.Scene.Bell.Pressable);
            return battle;
        }

        /// <summary>
        /// The deck saved, the scene loaded and the game started, before its first frame.
        /// </summary>
        public static PixelBattle Begin(string deckCard, EncounterData encounter, int deckSize = 20, string specialBattleId = null)
        {
            ProgressionData.SetMechanicLearned(MechanicsConcept.OpponentQueue);
            SaveData.Data.deck.Cards.Clear();
            for (int i = 0; i < deckSize; i++)
            {
                SaveData.Data.deck.AddCard(CardLoader.GetCardByName(deckCard));
            }
            PixelBattle battle = new PixelBattle { Scene = PixelBattleScene.Load() };
            EngineHost.RunFrame();
            battle.Scene.Turns.StartGame(encounter, specialBattleId);
            return battle;
        }

        /// <summary>
        /// Runs frames until the condition holds; a text box waiting for input is read on with
        /// Select.
        /// </summary>
        public void RunUntil(System.Func<bool> condition, int maxFrames = 3000)
        {
            bool met = EngineHost.RunUntil(() =>
            {
                if (condition() || EngineHost.Errors.Count > 0)
                {
                    return true;
                }
                EachFrame?.Invoke();
                reader.Step(Scene.TextBox);
                return false;
            }, maxFrames);
            Assert.True(met && condition(), "condition not met; errors: " + (EngineHost.Errors.Count > 0 ? EngineHost.Errors[0].ToString() : "none"));
        }

        public bool TextShown => TextBoxReader.Shown(Scene.TextBox);

        public void RunUntilEnded()
        {
            RunUntil(() => Scene.Turns.GameEnded);
        }

        public void Click(Component target)
        {
            Physics2D.PointerHit2D = target.GetComponent<Collider2D>();
            EngineHost.RunFrame();
            Input.TapKey(KeyCode.Mouse0);
            EngineHost.RunFrames(2);
        }

        /// <summary>
        /// Plays free cards from the hand into the empty player slots, then rings the bell.
        /// </summary>
        public void FillBoardAndRing()
        {
            foreach (PixelCardSlot slot in Scene.PlayerSlots)
            {
                PlayableCard card = Scene.Hand.CardsInHand.Find(x => x.CanPlay());
                if (slot.Card == null && card != null)
                {
                    PlayFromHand(card, slot);
                }
            }
            Click(Scene.Bell);
        }

        /// <summary>
        /// Fills the board and rings each turn until the battle ends.
        /// </summary>
        public void PlayUntilEnded(int maxTurns = 6)
        {
            for (int i = 0; i < maxTurns && !Scene.Turns.GameEnded; i++)
            {
                FillBoardAndRing();
                RunUntil(() => Scene.Bell.Pressable || Scene.Turns.GameEnded);
            }
            Assert.True(Scene.Turns.GameEnded);
        }

        public void PlayFromHand(PlayableCard card, CardSlot slot)
        {
            Click(card);
            RunUntil(() => Scene.Board.ChoosingSlot || Scene.Board.ChoosingSacrifices);
            Click(slot);
            RunUntil(() => slot.Card == card && !Scene.Hand.ChoosingSlot);
        }
    }
}
