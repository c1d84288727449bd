/*
 * Runs the pixel Leshy boss. Leshy "photographs" the first three player cards that die in combat.
 * From these, DrawDeathcard builds a deathcard: the cost comes from the first card, the stats from
 * the second, and the abilities and base portrait from the third, with the cost card's portrait on
 * an overlay. Start loads the deathcard background and overlay prefab. BuildCustomEncounter opens
 * with a Stoat and a Coyote in opponent slots 0 and 3. The part fields fill in a fixed order, and
 * once the third is set, no more photographs are taken.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pixelplacement;

namespace DiskCardGame
{
    public class PixelLeshyBattleSequencer : SpecialBattleSequencer
    {
        /// <summary>
        /// Each of these stays null until a card is photographed for it, or until DrawDeathcard
        /// fills it with a default.
        /// </summary>
        private CardInfo deathcardStatsCard;
        private CardInfo deathcardCostCard;
        private CardInfo deathcardAbilitiesCard;
        /// <summary>
        /// Built on first use and then reused, so later draws get the same mod even if a part field
        /// changes.
        /// </summary>
        private CardModificationInfo deathcardMod;
        /// <summary>
        /// Becomes true only when a third photographed card completes the set. Defaults filled in
        /// by DrawDeathcard don't set it.
        /// </summary>
        public bool DeathcardSetComplete { get; private set; }
        private Sprite deathcardBackground;
        private GameObject deathcardPortraitOverlay;
        private GBC.PixelLeshyBossOpponent Leshy => TurnManager.Instance.Opponent as GBC.PixelLeshyBossOpponent;

        private void Start()
        {
            deathcardBackground = ResourceBank.Get<Sprite>("Art/GBC/Cards/pixel_card_empty_deathcard");
            deathcardPortraitOverlay = ResourceBank.Get<GameObject>("Prefabs/GBCCardBattle/PixelDeathcardOverlay");
        }

        public override EncounterData BuildCustomEncounter(CardBattleNodeData nodeData)
        {
            EncounterData encounter = new EncounterData
            {
                opponentType = Opponent.Type.PixelLeshyBoss
            };

            EncounterBlueprintData blueprint = ResourceBank.Get<EncounterBlueprintData>("Data/EncounterBlueprints/Part2/PixelLeshy_P1");
            encounter.opponentTurnPlan = EncounterBuilder.BuildOpponentTurnPlan(blueprint, 0);

            EncounterData.StartCondition startCondition = new EncounterData.StartCondition();
            startCondition.cardsInOpponentSlots[0] = CardLoader.GetCardByName("Stoat");
            startCondition.cardsInOpponentSlots[3] = CardLoader.GetCardByName("Coyote");
            encounter.startConditions.Add(startCondition);

            return encounter;
        }

        public IEnumerator DrawDeathcard()
        {
            // Missing parts get defaults, so the card can be drawn early. For example, with only
            // the cost card captured, the stats come from Skeleton and the abilities from
            // Squirrel. Setting deathcardAbilitiesCard here also stops further photographs, since
            // RespondsToOtherCardPreDeath requires it to be null.
            if (deathcardStatsCard == null)
            {
                deathcardStatsCard = CardLoader.GetCardByName("Skeleton");
            }
            if (deathcardCostCard == null)
            {
                deathcardCostCard = CardLoader.GetCardByName("Cat");
            }
            if (deathcardAbilitiesCard == null)
            {
                deathcardAbilitiesCard = CardLoader.GetCardByName("Squirrel");
            }
            
            // The callback dresses the spawned card with the deathcard background and the cost
            // card's portrait overlay.
            yield return Singleton<CardSpawner>.Instance.SpawnCardToHand(GetDeathcardData(), null, 0.25f, (PlayableCard c) => ApplyDeathcardAppearance(c, deathcardCostCard.pixelPortrait));
        }

        public override IEnumerator PreHandDraw()
        {
            yield return new WaitForSeconds(0.5f);
            yield return GBC.DialogueHandler.Instance.PlayDialogueEvent("LeshyGBCBossPhase1", GBC.TextBox.Style.Nature, speaker: Leshy.DialogueSpeaker);
        }

        public override bool RespondsToOtherCardPreDeath(CardSlot deathSlot, bool fromCombat, PlayableCard killer)
        {
            // Only combat deaths of player cards count, and only while the abilities part is still
            // missing. Card is checked because its name is read next.
            return fromCombat && deathSlot.IsPlayerSlot && deathSlot.Card != null && deathcardAbilitiesCard == null;
        }

        public override IEnumerator OnOtherCardPreDeath(CardSlot deathSlot, bool fromCombat, PlayableCard killer)
        {
            if (deathcardCostCard == null)
            {
                // The part is reloaded by the dying card's name, so what is stored is that card's
                // loaded data, not the instance's current Info.
                deathcardCostCard = CardLoader.GetCardByName(deathSlot.Card.Info.name);
                // The offset places the camera animation relative to the card and differs for each
                // part.
                yield return PhotographCard(deathSlot.Card, new Vector2(0.15f, 0.2f), "LeshyGBCBossCostCard");
            }
            else if (deathcardStatsCard == null)
            {
                deathcardStatsCard = CardLoader.GetCardByName(deathSlot.Card.Info.name);
                yield return PhotographCard(deathSlot.Card, new Vector2(0f, -0.25f), "LeshyGBCBossStatsCard");
            }
            else if (deathcardAbilitiesCard == null)
            {
                deathcardAbilitiesCard = CardLoader.GetCardByName(deathSlot.Card.Info.name);
                yield return PhotographCard(deathSlot.Card, new Vector2(0f, -0.1f), "LeshyGBCBossAbilitiesCard");
                DeathcardSetComplete = true;
                yield return GBC.DialogueHandler.Instance.PlayDialogueEvent("LeshyGBCBossCompletedCard", GBC.TextBox.Style.Nature, speaker: Leshy.DialogueSpeaker, screenPosition: GBC.TextBox.ScreenPosition.OppositeOfPlayer);
            }
        }

        private IEnumerator PhotographCard(PlayableCard card, Vector2 offset, string dialogueId)
        {
            var cameraAnim = GameObject.Instantiate(ResourceBank.Get<GameObject>("Prefabs/GBCUI/OpponentSpecific/CameraUIAnimation"));
            cameraAnim.transform.position = card.transform.position + (Vector3)offset;
            yield return new WaitForSeconds(0.5f);

            yield return GBC.DialogueHandler.Instance.PlayDialogueEvent(dialogueId, GBC.TextBox.Style.Nature, speaker: Leshy.DialogueSpeaker, screenPosition: GBC.TextBox.ScreenPosition.ForceTop);
            yield return new WaitForSeconds(0.1f);

            // About a 15% chance (value above 0.85) of a quick refocus camera animation with the
            // photo.
            if (UnityEngine.Random.value > 0.85f)
            {
                Singleton<VideoCameraRig>.Instance.PlayCameraAnim("refocus_quick");
            }
    		cameraAnim.GetComponent<Animator>().Play("take_photo");
            AudioController.Instance.PlaySound2D("pixel_camera", MixerGroup.GBCSFX, 0.75f);
    		// This wait gives the take_photo animation time before the death continues.
    		yield return new WaitForSeconds(0.66f);
        }

        private void ApplyDeathcardAppearance(PlayableCard card, Sprite overlayPortrait)
        {
            GameObject overlayObj = GameObject.Instantiate(deathcardPortraitOverlay);
            GBC.PixelCardDisplayer displayer = card.GetComponentInChildren<GBC.PixelCardDisplayer>();

            overlayObj.transform.parent = displayer.CardElements.transform;
            overlayObj.transform.localPosition = Vector2.zero;
            overlayObj.transform.Find("Portrait").GetComponent<SpriteRenderer>().sprite = overlayPortrait;

            // The same deathcard sprite is passed for both background sprites.
            displayer.ReplaceBackgroundSprites(deathcardBackground, deathcardBackground);
        }

        private CardInfo GetDeathcardData()
        {
            CardInfo info = CardLoader.GetCardByName("!DEATHCARD_PIXEL_BASE");
            // The base portrait comes from the abilities card, while the overlay added in
            // DrawDeathcard shows the cost card.
            info.pixelPortrait = this.deathcardAbilitiesCard.pixelPortrait;
            if (deathcardMod == null)
            {
                deathcardMod = GetDeathcardMod();
            }
            info.Mods.Add(deathcardMod);
            return info;
        }

        private CardModificationInfo GetDeathcardMod()
        {
            CardModificationInfo info = new CardModificationInfo();
            // The source cards' stats and costs are added as adjustments on top of the base card.
            // The ability list is copied, so the source card's list isn't shared.
            info.attackAdjustment = deathcardStatsCard.Attack;
            info.healthAdjustment = deathcardStatsCard.Health;
            info.abilities = new List<Ability>(deathcardAbilitiesCard.Abilities);
            info.bloodCostAdjustment = deathcardCostCard.BloodCost;
            info.bonesCostAdjustment = deathcardCostCard.BonesCost;
            info.energyCostAdjustment = deathcardCostCard.EnergyCost;
            return info;
        }
    }
}
