/*
 * Builds a death card for the player from parts of cards in their run deck and lets them type a
 * name for it; it also runs a shorter, name-only sequence for a victory card. CreateCardSequence
 * draws three non-overlapping random pools from the deck. It then passes the cost, stats and sigil
 * pools, in that order, to SelectCardFromChoices, whose callback copies the picked card's values
 * into one CardModificationInfo attached to a fresh CardInfo. UpdateDeathCard re-renders the card
 * after each step, EnterNameForCard and RenderCardWithName drive the live name entry, and the
 * finished mod is appended to the save file's death card mods.
 */
using UnityEngine;
using Pixelplacement;
using System;
using System.Collections;
using System.Collections.Generic;

namespace DiskCardGame
{
    public class DeathCardCreationSequencer : CardChoicesSequencer
    {
        /// <summary>
        /// Ingredient steps, in the same order CreateCardSequence asks for them;
        /// SelectCardFromChoices uses the value to pick its prompt and examine text.
        /// </summary>
        private enum ChoiceType
        {
            Cost = 0,
            Stats,
            Abilities,
            NUM_CHOICES
        }

        /// <summary>
        /// SelectCardFromChoices starts each card 2 units above its target plus twice this vector,
        /// which is (-2, 2, 2) away in total, and tweens it in from there.
        /// </summary>
        private readonly Vector3 THROW_CARDS_FROM = new Vector3(-1f, 0f, 1f);
        /// <summary>
        /// Local pose the death card's parent takes for the close-up, both at the intro and again
        /// before naming.
        /// </summary>
        private readonly Vector3 CLOSE_UP_DEATHCARD_POS = new Vector3(0f, 1f, 0f);
        private readonly Vector3 CLOSE_UP_DEATHCARD_EULERS = new Vector3(46f, -46f, 180f);

        /// <summary>
        /// The card being built by CreateCardSequence; the sequence moves it mostly through its
        /// parent transform.
        /// </summary>
        [SerializeField]
        private SelectableCard deathCard;
        /// <summary>
        /// Blank card that VictoryDeathcardSequence asks the player to name.
        /// </summary>
        [SerializeField]
        private SelectableCard deathcardVictory;
        /// <summary>
        /// SelectCardFromChoices indexes this by choice index, so it needs at least as many entries
        /// as the largest pool, which is three.
        /// </summary>
        [SerializeField]
        private List<Transform> cardPositionMarkers;
        /// <summary>
        /// EnterNameForCard resets this handler, reads KeyboardInput each pass and stops once
        /// EnteredInput is set.
        /// </summary>
        [SerializeField]
        private KeyboardInputHandler keyboardInput;

        /// <summary>
        /// Optional; WaitForLightFlash waits on it going inactive before either sequence shows a
        /// card.
        /// </summary>
        [SerializeField]
        private GameObject flashingLight;

        /// <summary>
        /// Where the finished death card comes to rest after naming.
        /// </summary>
        [SerializeField]
        private Transform deathCardFloorMarker;

        // max number of abilities on the randomly generated card
        private const int MAX_ABILITIES_FOR_GENERATED_CARD = 2;
        // ideal number of options available to the player to choose from (can be less if restricting card selection parameters)
        private const int IDEAL_NUM_CARDS_PER_CHOICE = 3;

        /// <summary>
        /// Parent pose saved before the close-up so it can be tweened back once the intro dialogue
        /// ends.
        /// </summary>
        private Vector3 originalDeathCardPosition;
        private Vector3 originalDeathCardEulers;

        /// <summary>
        /// Point 4 units ahead of the camera parent where a picked card is examined.
        /// </summary>
        protected override Vector3 CardExaminePosition
        {
            get
            {
                return Singleton<ViewManager>.Instance.CameraParent.position + (Singleton<ViewManager>.Instance.CameraParent.forward * 4f);
            }
        }

