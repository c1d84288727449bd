/*
 * Runs the deck trial event: the player picks one of three trial cards, up to three cards are
 * drawn from their deck and scored against the chosen trial, and on success they pick one of three
 * reward cards to add to the deck. DeckTrialSequence is the single coroutine driving the whole
 * flow; it calls ShowTableEffects first and HideTableEffects and ReturnToMap last, and uses a seed
 * derived from the save file for every random pick. During trial selection, trialChoices and
 * selectableCards are kept parallel by index, so a card's position identifies its trial. Virtual
 * members let subclasses change the number of rounds, view handling, dialogue ids, auto-passing
 * and rewards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pixelplacement;
using Sirenix.OdinInspector;

namespace DiskCardGame
{
	public class DeckTrialSequencer : CardChoicesSequencer
	{
		/// <summary>
		/// Places the examined card 1.5 units right of and 0.75 units above the trial card anchor.
		/// </summary>
		protected override Vector3 CardExaminePosition
		{
			get
			{
				return this.trialCardsAnchor.position + new Vector3(1.5f, 0.75f, 0f);
			}
		}

		/// <summary>
		/// Number of pick-trial-then-reward rounds run by one DeckTrialSequence; the base class
		/// runs a single round.
		/// </summary>
		protected virtual int NumIterations
		{
			get
			{
				return 1;
			}
		}

		/// <summary>
		/// When true, the sequence never switches camera views or enables deck viewing while
		/// waiting for picks.
		/// </summary>
		protected virtual bool FixedView
		{
			get
			{
				return false;
			}
		}

		protected virtual string TrialPassedDialogueId
		{
			get
			{
				return "DeckTrialPassed";
			}
		}

		protected virtual string TrialFailedDialogueId
		{
			get
			{
				return "DeckTrialFailed";
			}
		}

		/// <summary>
		/// Null in the base class, so no dialogue plays before reward cards become selectable.
		/// </summary>
		protected virtual string TrialRewardsDialogueId
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Null in the base class; when set, this plays between rounds but not after the last one.
		/// </summary>
		protected virtual string TrialRepeatingDialogueId
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Checked live, so it stays true for the whole first visit and only turns false once the
		/// sequence marks the mechanic learned at its very end.
		/// </summary>
		protected virtual bool IsTutorial
		{
			get
			{
				return !ProgressionData.LearnedMechanic(MechanicsConcept.DeckTrial);
			}
		}

		/// <summary>
		/// Controller input stays locked from the start, and this method never unlocks it; only
		/// ExamineTrialCard does, after a trial card has been examined.
		/// </summary>
		public IEnumerator DeckTrialSequence()
		{
			ViewManager.Instance.Controller.LockState = ViewLockState.Locked;
			yield return this.ShowTableEffects();
			this.deckPile.gameObject.SetActive(true);
			// Spawns one pile card per card in the run's deck so draws and returns have something
			// to animate.
			yield return this.deckPile.SpawnCards(RunState.DeckList.Count, 1f);
			if (!this.FixedView)
			{
				ViewManager.Instance.SwitchToView(View.Choices, false, false);
				yield return new WaitForSeconds(0.1f);
			}
			if (this.gamepadGrid != null)
			{
				this.gamepadGrid.enabled = true;
			}
			// The trial picks use this seed, for example S-50, S-49 and S-48 when the save's seed
			// is S. ChooseTrials gets a copy of the value, so its increments don't carry over
			// here. The +1000 step then makes the deck draws and reward choices of round one start
			// from S+950.
			int randomSeed = SaveManager.SaveFile.GetCurrentRandomSeed() - 50;
			int numIter = 0;
			while (numIter < this.NumIterations)
			{
				SelectableCard selectedTrialCard = null;
				this.selectableCards = this.SpawnCards(NUM_TRIAL_CHOICES, this.trialCardsAnchor, Vector3.zero, 1.5f);
				// Spawned cards and chosen trials share indexes; the later IndexOf lookups depend
				// on this pairing.
				this.trialChoices = this.ChooseTrials(NUM_TRIAL_CHOICES, randomSeed);
				randomSeed += 1000;
				for (int i = 0; i < NUM_TRIAL_CHOICES; i++)
				{
					this.PlaceSelectableCard(this.selectableCards[i], this.SPAWNED_CARD_OFFSET);
					// The click callback only records the chosen card in a captured local; the
					// WaitUntil below polls that local to resume the coroutine.
					this.selectableCards[i].Initialize(this.trialChoices[i].cardTexture, delegate(SelectableCard c)
					{
						selectedTrialCard = c;
					}, new Action<SelectableCard>(this.OnTrialCardFlipped), new Action<SelectableCard>(this.OnCardInspected));
					yield return new WaitForSeconds(0.1f);
				}
				if (this.IsTutorial)
				{
					yield return TextDisplayer.Instance.PlayDialogueEvent("TutorialDeckTrial2", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
				}
				// Cards are spawned disabled and only enabled here, after every card is placed and
				// any tutorial dialogue has finished.
				foreach (SelectableCard selectableCard in this.selectableCards)
				{
					selectableCard.SetEnabled(true);
				}
				if (!this.FixedView)
				{
					yield return new WaitForSeconds(0.25f);
					this.EnableViewDeck(ViewController.ControlMode.CardChoice, base.transform.position);
				}
				yield return new WaitUntil(() => selectedTrialCard != null);
				if (!this.FixedView)
				{
					this.DisableViewDeck();
				}
				selectedTrialCard.SetEnabled(false);
				// The trial must be looked up by index before both lists are cleared below.
				Trial trial = this.trialChoices[this.selectableCards.IndexOf(selectedTrialCard)];
				foreach (SelectableCard card in this.selectableCards)
				{
					if (card != selectedTrialCard)
					{
						this.FlyOffCard(card);
						global::UnityEngine.Object.Destroy(card.gameObject, 0.5f);
						yield return new WaitForSeconds(0.1f);
					}
				}
				this.selectableCards.Clear();
				this.trialChoices.Clear();
				Tween.Position(selectedTrialCard.transform, this.selectedTrialMarker.position, 0.3f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
				yield return new WaitForSeconds(1f);
				yield return TextDisplayer.Instance.ShowUntilInput(string.Format("\"[c:bSG]" + Localization.Translate("Let the Trial of {0} begin.") + "[c:]\"", trial.GetTypeStringLocalized()), -2.5f, 0.5f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
				bool trialPassed = false;
				// Auto-passed trials skip drawing and scoring entirely but still lead to the
				// reward step.
				if (this.TrialIsAutoPassed(trial.type))
				{
					trialPassed = true;
					yield return this.OnTrialAutoPassed(trial.type);
				}
				else
				{
					List<CardInfo> drawnCardInfos = this.ChooseCardsFromDeck(trial.type, randomSeed);
					// One card is spawned per drawn CardInfo; this can be fewer than
					// NUM_DRAWN_CARDS when the deck is small.
					List<SelectableCard> drawnCards = this.SpawnCards(drawnCardInfos.Count, this.drawnCardsAnchor, Vector3.zero, 1.5f);
					for (int j = 0; j < drawnCards.Count; j++)
					{
						this.deckPile.Draw();
						yield return new WaitForSeconds(0.25f);
						SelectableCard drawnCard = drawnCards[j];
						drawnCard.Initialize(drawnCardInfos[j], null, null, false, null);
						drawnCard.gameObject.SetActive(true);
						drawnCard.SetEnabled(false);
						drawnCard.SetInteractionEnabled(false);
						Vector3 position = drawnCard.transform.position;
						Transform drawnCardTransform = drawnCard.transform;
						// Each card starts 2 units back and tipped 90 degrees on X, then tweens to
						// its spawned position, which reads as being dealt from the pile.
						drawnCardTransform.position += Vector3.back * 2f;
						drawnCard.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
						Tween.Position(drawnCard.transform, position, 0.2f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
						yield return new WaitForSeconds(0.35f);
						// Each special behaviour on the drawn card gets to run its own trial
						// reaction in turn before the next card is drawn.
						SpecialCardBehaviour[] components = drawnCard.GetComponents<SpecialCardBehaviour>();
						for (int k = 0; k < components.Length; k++)
						{
							yield return components[k].OnSelectedForDeckTrial();
						}
						yield return new WaitForSeconds(0.35f);
					}
					// The commentary reads drawnCards[0] through [2] directly, so it only runs
					// when a full three cards were drawn; scoring still happens either way.
					if (drawnCards.Count == NUM_DRAWN_CARDS)
					{
						if (trial.type != Trial.Type.Kin)
						{
							// Numeric trials such as Blood or Power announce each card's value and
							// name. The yes/no trials in this list, which score each card 0 or 1,
							// instead name one matching card or say none matched.
							if (trial.type != Trial.Type.The_Finned && trial.type != Trial.Type.Rarity && trial.type != Trial.Type.The_Swift && trial.type != Trial.Type.Skins && trial.type != Trial.Type.The_Winged && trial.type != Trial.Type.The_Ring)
							{
								string format = Localization.Translate("{0} from the {1}... {2} from the {3}... {4} from the {5}...");
								object[] formatArgs = new object[6];
								formatArgs[0] = this.GetValueOfCardForTrial(trial.type, drawnCards[0].Info);
								formatArgs[1] = drawnCards[0].Info.DisplayedNameLocalized;
								formatArgs[2] = this.GetValueOfCardForTrial(trial.type, drawnCards[1].Info);
								formatArgs[3] = drawnCards[1].Info.DisplayedNameLocalized;
								formatArgs[4] = this.GetValueOfCardForTrial(trial.type, drawnCards[2].Info);
								formatArgs[5] = drawnCards[2].Info.DisplayedNameLocalized;
								yield return TextDisplayer.Instance.ShowUntilInput(string.Format(format, formatArgs), -2.5f, 0.5f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
							}
							else
							{
								// The English phrase chosen here is passed through
								// Localization.Translate when it is shown.
								string cardTypeStr = "";
								Trial.Type type = trial.type;
								if (type != Trial.Type.The_Winged)
								{
									if (type != Trial.Type.The_Swift)
									{
										if (type != Trial.Type.The_Finned)
										{
											if (type != Trial.Type.Rarity)
											{
												if (type != Trial.Type.Skins)
												{
													if (type == Trial.Type.The_Ring)
													{
														cardTypeStr = "Ring";
													}
												}
												else
												{
													cardTypeStr = "Pelt card";
												}
											}
											else
											{
												cardTypeStr = "Rare card";
											}
										}
										else
										{
											cardTypeStr = "card with the [c:bR]Waterborne[c:] sigil";
										}
									}
									else
									{
										cardTypeStr = "card with the [c:bR]Sprinter[c:] sigil";
									}
								}
								else
								{
									cardTypeStr = "card with the [c:bR]Airborne[c:] sigil";
								}
								// Finds the first drawn card scoring above zero, i.e. the first
								// one that satisfies the yes/no trial.
								SelectableCard matchCard = drawnCards.Find((SelectableCard x) => this.GetValueOfCardForTrial(trial.type, x.Info) > 0);
								if (matchCard != null)
								{
									if (trial.type == Trial.Type.The_Ring)
									{
										yield return TextDisplayer.Instance.ShowUntilInput("Ah, a [c:bR]ring[c:].", -2.5f, 0.5f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
									}
									else
									{
										yield return TextDisplayer.Instance.ShowUntilInput(string.Format(Localization.Translate("Ah, [c:bR]{0}[c:] is a {1}."), matchCard.Info.DisplayedNameLocalized, Localization.Translate(cardTypeStr)), -2.5f, 0.5f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
									}
								}
								else
								{
									yield return TextDisplayer.Instance.ShowUntilInput(string.Format(Localization.Translate("Hmmm... Not a single {0}..."), Localization.Translate(cardTypeStr)), -2.5f, 0.5f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
								}
							}
						}
						else
						{
							// Kin trials name the three cards without values, since passing
							// depends on shared tribes rather than a sum.
							yield return TextDisplayer.Instance.ShowUntilInput(string.Format(Localization.Translate("Hmm... {0}, {1}, and {2}..."), drawnCards[0].Info.DisplayedNameLocalized, drawnCards[1].Info.DisplayedNameLocalized, drawnCards[2].Info.DisplayedNameLocalized), -2.5f, 0.5f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
						}
					}
					trialPassed = this.TrialIsPassed(trial, drawnCardInfos);
					if (trialPassed)
					{
						yield return TextDisplayer.Instance.PlayDialogueEvent(this.TrialPassedDialogueId, TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
					}
					else
					{
						yield return TextDisplayer.Instance.PlayDialogueEvent(this.TrialFailedDialogueId, TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
					}
					// Drawn cards are animated back into the pile and parented to it; the run's
					// deck list itself is not changed by the draw.
					foreach (SelectableCard drawnCard in drawnCards)
					{
						this.deckPile.MoveCardToPile(drawnCard, true, 0f, 0.7f);
						this.deckPile.AddToPile(drawnCard.transform);
						yield return new WaitForSeconds(0.1f);
					}
				}
				// The chosen trial card leaves the table whether the trial was passed or failed.
				this.FlyOffCard(selectedTrialCard);
				if (trialPassed)
				{
					SelectableCard selectedRewardCard = null;
					if (this.IsTutorial)
					{
						yield return TextDisplayer.Instance.ShowUntilInput("The beast revealed itself. It was...", -2.5f, 0.5f, Emotion.Neutral, TextDisplayer.LetterAnimation.WavyJitter, DialogueEvent.Speaker.Single, null, true);
					}
					// Reuses the same seed as this round's deck draw; in the base class it feeds
					// the reward pool picks.
					List<CardInfo> rewardChoices = this.GenerateRewardChoices(randomSeed);
					this.selectableCards = this.SpawnCards(NUM_REWARD_CHOICES, this.trialCardsAnchor, Vector3.zero, 1.5f);
					AudioController.Instance.PlaySound2D("trial_cave_intro#2", MixerGroup.TableObjectsSFX, 0.65f, 0f, null, null, null, null, false);
					for (int i = 0; i < this.selectableCards.Count; i++)
					{
						this.PlaceSelectableCard(this.selectableCards[i], this.SPAWNED_CARD_OFFSET);
						SelectableCard rewardChoice = this.selectableCards[i];
						CardInfo cardInfo = rewardChoices[i];
						rewardChoice.Initialize(cardInfo, delegate(SelectableCard c)
						{
							selectedRewardCard = c;
						}, new Action<SelectableCard>(this.OnRewardCardFlipped), true, new Action<SelectableCard>(this.OnCardInspected));
						// Reward cards start non-interactive and are only enabled after the
						// optional rewards dialogue, so they can't be picked early.
						this.selectableCards[i].SetInteractionEnabled(false);
						yield return new WaitForSeconds(0.1f);
					}
					if (!string.IsNullOrEmpty(this.TrialRewardsDialogueId))
					{
						yield return TextDisplayer.Instance.PlayDialogueEvent(this.TrialRewardsDialogueId, TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
					}
					foreach (SelectableCard rewardChoice in this.selectableCards)
					{
						rewardChoice.SetEnabled(true);
					}
					// The rule book is put on the table only while a reward is being chosen and is
					// removed again right after the pick.
					TableRuleBook.Instance.SetOnBoard(true);
					if (!this.FixedView)
					{
						yield return new WaitForSeconds(0.25f);
						this.EnableViewDeck(ViewController.ControlMode.CardChoice, base.transform.position);
					}
					yield return new WaitUntil(() => selectedRewardCard != null);
					if (!this.FixedView)
					{
						this.DisableViewDeck();
					}
					RuleBookController.Instance.SetShown(false, true);
					TableRuleBook.Instance.SetOnBoard(false);
					foreach (SelectableCard rewardChoice in this.selectableCards)
					{
						rewardChoice.SetEnabled(false);
						rewardChoice.SetInteractionEnabled(false);
					}
					foreach (SelectableCard card in this.selectableCards)
					{
						if (card != selectedRewardCard)
						{
							card.ExitBoard(0.3f, Vector3.forward * 3f);
							global::UnityEngine.Object.Destroy(card.gameObject, 0.5f);
							yield return new WaitForSeconds(0.1f);
						}
					}
					this.selectableCards.Clear();
					if (!this.FixedView)
					{
						yield return new WaitForSeconds(0.1f);
						ViewManager.Instance.SwitchToView(View.Default, false, false);
					}
					yield return new WaitForSeconds(0.1f);
					// Moves the chosen card into the pile and adds its info to the run's deck;
					// overrides can change this.
					this.AddRewardCardToDeck(selectedRewardCard);
					yield return new WaitForSeconds(0.5f);
					if (this.IsTutorial)
					{
						yield return TextDisplayer.Instance.ShowUntilInput(string.Format(Localization.Translate("The [c:bSG]Inhabited {0}[c:] joined your menagerie."), Localization.Translate(selectedRewardCard.Info.DisplayedNameLocalized)), -2.5f, 0.5f, Emotion.Neutral, TextDisplayer.LetterAnimation.WavyJitter, DialogueEvent.Speaker.Single, null, true);
					}
				}
				// The repeat dialogue plays only when another round follows, e.g. after round 1 of
				// 2 but not after round 2.
				if (numIter + 1 < this.NumIterations && !string.IsNullOrEmpty(this.TrialRepeatingDialogueId))
				{
					yield return TextDisplayer.Instance.PlayDialogueEvent(this.TrialRepeatingDialogueId, TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
				}
				numIter++;
			}
			if (this.gamepadGrid != null)
			{
				this.gamepadGrid.enabled = false;
			}
			yield return this.HideTableEffects();
			yield return this.deckPile.DestroyCards(0.5f);
			this.deckPile.gameObject.SetActive(false);
			// Marked learned only after the whole sequence completes, which ends the tutorial
			// dialogue for later visits.
			ProgressionData.SetMechanicLearned(MechanicsConcept.DeckTrial);
			this.ReturnToMap();
			yield break;
		}

		protected virtual IEnumerator ShowTableEffects()
		{
			// Starts from the default view so the cave entrance animation is seen before the table
			// changes.
			ViewManager.Instance.SwitchToView(View.Default, false, false);
			yield return new WaitForSeconds(0.25f);
			this.caveEntranceAnim.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.75f);
			if (this.IsTutorial)
			{
				yield return TextDisplayer.Instance.ShowUntilInput("You arrived at the inky black mouth of a cave.", -2.5f, 0.5f, Emotion.Neutral, TextDisplayer.LetterAnimation.WavyJitter, DialogueEvent.Speaker.Single, null, true);
			}
			LeshyAnimationController.Instance.HideArms();
			// Moves the opponent head 3.5 units down and points its gaze far behind this object;
			// HideTableEffects resets the offset and eye texture.
			OpponentAnimationController.Instance.SetHeadOffset(Vector3.down * 3.5f, false);
			AudioController.Instance.PlaySound2D("trial_cave_intro#3", MixerGroup.TableObjectsSFX, 0.65f, 0f, null, null, null, null, false);
			yield return new WaitForSeconds(0.25f);
			this.caveLight.gameObject.SetActive(true);
			LeshyAnimationController.Instance.SetEyesTexture(this.snakeEyeTexture);
			OpponentAnimationController.Instance.SetLookTarget(base.transform, Vector3.back * 100f);
			yield return new WaitForSeconds(1f);
			if (this.IsTutorial)
			{
				yield return TextDisplayer.Instance.PlayDialogueEvent("TutorialDeckTrial", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
			}
			yield break;
		}

		protected virtual IEnumerator HideTableEffects()
		{
			yield return new WaitForSeconds(0.1f);
			ViewManager.Instance.SwitchToView(View.Default, false, false);
			OpponentAnimationController.Instance.ResetHeadOffset(false);
			AudioController.Instance.PlaySound2D("trial_cave_outro#1", MixerGroup.TableObjectsSFX, 0.65f, 0f, null, null, null, null, false);
			yield return new WaitForSeconds(0.1f);
			LeshyAnimationController.Instance.ResetEyesTexture();
			this.caveEntranceAnim.Play("exit");
			// Deactivation is delayed by 0.5 seconds so the "exit" animation can play first.
			CustomCoroutine.WaitThenExecute(0.5f, delegate
			{
				this.caveEntranceAnim.gameObject.SetActive(false);
			}, false);
			yield break;
		}

		/// <summary>
		/// Hook with no base behaviour, called when a reward card is flipped.
		/// </summary>
		protected virtual void OnRewardCardFlipped(SelectableCard rewardCard)
		{
		}

		/// <summary>
		/// Pile animation and deck list are updated together; an override that skips the AddCard
		/// call would show the card joining without it entering the run deck.
		/// </summary>
		protected virtual void AddRewardCardToDeck(SelectableCard rewardCard)
		{
			this.deckPile.MoveCardToPile(rewardCard, true, 0f, 0.7f);
			this.deckPile.AddToPile(rewardCard.transform);
			RunState.Run.playerDeck.AddCard(rewardCard.Info);
		}

		protected virtual List<CardInfo> GenerateRewardChoices(int randomSeed)
		{
			List<CardInfo> unlockedCards = CardLoader.GetUnlockedCards(CardMetaCategory.ChoiceNode, CardTemple.Nature);
			// Picks NUM_REWARD_CHOICES distinct cards from the unlocked Nature choice-node pool,
			// seeded so the same seed yields the same rewards.
			return CardLoader.GetDistinctCardsFromPool(randomSeed, NUM_REWARD_CHOICES, unlockedCards, true, false);
		}

		protected virtual void ReturnToMap()
		{
			// Does nothing when no GameFlowManager instance exists.
			if (Singleton<GameFlowManager>.Instance != null)
			{
				Singleton<GameFlowManager>.Instance.TransitionToGameState(GameState.Map, null);
			}
		}

		protected virtual List<DeckTrialSequencer.Trial> GetValidTrials()
		{
			// Works on a copy, so filtering out Bones or Kin trials for unlearned mechanics never
			// changes the serialized trials list.
			List<DeckTrialSequencer.Trial> validTrials = new List<DeckTrialSequencer.Trial>(this.trials);
			if (!ProgressionData.LearnedMechanic(MechanicsConcept.Bones))
			{
				validTrials.RemoveAll((DeckTrialSequencer.Trial x) => x.type == DeckTrialSequencer.Trial.Type.Bones);
			}
			if (!ProgressionData.LearnedMechanic(MechanicsConcept.BuildingTotems))
			{
				validTrials.RemoveAll((DeckTrialSequencer.Trial x) => x.type == DeckTrialSequencer.Trial.Type.Kin);
			}
			return validTrials;
		}

		protected virtual bool TrialIsAutoPassed(DeckTrialSequencer.Trial.Type type)
		{
			return false;
		}

		protected virtual IEnumerator OnTrialAutoPassed(DeckTrialSequencer.Trial.Type type)
		{
			yield break;
		}

		/// <summary>
		/// Draws without replacement, so the trials offered are always distinct. If fewer valid
		/// trials exist than numTrials, the result is shorter rather than padded. Each pick
		/// advances only the local seed copy.
		/// </summary>
		private List<DeckTrialSequencer.Trial> ChooseTrials(int numTrials, int randomSeed)
		{
			List<DeckTrialSequencer.Trial> chosenTrials = new List<DeckTrialSequencer.Trial>();
			List<DeckTrialSequencer.Trial> validTrials = this.GetValidTrials();
			for (int i = 0; i < numTrials; i++)
			{
				if (validTrials.Count > 0)
				{
					DeckTrialSequencer.Trial item = validTrials[SeededRandom.Range(0, validTrials.Count, randomSeed++)];
					validTrials.Remove(item);
					chosenTrials.Add(item);
				}
			}
			return chosenTrials;
		}

		/// <summary>
		/// Sets the stats layer texture from the opposite of FaceDown before sending the card 3
		/// units forward off the board.
		/// </summary>
		private void FlyOffCard(SelectableCard card)
		{
			card.StatsLayer.Material.mainTexture = card.StatsLayer.GetTexture(!card.FaceDown);
			card.ExitBoard(0.2f, Vector3.forward * 3f);
		}

		private List<CardInfo> ChooseCardsFromDeck(DeckTrialSequencer.Trial.Type trialType, int randomSeed)
		{
			List<CardInfo> drawnCards = new List<CardInfo>();
			List<CardInfo> deckCards = new List<CardInfo>(RunState.DeckList);
			// Sorts highest trial value first, e.g. values 1, 3, 2 become 3, 2, 1, so index 0 is
			// always the best remaining card.
			deckCards.Sort((CardInfo a, CardInfo b) => this.GetValueOfCardForTrial(trialType, b) - this.GetValueOfCardForTrial(trialType, a));
			// A deck with fewer than NUM_DRAWN_CARDS cards draws all of them.
			int numToDraw = Mathf.Min(NUM_DRAWN_CARDS, deckCards.Count);
			for (int i = 0; i < numToDraw; i++)
			{
				CardInfo item;
				// When the seeded value is above 0.85 the best remaining card is taken; otherwise
				// a seeded uniform pick is made. Either way a random value is consumed and the
				// seed advances.
				if (SeededRandom.Value(randomSeed++) > 0.85f)
				{
					item = deckCards[0];
				}
				else
				{
					item = deckCards[SeededRandom.Range(0, deckCards.Count, randomSeed++)];
				}
				// For the Ring trial the first draw is replaced by the first ring-satisfying card
				// in the deck whenever one exists, regardless of the random pick.
				if (i == 0 && trialType == DeckTrialSequencer.Trial.Type.The_Ring)
				{
					CardInfo ringCard = deckCards.Find((CardInfo x) => x.HasTrait(Trait.SatisfiesRingTrial));
					if (ringCard != null)
					{
						item = ringCard;
					}
				}
				// Removing the drawn card keeps later draws from picking it again, and the sorted
				// order of the remaining cards holds.
				deckCards.Remove(item);
				drawnCards.Add(item);
			}
			return drawnCards;
		}

		/// <summary>
		/// Numeric trials return a stat such as cost, attack or tribe count. The flag trials
		/// (Winged, Swift, Finned, Rarity, Skins, Ring) return 1 for a match and 0 otherwise. Any
		/// other type scores 0.
		/// </summary>
		private int GetValueOfCardForTrial(DeckTrialSequencer.Trial.Type trialType, CardInfo card)
		{
			switch (trialType)
			{
			case DeckTrialSequencer.Trial.Type.Wisdom:
				return card.NumAbilities;
			case DeckTrialSequencer.Trial.Type.Blood:
				return card.BloodCost;
			case DeckTrialSequencer.Trial.Type.Bones:
				return card.BonesCost;
			case DeckTrialSequencer.Trial.Type.Power:
				return card.Attack;
			case DeckTrialSequencer.Trial.Type.Health:
				return card.Health;
			case DeckTrialSequencer.Trial.Type.Kin:
				return card.tribes.Count;
			case DeckTrialSequencer.Trial.Type.The_Winged:
				if (!card.HasAbility(Ability.Flying))
				{
					return 0;
				}
				return 1;
			case DeckTrialSequencer.Trial.Type.The_Swift:
				// Both strafing abilities count for the Swift trial.
				if (!card.HasAbility(Ability.Strafe) && !card.HasAbility(Ability.StrafePush))
				{
					return 0;
				}
				return 1;
			case DeckTrialSequencer.Trial.Type.The_Finned:
				if (!card.HasAbility(Ability.Submerge))
				{
					return 0;
				}
				return 1;
			case DeckTrialSequencer.Trial.Type.Rarity:
				if (!card.metaCategories.Contains(CardMetaCategory.Rare))
				{
					return 0;
				}
				return 1;
			case DeckTrialSequencer.Trial.Type.Skins:
				if (!card.HasTrait(Trait.Pelt))
				{
					return 0;
				}
				return 1;
			case DeckTrialSequencer.Trial.Type.The_Ring:
				if (!card.HasTrait(Trait.SatisfiesRingTrial))
				{
					return 0;
				}
				return 1;
			default:
				return 0;
			}
		}

		/// <summary>
		/// Non-Kin trials pass when the summed card values reach the threshold, e.g. Blood costs 2,
		/// 1 and 0 with threshold 3 give 3 and pass. Kin trials pass as soon as two different
		/// CardInfo instances share a tribe. If none do, the sum stays 0, so a Kin trial then
		/// passes only when its threshold is 0 or less.
		/// </summary>
		private bool TrialIsPassed(DeckTrialSequencer.Trial trial, List<CardInfo> cards)
		{
			int sumValue = 0;
			if (trial.type == DeckTrialSequencer.Trial.Type.Kin)
			{
				foreach (CardInfo card1 in cards)
				{
					foreach (CardInfo card2 in cards)
					{
						// The comparison is by reference, so it skips a card paired with itself;
						// two separate CardInfo objects with a common tribe still count.
						if (card1 != card2 && card1.tribes.Exists((Tribe t) => card2.tribes.Contains(t)))
						{
							return true;
						}
					}
				}
			}
			else
			{
				cards.ForEach(delegate(CardInfo c)
				{
					sumValue += this.GetValueOfCardForTrial(trial.type, c);
				});
			}
			return sumValue >= trial.threshold;
		}

		private void OnTrialCardFlipped(SelectableCard card)
		{
			// Runs as a separate coroutine so examining a trial card doesn't block the main
			// sequence, which is still waiting for a pick.
			base.StartCoroutine(this.ExamineTrialCard(card));
		}

		private IEnumerator ExamineTrialCard(SelectableCard card)
		{
			ViewManager.Instance.Controller.LockState = ViewLockState.Locked;
			// Relies on selectableCards and trialChoices still holding the current trial cards in
			// matching order.
			Trial examinedTrial = this.trialChoices[this.selectableCards.IndexOf(card)];
			yield return this.ExamineCardWithDialogue(card, examinedTrial.description);
			// Unlocks the view after the examine dialogue, including the lock set at the start of
			// DeckTrialSequence.
			ViewManager.Instance.Controller.LockState = ViewLockState.Unlocked;
			yield break;
		}

		[Title("Deck Trial", null, TitleAlignments.Left, true, true)]
		[SerializeField]
		private Animator caveEntranceAnim;

		[SerializeField]
		private Light caveLight;

		[SerializeField]
		private Texture snakeEyeTexture;

		/// <summary>
		/// Anchor for both the trial cards and the reward cards, and the reference point for
		/// CardExaminePosition.
		/// </summary>
		[SerializeField]
		protected Transform trialCardsAnchor;

		[SerializeField]
		private Transform drawnCardsAnchor;

		[SerializeField]
		private Transform selectedTrialMarker;

		private const int NUM_TRIAL_CHOICES = 3;

		private const int NUM_DRAWN_CARDS = 3;

		private const int NUM_REWARD_CHOICES = 3;

		private const float BEST_CARD_DRAWN_CHANCE = 0.15f;

		[Title("Trials", null, TitleAlignments.Left, true, true)]
		[SerializeField]
		protected List<DeckTrialSequencer.Trial> trials = new List<DeckTrialSequencer.Trial>();

		/// <summary>
		/// Holds the current round's offered trials in the same order as selectableCards; cleared
		/// once a trial is chosen.
		/// </summary>
		private List<DeckTrialSequencer.Trial> trialChoices = new List<DeckTrialSequencer.Trial>();

		/// <summary>
		/// Offset used when placing each newly spawned trial or reward card.
		/// </summary>
		private readonly Vector3 SPAWNED_CARD_OFFSET = new Vector3(1f, 4f, 3f);

		[Serializable]
		public class Trial
		{
			/// <summary>
			/// In non-English languages, Power and Health use fixed translation ids. Every other
			/// case translates the enum name with underscores turned into spaces, e.g. The_Winged
			/// becomes "The Winged".
			/// </summary>
			public string GetTypeStringLocalized()
			{
				if (Localization.CurrentLanguage != Language.English)
				{
					if (this.type == DeckTrialSequencer.Trial.Type.Power)
					{
						return Localization.TranslateWithID("MISC_283");
					}
					if (this.type == DeckTrialSequencer.Trial.Type.Health)
					{
						return Localization.TranslateWithID("MISC_402");
					}
				}
				return Localization.Translate(this.type.ToString().Replace("_", " "));
			}

			public Texture cardTexture;

			/// <summary>
			/// Minimum summed value needed to pass; for Kin trials it only matters when no two
			/// drawn cards share a tribe.
			/// </summary>
			public int threshold;

			public DeckTrialSequencer.Trial.Type type;

			/// <summary>
			/// Text shown when the player examines this trial's card before choosing.
			/// </summary>
			[TextArea]
			public string description;

			public enum Type
			{
				Wisdom,
				Blood,
				Bones,
				Power,
				Health,
				Kin,
				The_Winged,
				The_Swift,
				The_Finned,
				Rarity,
				Skins,
				The_Ring
			}
		}
	}
}
