/*
 * Runs the Magnificus boss's brush rule. Every card the player draws is lifted to the centre of
 * the screen. Unless it has the Gem trait, its default abilities are negated ("bleached") and one
 * random ability from a fixed pool is added as a temporary mod tagged "paint", with a matching
 * text overlay. PreHandDraw shows the brush, and PlayerPostDraw hides it and, on turn 1, puts a
 * MoxTriple in an opponent slot. While the opponent is on its last life, each player upkeep
 * bleaches and then repaints the opponent's non-Gem cards in two brush sweeps. Three flags make
 * each explanatory dialogue play only once per sequencer instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    public class MagnificusBattleSequencer : SpecialBattleSequencer
    {
        /// <summary>
        /// Ability pool for painting player cards. Random.Range(0, Count) has an exclusive upper
        /// bound, so each of the five entries has a 1-in-5 chance. AddNewAbility builds a prefab
        /// path from the chosen ability's name, so each entry is paired with a "Magnificus_"
        /// overlay prefab.
        /// </summary>
        private readonly List<Ability> ADDITIVE_ABILITIES = new List<Ability>
        {
            Ability.GemsDraw,
            Ability.DropRubyOnDeath,
            Ability.DrawRabbits,
            Ability.Sharp,
            Ability.BuffGems
        };
        /// <summary>
        /// Smaller pool used when the painted card is an opponent card, giving each of the three
        /// entries a 1-in-3 chance.
        /// </summary>
        private readonly List<Ability> OPPONENT_ADDITIVE_ABILITIES = new List<Ability>
        {
            Ability.Sharp,
            Ability.BuffGems,
            Ability.DropRubyOnDeath
        };

        /// <summary>
        /// Each flag is set right after its dialogue first plays and is never cleared, so the line
        /// is not repeated in this battle.
        /// </summary>
        bool playedBleachDialogue;
        bool playedPaintDialogue;
        bool playedPaintGemDialogue;
        /// <summary>
        /// Looked up from the current opponent on every access. The as-cast yields null for any
        /// other opponent type.
        /// </summary>
        private GBC.MagnificusBossOpponent Magnificus => TurnManager.Instance.Opponent as GBC.MagnificusBossOpponent;

        public override bool RespondsToOtherCardDrawn(PlayableCard card)
        {
            // Any drawn card triggers OnOtherCardDrawn, Gem cards included, so they still get the
            // lift-and-return animation.
            return card != null;
        }

        public override IEnumerator PreHandDraw()
        {
            Magnificus.BrushAnim.Show();
            yield return new WaitForSeconds(0.25f);
            yield return GBC.DialogueHandler.Instance.PlayDialogueEvent("MagnificusBossBrushIntro", GBC.TextBox.Style.Magic, speaker: Magnificus.DialogueSpeaker);
            yield return new WaitForSeconds(0.25f);
        }

        public override IEnumerator PlayerPostDraw()
        {
            if (Magnificus.BrushAnim.Shown)
            {
                Magnificus.BrushAnim.Hide();
                yield return new WaitForSeconds(0.5f);
            }

            if (TurnManager.Instance.TurnNumber == 1)
            {
                // Find scans in list order, so the Mox goes into the first opponent slot with no
                // queued card. For example, if slot 0 is queued, it goes into slot 1.
                CardSlot slot = BoardManager.Instance.OpponentSlotsCopy.Find((x) => !Magnificus.QueuedSlots.Contains(x));
                yield return BoardManager.Instance.CreateCardInSlot(CardLoader.GetCardByName("MoxTriple"), slot);
            }
        }

        public override IEnumerator OnOtherCardDrawn(PlayableCard card)
        {
            // Interaction stays off until the card is back in the hand, so it can't be played
            // mid-animation. The high sort order draws its stats above other cards while it is
            // centred.
            card.SetInteractionEnabled(false);
            ((GBC.RenderPixelStatsLayer)card.StatsLayer).SetSortOrder(1000);
            // The hand height is saved so the return tween can drop the card back to the same y.
            var handY = card.transform.position.y;
            Pixelplacement.Tween.Position(card.transform, new Vector2(0.5f, handY), 0.25f, 0f);
            // This tween is delayed 0.25 s, so it starts when the first one ends. The wait below
            // covers only the first leg.
            Pixelplacement.Tween.Position(card.transform, Vector3.zero, 0.25f, 0.25f, Pixelplacement.Tween.EaseOut);
            yield return new WaitForSeconds(0.25f);

            if (!Magnificus.BrushAnim.Shown)
            {
                Magnificus.BrushAnim.Show();
            }
            yield return new WaitForSeconds(0.5f);

            // Gem cards are announced but left unchanged.
            if (card.Info.HasTrait(Trait.Gem))
            {
                if (!playedPaintGemDialogue)
                {
                    yield return GBC.DialogueHandler.Instance.PlayDialogueEvent("MagnificusBossPaintGem", GBC.TextBox.Style.Magic, speaker: Magnificus.DialogueSpeaker);
                    playedPaintGemDialogue = true;
                }
            }
            else
            {
                // Only cards with abilities are bleached, but every non-Gem card is painted. A
                // vanilla card still gains one ability.
                if (card.Info.Abilities.Count > 0)
                {
                    if (!playedBleachDialogue)
                    {
                        yield return GBC.DialogueHandler.Instance.PlayDialogueEvent("MagnificusBossBleach", GBC.TextBox.Style.Magic, speaker: Magnificus.DialogueSpeaker);
                        playedBleachDialogue = true;
                    }

                    yield return Magnificus.BrushAnim.Bleach();
                    RemoveCardAbilities(card);
                    yield return new WaitForSeconds(0.5f);
                }
                if (!playedPaintDialogue)
                {
                    yield return GBC.DialogueHandler.Instance.PlayDialogueEvent("MagnificusBossPaint", GBC.TextBox.Style.Magic, speaker: Magnificus.DialogueSpeaker);
                    playedPaintDialogue = true;
                }
                yield return Magnificus.BrushAnim.Paint();
                AddNewAbility(card);
                yield return new WaitForSeconds(0.75f);
            }

            Pixelplacement.Tween.Position(card.transform, new Vector2(0f, handY), 0.2f, 0f, Pixelplacement.Tween.EaseIn);
            yield return new WaitForSeconds(0.1f);
            card.SetInteractionEnabled(true);

            // The brush is hidden only outside the draw and setup phases, where no more draws
            // follow at once. During the draw phase, PlayerPostDraw hides it instead.
            if (!TurnManager.Instance.IsPlayerDrawPhase && !TurnManager.Instance.IsSetupPhase)
            {
                Magnificus.BrushAnim.Hide();
            }
        }

        public override bool RespondsToUpkeep(bool playerUpkeep)
        {
            // Fires only on the player's upkeep, and only once the opponent has exactly one life
            // left.
            return playerUpkeep && TurnManager.Instance.Opponent.NumLives == 1;
        }

        public override IEnumerator OnUpkeep(bool playerUpkeep)
        {
            // The sweep runs only if at least one opponent card lacks the Gem trait. Otherwise
            // there is just a short pause.
            if (BoardManager.Instance.GetSlots(false).Exists((x) => x.Card != null && !x.Card.Info.HasTrait(Trait.Gem)))
            {
                yield return BleachAndPaintOpponentCards();
            }
            else
            {
                yield return new WaitForSeconds(0.35f);
            }
        }

        private void RemoveCardAbilities(PlayableCard card)
        {
            AudioController.Instance.PlaySound2D("magnificus_brush_splatter_bleach", volume: 0.5f);
            // Old paint is cleared first, so a card that is repainted carries one painted ability
            // and one overlay, not several.
            RemoveExistingPaintMods(card);

            CardModificationInfo negateMod = new CardModificationInfo();
            // Only DefaultAbilities are negated. A previously painted ability is removed through
            // its temporary mod just above.
            card.Info.DefaultAbilities.ForEach((x) => negateMod.negateAbilities.Add(x));

            // The negation goes into the Mods of a cloned CardInfo that is swapped in with
            // SetInfo. Paint, by contrast, is held as a temporary mod.
            CardInfo clone = card.Info.Clone() as CardInfo;
            clone.Mods.Add(negateMod);
            card.SetInfo(clone);
            card.Anim.LightNegationEffect();
        }

        private void RemoveExistingPaintMods(PlayableCard card)
        {
            List<CardModificationInfo> paintMods = new List<CardModificationInfo>();
            // Matches are collected first and removed after the loop, so the collection isn't
            // changed while it is being enumerated.
            foreach (var mod in card.TemporaryMods)
            {
                if (mod.singletonId == "paint")
                {
                    paintMods.Add(mod);
                }
            }
            paintMods.ForEach((x) => card.RemoveTemporaryMod(x));

            foreach (var transform in GetCardPaintPrefabParent(card).GetComponentsInChildren<Transform>())
            {
                // Overlays spawned by AddNewAbility are instances of prefabs named
                // "Magnificus_<Ability>", so the name test finds and destroys them.
                if (transform.gameObject.name.Contains("Magnificus_"))
                {
                    UnityEngine.Object.Destroy(transform.gameObject);
                }
            }
        }

        private void AddNewAbility(PlayableCard card)
        {
            AudioController.Instance.PlaySound2D("magnificus_brush_splatter_color", volume: 0.5f);

            Ability ability;
            if (card.OpponentCard)
            {
                ability = OPPONENT_ADDITIVE_ABILITIES[UnityEngine.Random.Range(0, OPPONENT_ADDITIVE_ABILITIES.Count)];
            }
            else
            {
                ability = ADDITIVE_ABILITIES[UnityEngine.Random.Range(0, ADDITIVE_ABILITIES.Count)];
            }
            // The "paint" singletonId is the tag RemoveExistingPaintMods uses to find this mod
            // again.
            CardModificationInfo mod = new CardModificationInfo(ability);
            mod.singletonId = "paint";
            card.AddTemporaryMod(mod);

            // For example, Ability.Sharp loads "Prefabs/GBCUI/TextAdditive/Magnificus_Sharp". The
            // instance is parented under the card's elements at local origin.
            GameObject textAdditiveObj = UnityEngine.Object.Instantiate(
                UnityEngine.Resources.Load<GameObject>("Prefabs/GBCUI/TextAdditive/Magnificus_" + ability.ToString()));
            textAdditiveObj.transform.parent = GetCardPaintPrefabParent(card);
            textAdditiveObj.transform.localPosition = Vector3.zero;
            card.Anim.LightNegationEffect();
        }

        private IEnumerator BleachAndPaintOpponentCards()
        {
            // First pass: the bleach sprite sweeps the opponent row. A second pass with the paint
            // sprite follows, so every card is bleached before any is painted.
            Magnificus.BrushAnim.SetSprite(true);
            Magnificus.BrushAnim.ShowNearOpponentSlots();
            yield return new WaitForSeconds(0.35f);

            Magnificus.BrushAnim.MoveAcrossOpponentSlotsThenHide();
            foreach (var slot in BoardManager.Instance.GetSlots(false))
            {
                // A 0.05 s gap per slot lets the effects appear in step with the moving brush. The
                // card condition is checked again per slot.
                yield return new WaitForSeconds(0.05f);
                if (slot.Card != null && !slot.Card.Info.HasTrait(Trait.Gem))
                {
                    RemoveCardAbilities(slot.Card);
                    // Particles appear at the slot's x and just below the brush's current height.
                    Magnificus.BrushAnim.InstantiateParticles(isBleach: true, new Vector2(slot.transform.position.x, Magnificus.BrushAnim.transform.position.y - 0.1f));
                }
            }
            yield return new WaitForSeconds(0.3f);

            Magnificus.BrushAnim.SetSprite(false);
            Magnificus.BrushAnim.ShowNearOpponentSlots();
            yield return new WaitForSeconds(0.25f);

            Magnificus.BrushAnim.MoveAcrossOpponentSlotsThenHide();
            foreach (var slot in BoardManager.Instance.GetSlots(false))
            {
                yield return new WaitForSeconds(0.05f);
                if (slot.Card != null && !slot.Card.Info.HasTrait(Trait.Gem))
                {
                    AddNewAbility(slot.Card);
                    Magnificus.BrushAnim.InstantiateParticles(isBleach: false, new Vector2(slot.transform.position.x, Magnificus.BrushAnim.transform.position.y - 0.1f));
                }
            }
        }

        /// <summary>
        /// Both the overlay creation and the overlay clean-up use this transform, so they stay in
        /// agreement.
        /// </summary>
        private Transform GetCardPaintPrefabParent(PlayableCard card)
        {
            return card.GetComponentInChildren<GBC.PixelCardDisplayer>().CardElements.transform;
        }
    }
}