        /// <summary>
        /// The camera parent's rotation turned by -6 degrees around Y.
        /// </summary>
        protected override Vector3 CardExamineEulers
        {
            get
            {
                return Singleton<ViewManager>.Instance.CameraParent.eulerAngles + new Vector3(0f, -6f, 0f);
            }
        }

        /// <summary>
        /// fasterSequence only drops the half-second pause after the card returns to the close-up
        /// pose before naming.
        /// </summary>
        public IEnumerator CreateCardSequence(bool fasterSequence)
        {
            Singleton<ViewManager>.Instance.SwitchToView(View.SanctumFloorDown, false);

            // cards available to be selected are those that are in the player's deck and the complete deck list
            List<CardInfo> cardsInDeckAndList = new List<CardInfo>(RunState.DeckList);
                           // Cards with the TalkingCardChooser special ability or the
                           // DeathcardCreationNonOption trait are never offered as ingredients.
                           cardsInDeckAndList.RemoveAll(x => x.SpecialAbilities.Contains(SpecialTriggeredAbility.TalkingCardChooser));
                           cardsInDeckAndList.RemoveAll(x => x.HasTrait(Trait.DeathcardCreationNonOption));

            // Pool sizes scale with the eligible count: with 7 cards, numCardsPerChoice =
            // min(floor(7/3), 3) = 2 and maxCardsPerChoice = min(ceil(7/3), 3) = 3; from 9 cards
            // on both are 3, and with 2 cards they are 0 and 1.
            int numCardsPerChoice = Mathf.Min(Mathf.FloorToInt(cardsInDeckAndList.Count / (float)IDEAL_NUM_CARDS_PER_CHOICE), IDEAL_NUM_CARDS_PER_CHOICE);
            int maxCardsPerChoice = Mathf.Min(Mathf.CeilToInt(cardsInDeckAndList.Count / (float)IDEAL_NUM_CARDS_PER_CHOICE), IDEAL_NUM_CARDS_PER_CHOICE);

            // choices for ability attribute
            List<CardInfo> abilitiesChoices = new List<CardInfo>();
            if ((cardsInDeckAndList.Count >= numCardsPerChoice*2))
            {
                // Only cards with one or two sigils qualify; the sigil examine text in
                // SelectCardFromChoices reads Abilities[0] and names at most two.
                List<CardInfo> abilityCardsToPickFrom = cardsInDeckAndList.FindAll(x => x.Abilities.Count > 0);
                               abilityCardsToPickFrom = abilityCardsToPickFrom.FindAll(x => x.Abilities.Count <= MAX_ABILITIES_FOR_GENERATED_CARD);

                MoveRandomCardsIntoList(abilityCardsToPickFrom, abilitiesChoices, numCardsPerChoice);
                // The picks were removed only from the filtered copy, so they are also taken out
                // of the main pool here to keep them out of the stats and cost pools.
                cardsInDeckAndList.RemoveAll(x => abilitiesChoices.Contains(x));
            }

            // cards to pick the stats from
            List<CardInfo> statsChoices = new List<CardInfo>();
            // Stats are drawn before cost, so a small deck leaves the cost pool short or empty: 7
            // cards with 2 sigil picks leave 5, stats take 3 and cost gets 2.
            MoveRandomCardsIntoList(cardsInDeckAndList, statsChoices, maxCardsPerChoice);

            // choices for cost
            List<CardInfo> costChoices = new List<CardInfo>();
            MoveRandomCardsIntoList(cardsInDeckAndList, costChoices, IDEAL_NUM_CARDS_PER_CHOICE);

            // wait for the light flash
            yield return WaitForLightFlash();
            
            // Saved before the close-up pose is applied, so the tweens after the intro dialogue
            // return the card to its scene position.
            originalDeathCardPosition = deathCard.transform.parent.localPosition;
            originalDeathCardEulers = deathCard.transform.parent.localEulerAngles;
            
            deathCard.transform.parent.localPosition = CLOSE_UP_DEATHCARD_POS;
            deathCard.transform.parent.localEulerAngles = CLOSE_UP_DEATHCARD_EULERS;
            deathCard.transform.parent.gameObject.SetActive(true);
            deathCard.SetEnabled(false);
            yield return new WaitForSeconds(0.5f);
            
            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("DeathCardIntro", TextDisplayer.MessageAdvanceMode.Input);

            Tween.LocalPosition(deathCard.transform.parent, originalDeathCardPosition, 0.3f, 0f, Tween.EaseInOut);
            Tween.LocalRotation(deathCard.transform.parent, originalDeathCardEulers, 0.3f, 0f, Tween.EaseInOut);

            yield return new WaitForSeconds(0.5f);

            // generate the card, while setting it on the given path
            CardInfo generatedCard = new CardInfo();
            // Every ingredient step writes into this single mod, and only the mod, not
            // generatedCard, is written to the save file at the end.
            CardModificationInfo generatedDeathCardMod = new CardModificationInfo();
            generatedCard.Mods.Add(generatedDeathCardMod);

            // move the rulebook on the screen for a better view of the conversation
            Singleton<TableRuleBook>.Instance.SetOnBoard(true);

            // choose the ingredients first
            if (costChoices.Count > 0)
            {
                // Only the cost step passes true, so the tutorial dialogue can play at most once
                // per creation.
                yield return SelectCardFromChoices(costChoices, true, ChoiceType.Cost, delegate(CardInfo c)
                {
                    // Both costs are copied as they are, so a card with neither cost passes zeros
                    // for both.
                    generatedDeathCardMod.bloodCostAdjustment = c.BloodCost;
                    generatedDeathCardMod.bonesCostAdjustment = c.BonesCost;
                });
            }
            else
            {
                // draw blank card
                yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("...Nothing?", -2.5f, 0.5f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter);
                // Fallback when the deck gave no cost candidates: a cost of one blood.
                generatedDeathCardMod.bloodCostAdjustment = 1;
            }

            // show deathcard name
            deathCard.RenderInfo.hiddenAttack = deathCard.RenderInfo.hiddenHealth = true;
            yield return UpdateDeathCard(generatedCard);
            
            if (statsChoices.Count > 0)
            {
                yield return SelectCardFromChoices(statsChoices, false, ChoiceType.Stats, delegate (CardInfo c)
                {
                    generatedDeathCardMod.attackAdjustment = c.Attack;
                    generatedDeathCardMod.healthAdjustment = c.Health;

                    // The special stat icon and the card's special abilities are carried over
                    // together, and only when the card has such an icon.
                    if (c.SpecialStatIcon != SpecialStatIcon.None)
                    {
                        generatedDeathCardMod.statIcon = c.SpecialStatIcon;
                        generatedDeathCardMod.specialAbilities.AddRange(c.SpecialAbilities);
                    }
                });
            }
            else
            {
                // This remark plays only after a cost was chosen; an empty deck already got
                // "...Nothing?".
                if (costChoices.Count > 0)
                {
                    yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("That's all you had?", -2.5f, 0.5f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter);
                }
                // Fallback stats of 2 power and 2 health.
                generatedDeathCardMod.attackAdjustment = 2;
                generatedDeathCardMod.healthAdjustment = 2;
            }

            deathCard.RenderInfo.hiddenAttack = deathCard.RenderInfo.hiddenHealth = false;
            yield return UpdateDeathCard(generatedCard);

            // When no card with one or two sigils was available, this step is skipped and the
            // death card gets no sigils.
            if (abilitiesChoices.Count > 0)
            {
                yield return SelectCardFromChoices(abilitiesChoices, false, ChoiceType.Abilities, delegate (CardInfo c)
                {
                    // The picked card's one or two abilities are appended to the mod's ability
                    // list.
                    foreach (Ability ability in c.Abilities)
                        generatedDeathCardMod.abilities.Add(ability);
                });
                
                yield return UpdateDeathCard(generatedCard);
            }

            // back to deathcard view
            deathCard.SetInteractionEnabled(false);
            Singleton<RuleBookController>.Instance.SetShown(false);
            Singleton<TableRuleBook>.Instance.SetOnBoard(false);
            Singleton<ViewManager>.Instance.SwitchToView(View.SanctumFloorDown, immediate: false);
            yield return new WaitForSeconds(0.25f);

            // tween in the death card, positioned to the player's view
            Tween.LocalPosition(deathCard.transform.parent, CLOSE_UP_DEATHCARD_POS, 0.3f, 0f, Tween.EaseInOut);
            Tween.LocalRotation(deathCard.transform.parent, CLOSE_UP_DEATHCARD_EULERS, 0.3f, 0f, Tween.EaseInOut);

            // The only pause that fasterSequence removes.
            if (!fasterSequence)
            {
                yield return new WaitForSeconds(0.5f);
            }

            // let the player choose a name for the card
            Singleton<TextDisplayer>.Instance.ShowMessage("I never did ask you your name...", Emotion.Neutral);
            // Returns once the player confirms; by then the typed name is in
            // generatedDeathCardMod.nameReplacement and RunState.Run.deathcardName.
            yield return EnterNameForCard(deathCard, generatedDeathCardMod);

            Singleton<TextDisplayer>.Instance.Clear();

            // stop moving the death card
            deathCard.transform.parent.GetComponent<Animation>().Stop();
            // The Animation on the parent is stopped and disabled, and one frame is allowed to end
            // before the card itself is tweened to the floor marker.
            deathCard.transform.parent.GetComponent<Animation>().enabled = false;
            yield return new WaitForEndOfFrame();

            // tween it down to stored on the board
            Tween.Position(deathCard.transform, deathCardFloorMarker.position, 0.1f, 0f, Tween.EaseInOut);
            Tween.Rotation(deathCard.transform, deathCardFloorMarker.eulerAngles, 0.1f, 0f, Tween.EaseInOut);

            // show the part where it says "I'll draw you on a card and file you away in this old library.."
            yield return new WaitForSeconds(0.25f);
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("DeathCardPortrait", TextDisplayer.MessageAdvanceMode.Input);

            // save this card's modification for lookup from now on
            generatedDeathCardMod.deathCardInfo = new DeathCardInfo(RunState.Run.playerAvatarHead, RunState.Run.eyeState == EyeballState.Missing);
            // Appended, so each completed creation adds one more saved entry.
            SaveManager.SaveFile.deathCardMods.Add(generatedDeathCardMod);

            // Set only after saving; this is what keeps the cost-step tutorial from playing in
            // later creations.
            ProgressionData.SetMechanicLearned(MechanicsConcept.DeathCardCreation);
        }

