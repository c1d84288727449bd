/*
 * An NPC that, after its normal dialogue, offers to fuse two copies of a required card into a new
 * card. requiredCards and fusedCards are parallel lists indexed by the saved fusedCardsIndex. That
 * index selects the current recipe, advances after each fusion and wraps to zero past the end. A
 * diagram sprite shows the current required card. Start reads the index, so the saved value must
 * be below requiredCards.Count when the scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


using Pixelplacement;

using DiskCardGame;

namespace GBC
{
    public class MycologistsDialogueNPC : DialogueNPC
    {
        [Header("Card Fusing")]

        [SerializeField]
        private List<CardInfo> requiredCards;

        [SerializeField]
        private List<CardInfo> fusedCards;

        [Header("Scene Refs")]

        [SerializeField]
        private SpriteRenderer cardDiagramRenderer;

        [SerializeField]
        private Transform diagramParent;

        [Header("Debug")]

        [SerializeField]
        private bool debugAddCardsToCollection;

        /// <summary>
        /// Cached in Start so every diagram tween returns to the scene position.
        /// </summary>
        private Vector3 baseDiagramPos;

        private void Start()
        {
            baseDiagramPos = diagramParent.position;
            // Immediate, so on load the diagram shows the current recipe with no tween.
            ShowCardOnDiagram(requiredCards[SaveData.Data.fusedCardsIndex], true);
        }

        protected override IEnumerator PostDialogueSequence()
        {
            // Counts copies in the collection only, not in the deck.
            if (HasRequiredCardsInCollection())
            {
                yield return new WaitForSeconds(0.5f);

                yield return Singleton<DialogueHandler>.Instance.PlayDialogueEvent("MycologistsNPC2", textboxStyle, speaker, null, screenPosition);

                yield return new WaitForSeconds(0.1f);

                bool confirmed = false;
                // The prompt callback sets confirmed; index 0 is Yes, so any other choice leaves
                // it false.
                yield return Singleton<TextBox>.Instance.ShowUntilInput(string.Format(Localization.Translate("Sacrifice [c:R]2[c:] of your [c:R]{0}[c:] cards?"), Localization.Translate(requiredCards[SaveData.Data.fusedCardsIndex].DisplayedNameLocalized)),
                    TextBox.Style.Neutral, null, TextBox.ScreenPosition.OppositeOfPlayer, 0f, true, false, new TextBox.Prompt("Yes", "No", delegate (int choice)
                {
                    confirmed = choice == 0;
                }), true, Emotion.Neutral);

                if (confirmed)
                {
                    yield return new WaitForSeconds(0.25f);

                    yield return Singleton<DialogueHandler>.Instance.PlayDialogueEvent("MycologistsNPC3", textboxStyle, speaker, null, screenPosition);

                    // fadeout
                    Singleton<CameraEffects>.Instance.SetFadeColor(GameColors.Instance.nearBlack);
                    // The screen stays faded while only sounds play during the fusion.
                    Singleton<CameraEffects>.Instance.FadeOut();

                    yield return new WaitForSeconds(1f);

                    // splat drawing
                    AudioController.Instance.PlaySound2D("magnificus_brush_splatter", MixerGroup.GBCSFX);

                    yield return new WaitForSeconds(1f);

                    // primer
                    AudioController.Instance.PlaySound2D("magnificus_brush_splatter_bleach", MixerGroup.GBCSFX);

                    yield return new WaitForSeconds(0.75f);

                    // attack and die
                    AudioController.Instance.PlaySound2D("pixel_card_attack_undead", MixerGroup.GBCSFX);
                    yield return new WaitForSeconds(0.4f);
                    AudioController.Instance.PlaySound2D("pixel_card_death", MixerGroup.GBCSFX);

                    yield return new WaitForSeconds(1f);

                    yield return Singleton<DialogueHandler>.Instance.PlayDialogueEvent("MycologistsNPC4", textboxStyle, speaker, null, screenPosition);

                    yield return new WaitForSeconds(0.2f);

                    string requiredCardName = requiredCards[SaveData.Data.fusedCardsIndex].name;

                    // Removes two copies, each from both the collection and the deck, matching the
                    // two copies HasRequiredCardsInCollection requires.
                    for (int i = 0; i < 2; i++)
                    {
                        SaveData.Data.collection.RemoveCardByName(requiredCardName);
                        SaveData.Data.deck.RemoveCardByName(requiredCardName);
                    }

                    // custom gift sequence
                    yield return SingleCardGainUI.instance.GainCard(fusedCards[SaveData.Data.fusedCardsIndex], true);
                    // The fade-in waits until the card gain UI returns.
                    Singleton<CameraEffects>.Instance.FadeIn();

                    yield return new WaitForSeconds(0.5f);

                    // Advances to the next recipe; with three recipes, index 2 becomes 3 and is
                    // reset to 0 below.
                    SaveData.Data.fusedCardsIndex++;
                    if (SaveData.Data.fusedCardsIndex >= requiredCards.Count)
                    {
                        // The glitch and the story event happen only on the first completed pass
                        // through all recipes.
                        if (!StoryEventsData.EventCompleted(StoryEvent.MycologistHutKeyShown))
                        {
                            // glitch to unlock the room
                            AudioController.Instance.PlaySound2D("glitch");
                            Singleton<CameraEffects>.Instance.EffectsLayer.GetEffect<ScreenGlitchEffect>().SetIntensity(1f, 0.3f);

                            StoryEventsData.SetEventCompleted(StoryEvent.MycologistHutKeyShown);
                        }

                        SaveData.Data.fusedCardsIndex = 0;
                    }
                    // Animated update to the next recipe, taken after any wrap to 0.
                    ShowCardOnDiagram(requiredCards[SaveData.Data.fusedCardsIndex]);
                    yield return new WaitForSeconds(0.5f);
                }
            }
        }

        private bool HasRequiredCardsInCollection()
        {
            // Matches collection cards by name against the current recipe; true at two or more
            // copies.
            return SaveData.Data.collection.Cards.FindAll(delegate (CardInfo x)
            {
                return x.name == requiredCards[SaveData.Data.fusedCardsIndex].name;
            }).Count >= 2;
        }

        /// <summary>
        /// With immediate set, the sprite swaps at once. Otherwise three tweens move diagramParent.
        /// First a 0.1 lift at 0.25 s. Then a rise to 2 units, from 0.5 s to 1.5 s, whose
        /// completion swaps the sprite while the diagram is raised. Then a 2 s return to the base
        /// position, starting at 1.5 s.
        /// </summary>
        private void ShowCardOnDiagram(CardInfo card, bool immediate=false)
        {
            if (immediate)
            {
                cardDiagramRenderer.sprite = card.pixelPortrait;
                return;
            }

            Pixelplacement.Tween.Position(diagramParent, baseDiagramPos + (Vector3.up * 0.1f), 0.25f, 0.25f, Tween.EaseInOut);
            Pixelplacement.Tween.Position(diagramParent, baseDiagramPos + (Vector3.up * 2f), 1f, 0.5f, Tween.EaseIn, Tween.LoopType.None, null, delegate ()
            {
                cardDiagramRenderer.sprite = card.pixelPortrait;
            });
            Pixelplacement.Tween.Position(diagramParent, baseDiagramPos, 2f, 1.5f, Tween.EaseOut);
        }
    }
}
