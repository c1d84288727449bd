/*
 * Scripts a battle in which the opponent speaks a surrender line and gives up during its upkeep on
 * turn 1. A second line plays at the end of player combat when the life balance has reached 5 or
 * more.
 */
using System.Collections;
using System.Collections.Generic;
using GBC;
using UnityEngine;

namespace DiskCardGame;

public class DredgerBattleSequencer : SpecialBattleSequencer
{
    public override IEnumerator OpponentUpkeep()
    {
        if (TurnManager.Instance.TurnNumber == 1)
        {
            yield return DialogueHandler.Instance.PlayDialogueEvent("DredgerSurrender", TextBox.Style.Tech, (TurnManager.Instance.Opponent as PixelOpponent).DialogueSpeaker, null, TextBox.ScreenPosition.ForceTop);

            TurnManager.Instance.Opponent.SurrenderImmediate();
        }
    }

    public override IEnumerator PlayerCombatEnd()
    {
        if (LifeManager.Instance.Balance >= 5)
        {
            yield return DialogueHandler.Instance.PlayDialogueEvent("DredgerDefeatedTurn1", TextBox.Style.Tech, (TurnManager.Instance.Opponent as PixelOpponent).DialogueSpeaker, null, TextBox.ScreenPosition.ForceTop);
        }
    }
}