        /// <summary>
        /// Nothing here adds the mod to the save file's death card mods; it stays on this card's
        /// CardInfo, and the typed name also goes to RunState.Run.deathcardName.
        /// </summary>
        public IEnumerator VictoryDeathcardSequence()
        {
            yield return WaitForLightFlash();

            deathcardVictory.transform.parent.gameObject.SetActive(true);

            CardInfo cardInfo = new CardInfo();
            cardInfo.appearanceBehaviour.Add(CardAppearanceBehaviour.Appearance.RareCardBackground);

            CardModificationInfo mod = new CardModificationInfo();
            cardInfo.Mods.Add(mod);

            // With stats hidden and interaction off, the name is the only thing the card shows.
            deathcardVictory.RenderInfo.hiddenAttack = deathcardVictory.RenderInfo.hiddenHealth = true;
            deathcardVictory.SetInfo(cardInfo);
            deathcardVictory.SetEnabled(false);
            deathcardVictory.SetInteractionEnabled(false);

            yield return new WaitForSeconds(1f);

            Singleton<TextDisplayer>.Instance.ShowMessage("Please. Inscribe your name.", Emotion.Neutral);
            yield return EnterNameForCard(deathcardVictory, mod);
            Singleton<TextDisplayer>.Instance.Clear();
        }

