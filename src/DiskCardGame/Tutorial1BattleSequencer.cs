/*
 * Scripts the first tutorial battle by overriding the hooks the base sequencer runs at each battle
 * phase, branching on base.TurnNumber to show dialogue, move the camera and demonstrate the scale.
 * The encounter is fixed: the opponent's plan holds one Coyote for each of two turns, and the
 * opening hand is the first three deck entries. On turn 1, OnOtherCardResolve starts side
 * coroutines that run alongside the main flow and wait on board and view state to lead the player
 * from the Squirrel to the Stoat to the bell. The only state kept between hooks is a flag that
 * lets the damage-to-weights message play once after turn 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class Tutorial1BattleSequencer : TutorialBaseBattleSequencer
	{
		/// <summary>
		/// Returns false. On turn 1, PlayerCombatPostAttacks calls LifeManager.Initialize after the
		/// first attacks, and PlayerCombatEnd's dialogue explains the scale at that point.
		/// </summary>
		public override bool ShowScalesOnStart
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// nodeData is ignored. Each inner list of opponentTurnPlan is the card set for one
		/// opponent turn, so the plan covers two turns with one Coyote each.
		/// </summary>
		public override EncounterData BuildCustomEncounter(CardBattleNodeData nodeData)
		{
			return new EncounterData
			{
				aiId = "Tutorial1AI",
				opponentTurnPlan = new List<List<CardInfo>>
				{
					new List<CardInfo>
					{
						CardLoader.GetCardByName("Coyote")
					},
					new List<CardInfo>
					{
						CardLoader.GetCardByName("Coyote")
					}
				}
			};
		}

		/// <summary>
		/// Takes deck entries 0, 1 and 2 in that order, so the deck must hold at least three cards;
		/// reordering the starting deck changes the tutorial hand.
		/// </summary>
		public override List<CardInfo> GetFixedOpeningHand()
		{
			return new List<CardInfo>
			{
				RunState.DeckList[0],
				RunState.DeckList[1],
				RunState.DeckList[2]
			};
		}

		/// <summary>
		/// The camera stays locked from here until PlayerUpkeep unlocks it on turn 1. The 5 s and
		/// 8.5 s waits put about 13.5 s of animation and sound before the cursor returns and the
		/// first line appears. Each of the three lines waits for player input before the next one
		/// shows.
		/// </summary>
		public override IEnumerator PreBoardSetup()
		{
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
			Singleton<OpponentAnimationController>.Instance.PlayHeadAnim("enter");
			yield return new WaitForSeconds(5f);
			AudioController.Instance.PlaySound2D("eyes_opening", MixerGroup.TableObjectsSFX, 0.75f, 0f, null, null, null, null, false);
			yield return new WaitForSeconds(8.5f);
			Singleton<InteractionCursor>.Instance.SetHidden(false);
			yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("Another challenger... It has been ages.", -1f, 0.6f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
			yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("Perhaps you have forgotten how this game is played.", -1f, 0.5f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
			yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("Allow me to remind you.", -1f, 0.5f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
			yield break;
		}

		/// <summary>
		/// The checks are separate ifs, but TurnNumber can match only one of them. ShowMessage is
		/// not yielded, so its text stays on screen while play continues. OnOtherCardResolve clears
		/// the turn 1 prompt, and PlayerPostDraw clears the prompts from turns 2 to 4.
		/// </summary>
		public override IEnumerator PlayerUpkeep()
		{
			if (base.TurnNumber == 1)
			{
				// Undoes the lock set in PreBoardSetup, so the player can look around from the
				// first turn on.
				Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
				yield return new WaitForSeconds(0.3f);
				Singleton<TextDisplayer>.Instance.ShowMessage("Play the Squirrel card.", Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null);
			}
			if (base.TurnNumber == 2)
			{
				Singleton<ViewManager>.Instance.SwitchToView(View.DefaultHandDown, false, false);
				yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("It's your turn again.", -0.65f, 0.4f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
				Singleton<TextDisplayer>.Instance.ShowMessage("You may draw from your deck, or you may draw a Squirrel.", Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null);
			}
			if (base.TurnNumber == 3)
			{
				// An empty deck leaves only the Squirrel pile, so the hint that offers a choice is
				// replaced.
				if (Singleton<CardDrawPiles>.Instance.Deck.CardsInDeck == 0)
				{
					Singleton<TextDisplayer>.Instance.ShowMessage("You've drawn all the creatures from your deck. A Squirrel is your only choice.", Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null);
				}
				else
				{
					Singleton<TextDisplayer>.Instance.ShowMessage("Again, the choice: a random card from your deck? Or the certainty of a Squirrel?", Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null);
				}
			}
			// From turn 5 on no draw prompt is shown. On turn 4 nothing is shown if the deck is
			// empty.
			if (base.TurnNumber == 4 && Singleton<CardDrawPiles>.Instance.Deck.CardsInDeck != 0)
			{
				Singleton<TextDisplayer>.Instance.ShowMessage("A Squirrel in hand... or a card from the bush.", Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null);
			}
			yield break;
		}

		/// <summary>
		/// Turn 2 clears the upkeep prompt first and then picks a remark by whether the deck is
		/// empty after the draw. The remark runs as a separate coroutine for 2.5 s so the phase
		/// does not wait for it. On later turns the order flips: wait 0.2 s, then clear.
		/// </summary>
		public override IEnumerator PlayerPostDraw()
		{
			if (base.TurnNumber == 2)
			{
				Singleton<TextDisplayer>.Instance.Clear();
				yield return new WaitForSeconds(0.2f);
				if (Singleton<CardDrawPiles>.Instance.Deck.CardsInDeck == 0)
				{
					base.StartCoroutine(Singleton<TextDisplayer>.Instance.ShowThenClear("How reckless of you.", 2.5f, 0.2f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null));
				}
				else
				{
					base.StartCoroutine(Singleton<TextDisplayer>.Instance.ShowThenClear("How dull.", 2.5f, 0.2f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null));
				}
			}
			else if (base.TurnNumber > 2)
			{
				yield return new WaitForSeconds(0.2f);
				Singleton<TextDisplayer>.Instance.Clear();
			}
			yield break;
		}

		/// <summary>
		/// Started rather than yielded, so selecting the card is not held up while the reminder
		/// runs.
		/// </summary>
		public override IEnumerator CardSelectedFromHand(PlayableCard card)
		{
			base.StartCoroutine(base.SacrificesReminder(card));
			yield break;
		}

		/// <summary>
		/// Limits OnOtherCardResolve to turn 1.
		/// </summary>
		public override bool RespondsToOtherCardResolve(PlayableCard otherCard)
		{
			return base.TurnNumber == 1;
		}

		/// <summary>
		/// The Squirrel is matched by exact name, while any name containing "Stoat" counts as a
		/// Stoat. In both cases the coroutines started here keep running after this method returns:
		/// ViewControlsPrompt runs alongside WaitForStoatPlay or WaitForViewChange. Any other card
		/// does nothing.
		/// </summary>
		public override IEnumerator OnOtherCardResolve(PlayableCard otherCard)
		{
			if (otherCard.Info.name == "Squirrel")
			{
				Singleton<TextDisplayer>.Instance.Clear();
				// Together with the next wait this gives a 0.5 s pause between clearing the
				// Squirrel prompt and showing the Stoat prompt.
				yield return new WaitForSeconds(0.2f);
				yield return new WaitForSeconds(0.3f);
				Singleton<TextDisplayer>.Instance.ShowMessage("Now play your Stoat.", Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null);
				base.StartCoroutine(this.ViewControlsPrompt());
				base.StartCoroutine(this.WaitForStoatPlay());
				yield break;
			}
			if (otherCard.Info.name.Contains("Stoat"))
			{
				Singleton<TextDisplayer>.Instance.Clear();
				yield return new WaitForSeconds(0.2f);
				base.StartCoroutine(this.ViewControlsPrompt());
				base.StartCoroutine(this.WaitForViewChange());
				yield break;
			}
			yield break;
		}

		public override IEnumerator PlayerCombatStart()
		{
			if (base.TurnNumber == 1)
			{
				yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("Your Stoat stands unopposed.", -0.65f, 0.4f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
				// Uses the first occupied player slot in PlayerSlotsCopy order. If no player slot
				// holds a card, Find returns null and reading cardSlot.Card throws.
				CardSlot cardSlot = Singleton<BoardManager>.Instance.PlayerSlotsCopy.Find((CardSlot x) => x.Card != null);
				yield return this.LearnCardSequence(cardSlot.Card, "The number on the bottom left is its Attack Power: 1.");
				yield return new WaitForSeconds(0.4f);
			}
			yield break;
		}

		/// <summary>
		/// The Default view and LifeManager.Initialize(true) come after the turn 1 attacks, so the
		/// scale appears only once damage has been dealt. The waits pace the camera move before and
		/// after setup.
		/// </summary>
		public override IEnumerator PlayerCombatPostAttacks()
		{
			if (base.TurnNumber == 1)
			{
				yield return new WaitForSeconds(0.35f);
				Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
				yield return new WaitForSeconds(0.15f);
				yield return Singleton<LifeManager>.Instance.Initialize(true);
				yield return new WaitForSeconds(0.7f);
			}
			yield break;
		}

		/// <summary>
		/// On turn 1 the arm points while Scales3D.ShowBalance(-5) tips the display.
		/// SetBalanceBasedOnWeights then returns the display to the real weights, and the arm is
		/// hidden 0.4 s after the point_end trigger.
		/// </summary>
		public override IEnumerator PlayerCombatEnd()
		{
			if (base.TurnNumber == 1)
			{
				yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("Your Stoat dealt me 1 damage. I added it to the scale.", -0.65f, 0.4f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
				yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("You win if you tip my side all the way down.", -0.65f, 0.4f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
				yield return new WaitForSeconds(0.25f);
				LeshyAnimationController.Instance.LeftArm.PlayAnimation("point");
				yield return new WaitForSeconds(0.5f);
				Singleton<LifeManager>.Instance.Scales3D.ShowBalance(-5, false);
				yield return new WaitForSeconds(1f);
				yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("Like this.", -0.65f, 0.4f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
				yield return new WaitForSeconds(0.05f);
				LeshyAnimationController.Instance.LeftArm.SetTrigger("point_end");
				Singleton<LifeManager>.Instance.Scales3D.SetBalanceBasedOnWeights(false);
				yield return new WaitForSeconds(0.4f);
				LeshyAnimationController.Instance.LeftArm.SetHidden(true);
			}
			else if (!this.playerDamageReinforcementMessagePlayed && Singleton<TurnManager>.Instance.DamageDealtThisTurn > 0)
			{
				// Plays on the first turn after turn 1 with damage above zero. One damage uses the
				// singular line. For 3 damage the translated template fills both {0} slots: "3
				// damage dealt, 3 weights on the scale."
				int damageDealtThisTurn = Singleton<TurnManager>.Instance.DamageDealtThisTurn;
				if (damageDealtThisTurn == 1)
				{
					yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("You dealt 1 damage, so I put 1 weight on the scale.", -0.65f, 0.4f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
				}
				else
				{
					yield return Singleton<TextDisplayer>.Instance.ShowUntilInput(string.Format(Localization.Translate("{0} damage dealt, {0} weights on the scale."), damageDealtThisTurn.ToString()), -0.65f, 0.4f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
				}
				// Set only after the message finishes, so a later turn with damage shows nothing.
				this.playerDamageReinforcementMessagePlayed = true;
				yield break;
			}
			yield break;
		}

		/// <summary>
		/// The camera returns to Default and waits 0.3 s before the base upkeep runs. The
		/// turn-specific line then follows the base upkeep.
		/// </summary>
		public override IEnumerator OpponentUpkeep()
		{
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
			yield return new WaitForSeconds(0.3f);
			yield return base.OpponentUpkeep();
			if (base.TurnNumber == 1)
			{
				yield return Singleton<TextDisplayer>.Instance.ShowThenClear("My turn.", 1.25f, 0.2f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null);
			}
			if (base.TurnNumber == 2)
			{
				yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("Because you are learning I will pass.", -0.65f, 0.4f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
			}
			if (base.TurnNumber == 3)
			{
				yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("Pass.", -0.65f, 0.4f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
			}
			yield break;
		}

		public override IEnumerator OpponentCombatStart()
		{
			if (base.TurnNumber == 1)
			{
				yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("Your Stoat stands in the way of my Coyote.", -0.65f, 0.4f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
			}
			yield break;
		}

		public override IEnumerator OpponentCombatEnd()
		{
			if (base.TurnNumber == 1)
			{
				yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("My Coyote dealt 2 damage to your Stoat.", -0.65f, 0.4f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
				yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("That means your Stoat's health is 2 less.", -0.65f, 0.4f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
				yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("If a creature's health reaches 0, it dies.", -0.65f, 0.4f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
			}
			yield break;
		}

		/// <summary>
		/// Does not check who won; this dialogue plays every time the hook runs.
		/// </summary>
		public override IEnumerator PreCleanUp()
		{
			yield return new WaitForSeconds(0.75f);
			yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("You've won this match.", -0.65f, 0.4f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
			yield return new WaitForSeconds(0.25f);
			yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("They won't all be so easy.", -0.65f, 0.4f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
			yield break;
		}

		/// <summary>
		/// The tutorial is marked complete before any dialogue and whatever the value of playerWon.
		/// The audio loop fades out only after both lines have been dismissed.
		/// </summary>
		public override IEnumerator GameEnd(bool playerWon)
		{
			StoryEventsData.SetEventCompleted(StoryEvent.BasicTutorialCompleted, false, true);
			yield return new WaitForSeconds(1f);
			yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("Let me recall your story...", -0.65f, 0.4f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
			yield return new WaitForSeconds(0.25f);
			yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("Oh, yes...", -0.65f, 0.4f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
			AudioController.Instance.FadeOutLoop(0.5f, new int[0]);
			yield break;
		}

		/// <summary>
		/// After 1 s this does something only if the camera is still on Board or OpponentQueue. It
		/// shows the down-view button, waits until the view is on neither, and then hides the
		/// controls hint. If the view has already changed, nothing is shown.
		/// </summary>
		private IEnumerator ViewControlsPrompt()
		{
			yield return new WaitForSeconds(1f);
			if (Singleton<ViewManager>.Instance.CurrentView == View.Board || Singleton<ViewManager>.Instance.CurrentView == View.OpponentQueue)
			{
				Singleton<UIManager>.Instance.ShowDownViewButton();
				yield return new WaitUntil(() => Singleton<ViewManager>.Instance.CurrentView != View.Board && Singleton<ViewManager>.Instance.CurrentView != View.OpponentQueue);
				Singleton<UIManager>.Instance.SetControlsHintShown(false, true);
			}
			yield break;
		}

		/// <summary>
		/// Both WaitUntil steps poll every frame with no time limit. The prompt changes once
		/// sacrifice selection starts and again when slot selection starts, with a 0.2 s gap after
		/// the clear.
		/// </summary>
		private IEnumerator WaitForStoatPlay()
		{
			yield return new WaitUntil(() => Singleton<BoardManager>.Instance.ChoosingSacrifices);
			Singleton<TextDisplayer>.Instance.ShowMessage("Stoats cost 1 blood. Sacrifices must be made.", Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null);
			yield return new WaitUntil(() => Singleton<BoardManager>.Instance.ChoosingSlot);
			Singleton<TextDisplayer>.Instance.Clear();
			yield return new WaitForSeconds(0.2f);
			Singleton<TextDisplayer>.Instance.ShowMessage("An honorable death. Play the Stoat.", Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null);
			yield break;
		}

		/// <summary>
		/// Starts once the camera is back on Default, as ViewControlsPrompt asks the player to do.
		/// Every card in hand plays its blood-cost particles. The EndingTurn mechanic is then
		/// marked learned and TryShowBell is called before the bell prompt. The bell shakes only if
		/// it is still the player's main phase 1 s later, so a player who has already rung it sees
		/// no shake.
		/// </summary>
		private IEnumerator WaitForViewChange()
		{
			yield return new WaitUntil(() => Singleton<ViewManager>.Instance.CurrentView == View.Default);
			yield return new WaitForSeconds(0.25f);
			foreach (PlayableCard playableCard in Singleton<PlayerHand>.Instance.CardsInHand)
			{
				(playableCard.Anim as PaperCardAnimationController).PlayBloodCostParticles();
			}
			yield return new WaitForSeconds(0.25f);
			yield return Singleton<TextDisplayer>.Instance.ShowThenClear("Wolves require 2 sacrifices. You don't have enough.", 3f, 0.2f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null);
			ProgressionData.SetMechanicLearned(MechanicsConcept.EndingTurn);
			(Singleton<BoardManager>.Instance as BoardManager3D).TryShowBell();
			Singleton<TextDisplayer>.Instance.ShowMessage("Ring the bell to end your turn... and commence combat.", Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null);
			yield return new WaitForSeconds(1f);
			if (Singleton<TurnManager>.Instance.IsPlayerMainPhase)
			{
				(Singleton<BoardManager>.Instance as BoardManager3D).Bell.PlayShakeAnimation();
			}
			yield break;
		}

		/// <summary>
		/// Starts false and is set only by PlayerCombatEnd; nothing resets it, so the message shows
		/// once per sequencer instance.
		/// </summary>
		private bool playerDamageReinforcementMessagePlayed;
	}
}
