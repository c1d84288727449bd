using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using Tests.Battle;
using UnityEngine;

namespace Tests.Sigils
{
    /// <summary>
    /// The battle table (tests/Battle/BattleScene) with the helpers the sigil tests share: cards
    /// placed through the board's own methods, resources paid in, coroutines run to their end.
    /// </summary>
    public class SigilBoard
    {
        public BattleScene Battle;
        public BoardManager3D Board;
        public PlayerHand3D Hand;
        public ResourcesManager Resources;
        public CombatPhaseManager Combat;
        public List<CardSlot> PlayerSlots;
        public List<CardSlot> OpponentSlots;

        public static SigilBoard Build(System.Action<BattleScene> extra = null)
        {
            SigilBoard scene = new SigilBoard();
            LinesRead.Clear();
            scene.Battle = BattleScene.Build(extra);
            scene.Board = scene.Battle.Board;
            scene.Hand = scene.Battle.Hand;
            scene.Resources = scene.Battle.Resources;
            scene.Combat = scene.Battle.Turns.CombatPhaseManager;
            scene.PlayerSlots = scene.Battle.PlayerSlots;
            scene.OpponentSlots = scene.Battle.OpponentSlots;
            EngineHost.RunFrame();
            return scene;
        }

        /// <summary>
        /// Runs a game coroutine on the frame loop until it ends (at most 60 s of frames).
        /// </summary>
        public static void Run(IEnumerator routine)
        {
            bool done = false;
            CustomCoroutine.Instance.StartCoroutine(Wrap(routine, () => done = true));
            if (!EngineHost.RunUntil(() => done || ReadOnDialogue(), 3600) || !done)
            {
                throw new System.TimeoutException("coroutine did not finish: " + (EngineHost.Errors.Count > 0 ? EngineHost.Errors[0].ToString() : "no error"));
            }
        }

        /// <summary>
        /// A new card of the given id in the slot, resolved on the board as a played card is.
        /// </summary>
        public PlayableCard Place(string cardName, CardSlot slot, bool resolveTriggers = true)
        {
            Run(Board.CreateCardInSlot(CardLoader.GetCardByName(cardName), slot, 0f, resolveTriggers));
            return slot.Card;
        }

        public PlayableCard Place(CardInfo info, CardSlot slot, bool resolveTriggers = true)
        {
            Run(Board.CreateCardInSlot(info, slot, 0f, resolveTriggers));
            return slot.Card;
        }

        /// <summary>
        /// A card of the given id with extra abilities (a copy of its data).
        /// </summary>
        public static CardInfo CardWith(string cardName, params Ability[] abilities)
        {
            CardInfo info = CardLoader.GetCardByName(cardName);
            CardModificationInfo mod = new CardModificationInfo();
            mod.abilities.AddRange(abilities);
            info.Mods.Add(mod);
            return info;
        }

        public void AddBones(int amount)
        {
            Run(Resources.AddBones(amount));
        }

        public void AddEnergy(int amount)
        {
            Run(Resources.AddMaxEnergy(amount));
            Run(Resources.AddEnergy(amount));
        }

        public void Activate(PlayableCard card, Ability ability)
        {
            Run(card.TriggerHandler.OnTrigger(Trigger.ActivatedAbility, ability));
        }

        /// <summary>
        /// Lines of dialogue the player has read on (Select pressed) while Run waited.
        /// </summary>
        public static List<string> LinesRead = new List<string>();

        private static bool ReadOnDialogue()
        {
            TextDisplayer text = Singleton<TextDisplayer>.Instance;
            if (text != null && text.Displaying && EngineHost.Errors.Count == 0)
            {
                string line = ((UnityEngine.UI.Text)typeof(TextDisplayer).GetField("textMesh", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(text)).text;
                if (LinesRead.Count == 0 || LinesRead[LinesRead.Count - 1] != line)
                {
                    LinesRead.Add(line);
                }
                if (Time.frameCount % 4 == 0)
                {
                    Input.TapKey(KeyCode.Return);
                }
            }
            return false;
        }

        private static IEnumerator Wrap(IEnumerator routine, System.Action onDone)
        {
            yield return routine;
            onDone();
        }
    }
}