        /// <summary>
        /// Spawns one card per choice and waits for the player to pick one, then passes its
        /// CardInfo to cardSelectedCallback and discards the rest. The chosen card is examined with
        /// text built from choiceType and then destroyed too.
        /// </summary>
        private IEnumerator SelectCardFromChoices(List<CardInfo> choices, bool doTutorialDialogue, ChoiceType choiceType, System.Action<CardInfo> cardSelectedCallback)
        {
            SelectableCard selectedCard = null;
            List<SelectableCard> cards = new List<SelectableCard>();

            for (int i = 0; i < choices.Count; i++)
            {
                SelectableCard card = SpawnCard(transform);
                
                card.gameObject.SetActive(true);
                card.SetInfo(choices[i]);
                card.SetInteractionEnabled(false);
                card.SetEnabled(false);

                cards.Add(card);

                // Every card records itself when clicked and the wait below ends on the first one;
                // interaction is switched on only after all cards have landed and any tutorial has
                // played.
                card.CursorSelectEnded += delegate(MainInputInteractable c)
                {
                    selectedCard = (SelectableCard)c;
                };
                
                Transform marker = cardPositionMarkers[i];
                // Each card lands up to 0.2 units off its marker in x and z and is rolled up to 5
                // degrees.
                Vector3 position = marker.position + new Vector3(UnityEngine.Random.value * 0.2f, 0f, UnityEngine.Random.value * 0.2f);
                Vector3 eulers = marker.eulerAngles + new Vector3(0f, 0f, UnityEngine.Random.value*5f);

                card.transform.position = position + Vector3.up*2f + THROW_CARDS_FROM*2f;
                card.transform.eulerAngles = eulers;
                Tween.Position(card.transform, position, 0.1f, 0f);

                // Cards are dealt one at a time, 0.1 s apart, which matches the tween length.
                yield return new WaitForSeconds(0.1f);
            }

            // Plays on the cost step only, and only until CreateCardSequence marks
            // DeathCardCreation learned.
            if (doTutorialDialogue && !ProgressionData.LearnedMechanic(MechanicsConcept.DeathCardCreation))
            {
                // dialogue tutorial
                yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TutorialDeathCardChoose", TextDisplayer.MessageAdvanceMode.Input);
                yield return new WaitForSeconds(0.2f);
            }


            foreach (SelectableCard c in cards)
            {
                c.SetInteractionEnabled(true);
                c.SetEnabled(true);
            }

            switch (choiceType)
            {
                case ChoiceType.Cost:
                    Singleton<TextDisplayer>.Instance.ShowMessage("Please, choose a card to draw the [c:bR]cost[c:] from.", Emotion.Neutral);
                    break;

                case ChoiceType.Stats:
                    Singleton<TextDisplayer>.Instance.ShowMessage("And another. This time I will use its [c:bR]power and health[c:]. The numbers.", Emotion.Neutral);
                    break;

                case ChoiceType.Abilities:
                    Singleton<TextDisplayer>.Instance.ShowMessage("Now choose a card from which we will extract the [c:bR]sigils[c:].", Emotion.Neutral);
                    break;
            }

            yield return new WaitUntil(() => selectedCard != null);
            Singleton<TextDisplayer>.Instance.Clear();

            // The callback runs before the examine dialogue, so the mod already holds these values
            // when the caller's next UpdateDeathCard renders.
            cardSelectedCallback(selectedCard.Info);

            foreach (SelectableCard c in cards)
            {
                c.SetInteractionEnabled(false);
                c.SetEnabled(false);

                if (c != selectedCard)
                {
                    // Unchosen cards play their death animation and are destroyed 2 s later.
                    c.Anim.PlayDeathAnimation();
                    Destroy(c.gameObject, 2f);
                }
            }

            // This text is kept when a sigil card has neither one nor two abilities.
            string examineDialogue = "...";
            switch (choiceType)
            {
                case ChoiceType.Cost:
                    // Blood takes precedence: a card with both costs is described only by its
                    // blood cost, although the callback copied both.
                    if (selectedCard.Info.BloodCost > 0)
                        examineDialogue = string.Format(Localization.Translate("A cost of [c:bR]{0} blood[c:] from the [c:bR]{1}[c:]."), selectedCard.Info.BloodCost, selectedCard.Info.DisplayedNameLocalized);
                    else if (selectedCard.Info.BonesCost > 0)
                        examineDialogue = string.Format(Localization.Translate("A cost of [c:bR]{0} bones[c:] from the [c:bR]{1}[c:]."), selectedCard.Info.BonesCost, selectedCard.Info.DisplayedNameLocalized);
                    else
                        examineDialogue = string.Format(Localization.Translate("A cost of... [c:bR]free[c:]... from the [c:bR]{0}[c:]."), selectedCard.Info.DisplayedNameLocalized);
                    break;

                case ChoiceType.Stats:
                    examineDialogue = string.Format(Localization.Translate("[c:bR]{0} Power[c:] and [c:bR]{1} Health[c:] from the [c:bR]{2}[c:]."), selectedCard.Info.Attack, selectedCard.Info.Health, selectedCard.Info.DisplayedNameLocalized);
                    break;

                case ChoiceType.Abilities:
                    // Reads the first ability without a check, relying on the ability pool filter
                    // in CreateCardSequence to leave at least one.
                    string abilityName = Localization.Translate(AbilitiesUtil.GetInfo(selectedCard.Info.Abilities[0]).rulebookName);
                    if (selectedCard.Info.NumAbilities == 1)
                        examineDialogue = string.Format(Localization.Translate("A [c:bR]Sigil of {0}[c:] from the [c:bR]{1}[c:]."), abilityName, selectedCard.Info.DisplayedNameLocalized);
                    else if (selectedCard.Info.NumAbilities == 2)
                    {
                        string abilityName2 = Localization.Translate(AbilitiesUtil.GetInfo(selectedCard.Info.Abilities[1]).rulebookName);
                        examineDialogue = string.Format(Localization.Translate("A [c:bR]Sigil of {0}[c:] and a [c:bR]Sigil of {1}[c:] from the [c:bR]{2}[c:]."), abilityName, abilityName2, selectedCard.Info.DisplayedNameLocalized);
                    }
                    break;
            }
            
            // Any open rulebook is closed and given 0.2 s before the chosen card is examined.
            if (Singleton<RuleBookController>.Instance.Shown)
            {
                Singleton<RuleBookController>.Instance.SetShown(false);
                yield return new WaitForSeconds(0.2f);
            }
            yield return ExamineCardWithDialogue(selectedCard, examineDialogue);

            // The chosen card is discarded as well; only the values the callback copied survive,
            // in the mod.
            selectedCard.Anim.PlayDeathAnimation();
            Destroy(selectedCard.gameObject, 2f);
            yield return new WaitForSeconds(0.25f);
        }

