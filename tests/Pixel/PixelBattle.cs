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
        public List<string> Messages = new List<string>();

        public static PixelBattle Start(string deckCard, EncounterData encounter, int deckSize = 20)
        {
            ProgressionData.SetMechanicLearned(MechanicsConcept.OpponentQueue);
            SaveData.Data.deck.Cards.Clear();
            for (int i = 0; i < deckSize; i++)
            {
                SaveData.Data.deck.AddCard(CardLoader.GetCardByName(deckCard));
            }
            PixelBattle battle = new PixelBattle { Scene = PixelBattleScene.Load() };
            EngineHost.RunFrame();
            battle.Scene.Turns.StartGame(encounter);
            battle.RunUntil(() => battle.Scene.Bell.Pressable);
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
                if (TextShown)
                {
                    if (EngineTestAccess.Get<GameObject>(Scene.TextBox, "continueArrow").activeSelf)
                    {
                        Messages.Add(Plain(EngineTestAccess.Get<PixelText>(EngineTestAccess.Get<PixelSequentialText>(Scene.TextBox, "text"), "pixelText").Text));
                    }
                    Input.TapKey(KeyCode.Return);
                }
                return false;
            }, maxFrames);
            Assert.True(met && condition(), "condition not met; errors: " + (EngineHost.Errors.Count > 0 ? EngineHost.Errors[0].ToString() : "none"));
        }

        /// <summary>
        /// What the player reads: the text without its colour tags.
        /// </summary>
        public static string Plain(string text)
        {
            return System.Text.RegularExpressions.Regex.Replace(text, "<[^>]*>", "");
        }

        public bool TextShown => EngineTestAccess.Get<GameObject>(Scene.TextBox, "boxParent").activeSelf;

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

        public void PlayFromHand(PlayableCard card, CardSlot slot)
        {
            Click(card);
            RunUntil(() => Scene.Board.ChoosingSlot || Scene.Board.ChoosingSacrifices);
            Click(slot);
            RunUntil(() => slot.Card == card && !Scene.Hand.ChoosingSlot);
        }
    }
}
