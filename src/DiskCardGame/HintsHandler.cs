/*
 * Turns rejected player actions into throttled hint dialogue. Each static Hint wraps a dialogue
 * event id and a frequency, so a repeated mistake does not replay its line every time.
 * OnNonplayableCardClicked finds the first reason a card cannot be played, checking energy, gems,
 * bones, board room and then blood, and passes card names and costs as dialogue variables. In Part
 * 2 saves it instead shows a fixed message in the GBC text box, using [c:...] colour codes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using GBC;

namespace DiskCardGame;

public class HintsHandler
{
	/// <summary>
	/// Hint instances are static, so their attempt counters are shared by every caller and nothing
	/// here resets them between battles.
	/// </summary>
	private static HintsHandler.Hint notEnoughBloodHint = new HintsHandler.Hint("Hint_NotEnoughBlood", 3);

	private static HintsHandler.Hint notEnoughBloodButSquirrelHint = new HintsHandler.Hint("Hint_NotEnoughBloodButSquirrel", 2);

	private static HintsHandler.Hint notEnoughBloodTerrainHint = new HintsHandler.Hint("Hint_NotEnoughBloodTerrain", 2);

	private static HintsHandler.Hint notEnoughBonesHint = new HintsHandler.Hint("Hint_NotEnoughBones", 3);

	private static HintsHandler.Hint notEnoughEnergyHint = new HintsHandler.Hint("Hint_NotEnoughEnergy", 2);

	private static HintsHandler.Hint notEnoughGemsHint = new HintsHandler.Hint("Hint_NotEnoughGems", 2);

	private static HintsHandler.Hint slotsFullHint = new HintsHandler.Hint("Hint_AllSlotsFull", 2);

	private static HintsHandler.Hint cantSacrificeTerrainHint = new HintsHandler.Hint("Hint_CantSacrificeTerrain", 1);

	private static HintsHandler.Hint drawCardDuringTurnHint = new HintsHandler.Hint("Hint_DrawDuringTurn", 1);

	private static HintsHandler.Hint drawCardDuringFirstTurnHint = new HintsHandler.Hint("Hint_DrawDuringFirstTurn", 1);

	private static HintsHandler.Hint playDuringDrawPhaseHint = new HintsHandler.Hint("Hint_PlayDuringDrawPhase", 1);

	private static HintsHandler.Hint consumableOutsideOfBattleHint = new HintsHandler.Hint("Hint_ConsumableOutsideOfBattle", 3);

	private static HintsHandler.Hint consumableDuringDrawPhaseHint = new HintsHandler.Hint("Hint_ConsumableDuringDrawPhase", 2);

	private static HintsHandler.Hint scissorsNoTargetsHint = new HintsHandler.Hint("Hint_ScissorsNoTarget", 2);

	private static HintsHandler.Hint fishhookNoTargetsHint = new HintsHandler.Hint("Hint_FishhookNoTarget", 2);

	private static HintsHandler.Hint takeCardBeforeOtherFlippedHint = new HintsHandler.Hint("Hint_FlipBothCardChoices", 2);

	public static void OnNonplayableCardClicked(PlayableCard card, List<PlayableCard> cardsInHand)
	{
		// Part 2 saves skip the throttled hints entirely; every press shows the GBC message.
		if (SaveManager.SaveFile.IsPart2)
		{
			HintsHandler.OnGBCNonPlayableCardPressed(card);
			return;
		}
		if (card.EnergyCost > Singleton<ResourcesManager>.Instance.PlayerEnergy)
		{
			// Passes the card name, its energy cost and the player's current energy as the
			// dialogue's variable strings.
			HintsHandler.notEnoughEnergyHint.TryPlayDialogue(new string[]
			{
				card.Info.DisplayedNameLocalized,
				card.EnergyCost.ToString(),
				Singleton<ResourcesManager>.Instance.PlayerEnergy.ToString()
			});
			return;
		}
		// Only the first missing gem is named, wrapped in a rich-text colour tag closed by
		// </color>.
		if (card.Info.GemsCost.Exists((GemType x) => !Singleton<ResourcesManager>.Instance.HasGem(x)))
		{
			GemType gemType = card.Info.GemsCost.Find((GemType x) => !Singleton<ResourcesManager>.Instance.HasGem(x));
			HintsHandler.notEnoughGemsHint.TryPlayDialogue(new string[]
			{
				card.Info.DisplayedNameLocalized,
				HintsHandler.GetColorCodeForGem(gemType) + Localization.Translate(gemType.ToString()) + "</color>"
			});
			return;
		}
		if (card.Info.BonesCost > Singleton<ResourcesManager>.Instance.PlayerBones)
		{
			HintsHandler.notEnoughBonesHint.TryPlayDialogue(new string[]
			{
				card.Info.DisplayedNameLocalized,
				card.Info.BonesCost.ToString()
			});
			return;
		}
		// Room is checked before blood, so a full board gives the slots hint even when blood is
		// also short.
		if (!Singleton<BoardManager>.Instance.SacrificesCreateRoomForCard(card, Singleton<BoardManager>.Instance.GetSlots(true)))
		{
			HintsHandler.slotsFullHint.TryPlayDialogue(null);
			return;
		}
		// Example: a cost-2 card, sacrifices worth 1 on the board, a Squirrel in hand and an empty
		// slot among GetSlots(true) select the squirrel hint.
		if (cardsInHand != null && cardsInHand.Exists((PlayableCard x) => x.Info.name == "Squirrel") && Singleton<BoardManager>.Instance.AvailableSacrificeValue == card.Info.BloodCost - 1 && Singleton<BoardManager>.Instance.GetSlots(true).Exists((CardSlot x) => x.Card == null))
		{
			HintsHandler.notEnoughBloodButSquirrelHint.TryPlayDialogue(new string[]
			{
				card.Info.DisplayedNameLocalized
			});
			return;
		}
		// Otherwise, if any non-opponent card on the board cannot be sacrificed, the hint names
		// the first such card.
		PlayableCard playableCard = Singleton<BoardManager>.Instance.CardsOnBoard.Find((PlayableCard x) => !x.OpponentCard && !x.CanBeSacrificed);
		if (playableCard != null)
		{
			HintsHandler.notEnoughBloodTerrainHint.TryPlayDialogue(new string[]
			{
				playableCard.Info.DisplayedNameLocalized
			});
			return;
		}
		HintsHandler.notEnoughBloodHint.TryPlayDialogue(new string[]
		{
			card.Info.DisplayedNameLocalized,
			card.Info.BloodCost.ToString()
		});
	}

	public static void CardClickedDuringDrawPhase()
	{
		HintsHandler.playDuringDrawPhaseHint.TryPlayDialogue(null);
	}

	public static void OnNonsacrificableCardClicked(PlayableCard card)
	{
		HintsHandler.cantSacrificeTerrainHint.TryPlayDialogue(new string[]
		{
			card.Info.DisplayedNameLocalized
		});
	}

	public static void OnClickCardPilesDuringTurn()
	{
		// Turn 1 or earlier uses its own hint.
		if (Singleton<TurnManager>.Instance.TurnNumber <= 1)
		{
			HintsHandler.drawCardDuringFirstTurnHint.TryPlayDialogue(null);
			return;
		}
		HintsHandler.drawCardDuringTurnHint.TryPlayDialogue(null);
	}

	public static void OnClickOnConsumableOutsideOfBattle()
	{
		HintsHandler.consumableOutsideOfBattleHint.TryPlayDialogue(null);
	}

	public static void OnClickOnConsumableDuringDrawPhase()
	{
		// On the first turn no hint plays and this hint's attempt counter does not advance.
		if (Singleton<TurnManager>.Instance.TurnNumber > 1)
		{
			HintsHandler.consumableDuringDrawPhaseHint.TryPlayDialogue(null);
		}
	}

	public static void OnClickOnScissorsNoTargets()
	{
		HintsHandler.scissorsNoTargetsHint.TryPlayDialogue(null);
	}

	public static void OnClickOnFishhookNoTargets()
	{
		HintsHandler.fishhookNoTargetsHint.TryPlayDialogue(null);
	}

	public static void OnClickCardChoiceWhileOtherFlipped()
	{
		HintsHandler.takeCardBeforeOtherFlippedHint.TryPlayDialogue(null);
	}

	private static void OnGBCNonPlayableCardPressed(PlayableCard card)
	{
		string text;
		// Same check order as the main path, but without the squirrel and unsacrificable-card
		// cases, so anything past the room check is reported as missing blood. Only the gem
		// message goes through Localization.Translate.
		if (card.Info.EnergyCost > Singleton<ResourcesManager>.Instance.PlayerEnergy)
		{
			text = "You do not have enough [c:dB]Energy[c:] to play that. At the start of each turn, your [c:dB]Max Energy[c:] increases, and your [c:dB]Energy[c:] is restored.";
		}
		else if (card.Info.GemsCost.Exists((GemType x) => !Singleton<ResourcesManager>.Instance.HasGem(x)))
		{
			GemType gemType = card.Info.GemsCost.Find((GemType x) => !Singleton<ResourcesManager>.Instance.HasGem(x));
			string str = HintsHandler.GetDialogueColorCodeForGem(gemType) + Localization.Translate(gemType.ToString()) + "[c:]";
			text = string.Format(Localization.Translate("You do not have the {0} Gem to play that. Gain Gems by playing Mox cards."), str);
		}
		else if (card.Info.BonesCost > Singleton<ResourcesManager>.Instance.PlayerBones)
		{
			text = "You do not have enough [c:gray]Bones[c:] to play that. You gain a [c:gray]Bone[c:] when one of your creatures dies.";
		}
		else if (!Singleton<BoardManager>.Instance.SacrificesCreateRoomForCard(card, Singleton<BoardManager>.Instance.PlayerSlotsCopy))
		{
			text = "There is no room to play that. But you may use the [c:gray]hammer[c:] to destroy your own creature and make space.";
		}
		else
		{
			text = "You do not have enough [c:R]Blood[c:] to play that. Gain [c:R]Blood[c:] by sacrificing creatures.";
		}
		CustomCoroutine.Instance.StartCoroutine(Singleton<GBC.TextBox>.Instance.ShowUntilInput(text, GBC.TextBox.Style.Neutral, null, GBC.TextBox.ScreenPosition.ForceTop, 0f, true, false, null, false, Emotion.Neutral));
	}

	/// <summary>
	/// Returns only an opening TextMesh Pro colour tag, with orange and green mapped to their own
	/// colours and every other gem to blue; the caller must append the closing tag.
	/// </summary>
	private static string GetColorCodeForGem(GemType gem)
	{
		Color color;
		switch (gem)
		{
		case GemType.Orange:
			color = GameColors.Instance.gold;
			break;
		case GemType.Green:
			color = GameColors.Instance.limeGreen;
			break;
		default:
			color = GameColors.Instance.blue;
			break;
		}
		return "<color=#" + ColorUtility.ToHtmlStringRGB(color) + ">";
	}

	/// <summary>
	/// Returns an opening dialogue colour code; the caller closes it with an empty [c:] code.
	/// </summary>
	private static string GetDialogueColorCodeForGem(GemType gem)
	{
		switch (gem)
		{
		case GemType.Orange:
			return "[c:brnO]";
		case GemType.Green:
			return "[c:dlGr]";
		default:
			return "[c:dSG]";
		}
	}

	/// <summary>
	/// A dialogue line that plays on the first attempt and then on every playDialogueFrequency-th
	/// attempt after it.
	/// </summary>
	public class Hint
	{
		public string dialogueId;

		public int playDialogueFrequency;

		private int playDialogueAttempts;

		public Hint(string dialogueId, int playDialogueFrequency)
		{
			this.dialogueId = dialogueId;
			this.playDialogueFrequency = playDialogueFrequency;
		}

		public void TryPlayDialogue(string[] variableStrings = null)
		{
			// Example: with frequency 3 the counter reads 0, 3 and 6 on the 1st, 4th and 7th
			// calls, so only those play; the counter still advances when no TextDisplayer exists.
			if (this.playDialogueAttempts % this.playDialogueFrequency == 0 && Singleton<TextDisplayer>.Instance != null)
			{
				CustomCoroutine.Instance.StartCoroutine(Singleton<TextDisplayer>.Instance.PlayDialogueEvent(this.dialogueId, TextDisplayer.MessageAdvanceMode.Auto, TextDisplayer.EventIntersectMode.CancelSelf, variableStrings, null));
			}
			this.playDialogueAttempts++;
		}
	}
}