        /// <summary>
        /// Swaps in the new info 0.15 s into the transform animation, then restores the disabled,
        /// non-interactive state and holds for 0.5 s.
        /// </summary>
        private IEnumerator UpdateDeathCard(CardInfo info)
        {
            deathCard.Anim.PlayTransformAnimation();
            yield return new WaitForSeconds(0.15f);
            deathCard.SetInfo(info);
            deathCard.SetEnabled(false);
            deathCard.SetInteractionEnabled(false);

            yield return new WaitForSeconds(0.5f);
        }

        private IEnumerator EnterNameForCard(SelectableCard card, CardModificationInfo mod)
        {
            keyboardInput.Reset();
            // Starting the name from the freshly reset input means the first pass is not treated
            // as a change and does not twitch.
            mod.nameReplacement = keyboardInput.KeyboardInput;

            while (!keyboardInput.EnteredInput)
            {
                string lastInputValue = keyboardInput.KeyboardInput;
                // nameReplacement still holds the previous pass's text, because RenderCardWithName
                // restores it, so any difference means the text was edited since the last render.
                if (mod.nameReplacement != lastInputValue)
                {
                    TwitchCard(card);
                }

                RunState.Run.deathcardName = mod.nameReplacement = keyboardInput.KeyboardInput;
                // sin(time*10) changes sign about every 0.31 s, so the cursor blinks with a period
                // of about 0.63 s; each pass lasts at least three frames.
                yield return RenderCardWithName(card, mod, (Mathf.Sin(Time.time*10f) > 0f));
            }
            // The final cursor-free render is started rather than awaited, so the caller carries
            // on while it runs its three frames.
            StartCoroutine(RenderCardWithName(card, mod, false));
        }

