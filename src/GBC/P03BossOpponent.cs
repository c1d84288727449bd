/*
 * Runs the scanner phase for this boss. When a new phase starts, the player's strongest board card
 * is scanned and copied into the first four opponent slots. If the player has no cards on the
 * board, one dialogue line plays instead. The opponent queue is cleared before the scan. Dialogue
 * wording depends on whether the player had one card or several.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using UnityEngine;

namespace GBC
{
    public class P03BossOpponent : PixelBossOpponent
    {
        protected override string DefeatedDialogueEventId
        {
            get
            {
                return "P03BossBattleDefeated";
            }
        }

        protected override TextBox.Style TextBoxStyle
        {
            get
            {
                return TextBox.Style.Tech;
            }
        }

        protected override IEnumerator StartNewPhaseSequence()
        {
            yield return ScannerSequence();
            yield break;
        }

        private IEnumerator ScannerSequence()
        {
            List<CardSlot> slotsWithCards = Singleton<BoardManager>.Instance.PlayerSlotsCopy.FindAll((CardSlot x) => x.Card != null);
            if (slotsWithCards.Count > 0)
            {
                // The opponent queue is emptied before the copies are placed.
                yield return this.ClearQueue();

                if (slotsWithCards.Count > 1)
                {
                    yield return Singleton<DialogueHandler>.Instance.PlayDialogueEvent("P03BossPreScannerChoose", TextBox.Style.Tech, DialogueSpeaker, null, TextBox.ScreenPosition.OppositeOfPlayer, true);
                }
                else
                {
                    yield return Singleton<DialogueHandler>.Instance.PlayDialogueEvent("P03BossPreScannerNoChoice", TextBox.Style.Tech, DialogueSpeaker, null, TextBox.ScreenPosition.OppositeOfPlayer, true);
                }

                // Strength is attack plus health. For example, a 2/2 (total 4) loses to a 1/4
                // (total 5). On a tie, OrderByDescending keeps slot order, so the earlier slot
                // wins.
                CardSlot chosenSlot = slotsWithCards.OrderByDescending(x => x.Card.Attack + x.Card.Health).First();

                GameObject scannerAnimObj = GameObject.Instantiate(ResourceBank.Get<GameObject>("Prefabs/GBCUI/OpponentSpecific/ScannerUIAnim"));
                scannerAnimObj.transform.position = chosenSlot.transform.position;

                yield return new WaitForSeconds(1f);
                yield return Singleton<DialogueHandler>.Instance.PlayDialogueEvent("P03BossScan1", TextBox.Style.Tech, DialogueSpeaker, null, TextBox.ScreenPosition.ForceTop, true);

                Animator scannerAnim = scannerAnimObj.GetComponentInChildren<Animator>();
                scannerAnim.Play("scan", 0, 0f);
                // The scanner object is destroyed after 2 seconds, while the sequence continues
                // after 1.25 seconds.
                GameObject.Destroy(scannerAnimObj, 2f);
                yield return new WaitForSeconds(1.25f);

                // The card's info is read only after the waits, from the card still in the chosen
                // slot.
                CardInfo chosenCardInfo = chosenSlot.Card.Info;

                for (int i = 0; i < 4; i++)
                {
                    // Copies are loaded fresh by name, so they have the base card's stats and not
                    // the scanned card's mods. Indices 0 to 3 require the opponent side to have at
                    // least four slots.
                    yield return Singleton<BoardManager>.Instance.CreateCardInSlot(CardLoader.GetCardByName(chosenCardInfo.name), Singleton<BoardManager>.Instance.OpponentSlotsCopy[i], 0.1f, true);
                }
                yield return new WaitForSeconds(0.5f);

                yield return Singleton<DialogueHandler>.Instance.PlayDialogueEvent("P03BossScan2", TextBox.Style.Tech, DialogueSpeaker, null, TextBox.ScreenPosition.OppositeOfPlayer, true);
            }
            else
            {
                yield return Singleton<DialogueHandler>.Instance.PlayDialogueEvent("P03BossScanNone", TextBox.Style.Tech, DialogueSpeaker, null, TextBox.ScreenPosition.OppositeOfPlayer, true);
            }
            yield break;
        }
    }
}
