/*
 * Runs in-battle tutorials for each resource type whose story event is complete but which has not
 * been taught yet. Each Show property pairs a completed story event with a mechanic not yet
 * learned or a dialogue not yet played. On turn 1, upkeep plays the opening line of each pending
 * tutorial, and post-draw finishes the energy one with its counter highlighted. When an energy or
 * gem card resolves, a separate sequence waits for triggers to settle. It then plays the follow-up
 * line and marks the mechanic learned, which turns that tutorial off.
 */
using System.Collections;
using DiskCardGame;
using GBC;
using UnityEngine;

namespace DiskCardGame
{
	public class ResourceTutorialBattleSequencer : SpecialBattleSequencer
	{
		private bool ShowGemsTutorial => StoryEventsData.EventCompleted(StoryEvent.GBCWizardAmbition) && !ProgressionData.LearnedMechanic(MechanicsConcept.Gems);

		private bool ShowEnergyTutorial => StoryEventsData.EventCompleted(StoryEvent.GBCTechAmbition) && !ProgressionData.LearnedMechanic(MechanicsConcept.Energy);

		/// <summary>
		/// Blood and bones have no mechanic flag here; they are keyed on their dialogue having
		/// played, so each shows once.
		/// </summary>
		private bool ShowBloodTutorial => StoryEventsData.EventCompleted(StoryEvent.GBCNatureAmbition) && !DialogueEventsData.EventIsPlayed("ResourceTutorialBlood");

		private bool ShowBonesTutorial => StoryEventsData.EventCompleted(StoryEvent.GBCUndeadAmbition) && !DialogueEventsData.EventIsPlayed("ResourceTutorialBones");

		public override IEnumerator PlayerUpkeep()
		{
			if (ShowEnergyTutorial && TurnManager.Instance.TurnNumber == 1)
			{
				yield return new WaitForSeconds(1f);
				yield return DialogueHandler.Instance.PlayDialogueEvent("ResourceTutorialEnergy1", TextBox.Style.Tech, InBattleDialogueSpeakers.Instance.GetSpeaker(DialogueSpeaker.Character.P03), null, TextBox.ScreenPosition.ForceBottom, true);
				// Cursor interaction stays off until PlayerPostDraw finishes the second energy
				// line, so the player cannot act between the two parts.
				InteractionCursor.Instance.InteractionDisabled = true;
			}
			// Several tutorials can play in the same upkeep, one after another in this order.
			if (ShowGemsTutorial && TurnManager.Instance.TurnNumber == 1)
			{
				yield return new WaitForSeconds(1f);
				yield return DialogueHandler.Instance.PlayDialogueEvent("ResourceTutorialGems1", TextBox.Style.Magic, InBattleDialogueSpeakers.Instance.GetSpeaker(DialogueSpeaker.Character.Magnificus), null, TextBox.ScreenPosition.ForceBottom, true);
			}
			if (ShowBloodTutorial && TurnManager.Instance.TurnNumber == 1)
			{
				yield return new WaitForSeconds(1f);
				yield return DialogueHandler.Instance.PlayDialogueEvent("ResourceTutorialBlood", TextBox.Style.Nature, InBattleDialogueSpeakers.Instance.GetSpeaker(DialogueSpeaker.Character.Leshy), null, TextBox.ScreenPosition.ForceBottom, true);
			}
			if (ShowBonesTutorial && TurnManager.Instance.TurnNumber == 1)
			{
				yield return new WaitForSeconds(1f);
				yield return DialogueHandler.Instance.PlayDialogueEvent("ResourceTutorialBones", TextBox.Style.Undead, InBattleDialogueSpeakers.Instance.GetSpeaker(DialogueSpeaker.Character.Grimora), null, TextBox.ScreenPosition.ForceBottom, true);
			}
		}

		public override IEnumerator PlayerPostDraw()
		{
			if (ShowEnergyTutorial && TurnManager.Instance.TurnNumber == 1)
			{
				// The energy counter is highlighted only while this line plays.
				yield return new WaitForSeconds(1f);
				(ResourcesManager.Instance as PixelResourcesManager).SetResourceTypeHighlighted(ResourceType.Energy, value: true);
				yield return DialogueHandler.Instance.PlayDialogueEvent("ResourceTutorialEnergy2", TextBox.Style.Tech, InBattleDialogueSpeakers.Instance.GetSpeaker(DialogueSpeaker.Character.P03), null, TextBox.ScreenPosition.ForceBottom, true);
				(ResourcesManager.Instance as PixelResourcesManager).SetResourceTypeHighlighted(ResourceType.Energy, value: false);
				InteractionCursor.Instance.InteractionDisabled = false;
			}
		}

		public override bool RespondsToOtherCardResolve(PlayableCard otherCard)
		{
			// Every resolving card is accepted; the filtering happens in OnOtherCardResolve.
			return true;
		}

		public override IEnumerator OnOtherCardResolve(PlayableCard otherCard)
		{
			if (ShowEnergyTutorial && otherCard.EnergyCost > 0)
			{
				// StartCoroutine runs the sequence alongside resolution instead of blocking it,
				// and the sequence waits on the trigger stack itself.
				StartCoroutine(EnergyCardResolveSequence());
			}
			if (ShowGemsTutorial && otherCard.Info.HasTrait(Trait.Gem))
			{
				StartCoroutine(MoxCardResolveSequence());
			}
			yield break;
		}

		private IEnumerator MoxCardResolveSequence()
		{
			// Interaction is blocked for the whole sequence and re-enabled only at its end.
			InteractionCursor.Instance.InteractionDisabled = true;
			// Waits until the global trigger stack is empty, so the dialogue starts after pending
			// triggers have resolved.
			yield return new WaitUntil(() => GlobalTriggerHandler.Instance.StackSize == 0);
			yield return new WaitForSeconds(0.5f);
			(ResourcesManager.Instance as PixelResourcesManager).SetResourceTypeHighlighted(ResourceType.Gems, value: true);
			yield return DialogueHandler.Instance.PlayDialogueEvent("ResourceTutorialGems2", TextBox.Style.Magic, InBattleDialogueSpeakers.Instance.GetSpeaker(DialogueSpeaker.Character.Magnificus), null, TextBox.ScreenPosition.ForceBottom, true);
			(ResourcesManager.Instance as PixelResourcesManager).SetResourceTypeHighlighted(ResourceType.Gems, value: false);
			// Marking Gems learned makes ShowGemsTutorial false for later cards and battles.
			ProgressionData.SetMechanicLearned(MechanicsConcept.Gems);
			InteractionCursor.Instance.InteractionDisabled = false;
		}

		private IEnumerator EnergyCardResolveSequence()
		{
			InteractionCursor.Instance.InteractionDisabled = true;
			yield return new WaitUntil(() => GlobalTriggerHandler.Instance.StackSize == 0);
			yield return new WaitForSeconds(0.5f);
			(ResourcesManager.Instance as PixelResourcesManager).SetResourceTypeHighlighted(ResourceType.Energy, value: true);
			yield return DialogueHandler.Instance.PlayDialogueEvent("ResourceTutorialEnergy3", TextBox.Style.Tech, InBattleDialogueSpeakers.Instance.GetSpeaker(DialogueSpeaker.Character.P03), null, TextBox.ScreenPosition.ForceBottom, true);
			(ResourcesManager.Instance as PixelResourcesManager).SetResourceTypeHighlighted(ResourceType.Energy, value: false);
			// Marking Energy learned turns off every energy branch in this class.
			ProgressionData.SetMechanicLearned(MechanicsConcept.Energy);
			InteractionCursor.Instance.InteractionDisabled = false;
		}
	}
}