        /// <summary>
        /// Renders with a cursor appended to the name, then after three end-of-frame waits restores
        /// the name, so the mod does not keep the cursor text.
        /// </summary>
        private IEnumerator RenderCardWithName(SelectableCard card, CardModificationInfo mod, bool withIBeam)
        {
            // When off, the cursor is a fully transparent rich-text I, so the name keeps its width
            // and does not shift as the cursor blinks.
            string iBeam = withIBeam ? "I" : "<color=#00000000>I</color>";
            string preRenderName = mod.nameReplacement;
            
            mod.nameReplacement += iBeam;
            card.RenderCard();
            card.SetInteractionEnabled(false);

            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            mod.nameReplacement = preRenderName;
        }

        /// <summary>
        /// Gives feedback for each edit: a pen sound at the card and a short shake of its stats
        /// layer.
        /// </summary>
        private void TwitchCard(SelectableCard card)
        {
            AudioController.Instance.PlaySound3D("map_pen", MixerGroup.ExplorationSFX, card.transform.position,
                0.6f, 0.5f, new AudioParams.Pitch(AudioParams.Pitch.Variation.VerySmall), null, new AudioParams.Randomization(true));

            // Cancelling the running tween on the stats layer first keeps rapid keystrokes from
            // stacking shakes.
            Tween.Cancel(card.StatsLayer.transform.GetInstanceID());
            Tween.Shake(card.StatsLayer.transform, card.StatsLayer.transform.localPosition, new Vector3(0.05f, 0.05f, 0f), 0.075f, 0f);
        }

        /// <summary>
        /// Moves up to numCards randomly chosen cards from `from` to `to`, removing each one so it
        /// cannot be picked twice; if `from` runs out first, `to` simply ends up shorter.
        /// </summary>
        private void MoveRandomCardsIntoList(List<CardInfo> from, List<CardInfo> to, int numCards)
        {
            // The seed is read once per call and advanced after each draw, so draws within one
            // call use different seeds.
            int seed = SaveManager.SaveFile.GetCurrentRandomSeed();
            for (int i = 0; i < numCards; i++)
            {
                if (from.Count > 0)
                {
                    CardInfo card = from[SeededRandom.Range(0, from.Count, seed++)];
                    to.Add(card);
                    from.Remove(card);
                }
            }
        }

        /// <summary>
        /// Returns at once when no flashing light is set; otherwise waits until it goes inactive,
        /// but no longer than just over one second.
        /// </summary>
        private IEnumerator WaitForLightFlash()
        {
            float startTime = Time.time;
            if (flashingLight != null)
            {
                yield return new WaitUntil(() => !flashingLight.activeInHierarchy || Time.time - startTime > 1f);
            }
        }
    }
}
