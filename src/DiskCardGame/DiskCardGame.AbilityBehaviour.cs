/*
 * Base for card ability scripts. It gives each subclass its Ability, the PlayableCard on the same
 * object, and two coroutines to yield. LearnAbility records the ability as learned and shows its
 * learned-dialogue lines the first time only. PreSuccessfulTriggerSequence plays a trigger cue
 * before the ability's effect and logs the ability as triggered this turn.
 */
using System;
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
	public abstract class AbilityBehaviour : TriggerReceiver
	{
		public abstract Ability Ability { get; }

		protected PlayableCard Card
		{
			get
			{
				// This is looked up with GetComponent on every access.
				return base.GetComponent<PlayableCard>();
			}
		}

		protected bool HasLearned
		{
			get
			{
				return ProgressionData.LearnedAbility(this.Ability);
			}
		}

		protected virtual bool LearnAbilityConditionsMet()
		{
			// By default, dialogue is shown only for abilities listed among the card info's
			// default abilities, and never for opponent cards.
			return this.IsDefaultAbility() && !this.Card.OpponentCard;
		}

		protected IEnumerator LearnAbility(float startDelay = 0f)
		{
			if (!this.HasLearned)
			{
				// The ability is marked learned before the checks below. If no TextDisplayer
				// exists or the conditions fail, its dialogue is skipped for good.
				this.SetLearned();
				if (Singleton<TextDisplayer>.Instance != null && this.LearnAbilityConditionsMet())
				{
					yield return new WaitForSeconds(startDelay);
					DialogueEvent.LineSet abilityLearnedDialogue = AbilitiesUtil.GetInfo(this.Ability).abilityLearnedDialogue;
					foreach (DialogueEvent.Line line in abilityLearnedDialogue.lines)
					{
						yield return Singleton<TextDisplayer>.Instance.ShowUntilInput(line.text, -0.65f, 0.4f, line.emotion, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
					}
				}
			}
			yield break;
		}

		protected IEnumerator PreSuccessfulTriggerSequence()
		{
			if (this.Card != null)
			{
				// The scene name match ignores case. In that scene, the wizard portrait animation
				// replaces the card's own trigger animation. It plays only when the card has a
				// slot and that slot's portrait has such an animation.
				if (SceneLoader.ActiveSceneName.ToLowerInvariant().Contains("magnificus"))
				{
					if (this.Card.Slot != null)
					{
						WizardBattlePortraitSlot portraitSlotForCardSlot = Singleton<WizardPortraitSlotManager>.Instance.GetPortraitSlotForCardSlot(this.Card.Slot);
						if (portraitSlotForCardSlot.WizardPortrait != null && portraitSlotForCardSlot.WizardPortrait.HasAbilityTriggerAnim)
						{
							Singleton<ViewManager>.Instance.SwitchToView(View.WizardBattleUnits, false, false);
							portraitSlotForCardSlot.WizardPortrait.PlayAbilityTriggerAnimation();
							yield return new WaitForSeconds(0.5f);
						}
					}
				}
				else
				{
					yield return this.Card.OnAbilityTriggered(this.Ability);
				}
				// This runs in both branches whenever the card is present.
				Singleton<GlobalTriggerHandler>.Instance.AbilitiesTriggeredThisTurn.Add(this.Ability);
			}
			yield break;
		}

		private void SetLearned()
		{
			ProgressionData.SetAbilityLearned(this.Ability);
		}

		private bool IsDefaultAbility()
		{
			return this.Card.Info.DefaultAbilities.Contains(this.Ability);
		}
	}
}
