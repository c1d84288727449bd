/*
 * Displays a victory deathcard for each completed past run in the save file, up to the number of
 * serialized card slots. Start picks out the completed runs in order, and InitializeDeathcard
 * turns each slot into a shown, non-interactive card carrying that run's name, head type and eye
 * state.
 */
using System.Collections.Generic;
using UnityEngine;
using DiskCardGame;

namespace DiskCardGame;

public class PastVictoryDeathcards : ManagedBehaviour
{
	[SerializeField]
	private List<SelectableCard> victoryDeathcards;

	private void Start()
	{
		if (SaveManager.SaveFile.pastRuns == null)
		{
			return;
		}
		int completedRunIndex = 0;
		foreach (RunState pastRun in SaveManager.SaveFile.pastRuns)
		{
			if (pastRun != null && pastRun.completed)
			{
				// Completed runs beyond the last slot are still counted but are not displayed.
				if (completedRunIndex < victoryDeathcards.Count)
				{
					InitializeDeathcard(victoryDeathcards[completedRunIndex], pastRun.deathcardName, pastRun.playerAvatarHead, pastRun.eyeState == EyeballState.Missing);
				}
				completedRunIndex++;
			}
		}
	}

	private void InitializeDeathcard(SelectableCard deathcard, string name, CompositeFigurine.FigurineType headType, bool lostEye)
	{
		deathcard.gameObject.SetActive(value: true);
		CardInfo cardByName = CardLoader.GetCardByName("!DEATHCARD_VICTORY");
		CardModificationInfo cardModificationInfo = new CardModificationInfo();
		cardModificationInfo.deathCardInfo = new DeathCardInfo(headType, lostEye);
		cardModificationInfo.nameReplacement = name;
		cardByName.Mods.Add(cardModificationInfo);
		deathcard.RenderInfo.nameOverride = name;
		// Only the replaced name is shown, while attack and health stay hidden.
		deathcard.RenderInfo.hiddenAttack = (deathcard.RenderInfo.hiddenHealth = true);
		deathcard.SetInfo(cardByName);
		deathcard.SetEnabled(enabled: false);
		deathcard.SetInteractionEnabled(enabled: false);
	}
}
