/*
 * Drives the pixel P03 finale, which ends through a scripted glitch. On opponent upkeeps, and on
 * player upkeeps once P03 has lost a life, OnUpkeep places a "!CORRUPTED" card if none is on the
 * opponent side. The upkeep after one is placed, or as soon as the corrupted card takes damage,
 * EndSceneSequence glitches the screen and loads the overworld scene. spawnedGlitchCardLastTurn
 * carries the spawn result from one responding upkeep to the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
    public class PixelP03FinaleBattleSequencer : SpecialBattleSequencer
    {
        private GameObject glitchObj;
        private bool spawnedGlitchCardLastTurn;

        private GBC.PixelP03FinaleBossOpponent P03 => TurnManager.Instance.Opponent as GBC.PixelP03FinaleBossOpponent;

        public override EncounterData BuildCustomEncounter(CardBattleNodeData nodeData)
        {
            EncounterData encounter = new EncounterData
            {
                opponentType = Opponent.Type.PixelP03FinaleBoss
            };

            EncounterBlueprintData blueprint = ResourceBank.Get<EncounterBlueprintData>("Data/EncounterBlueprints/Part2/PixelP03_Finale");
            encounter.opponentTurnPlan = EncounterBuilder.BuildOpponentTurnPlan(blueprint, 0);

            return encounter;
        }

        public override bool RespondsToUpkeep(bool playerUpkeep)
        {
            // Every opponent upkeep responds. Player upkeeps respond only after P03.LostLife.
            return !playerUpkeep || P03.LostLife;
        }

        /// <summary>
        /// From this turn number on, the corrupted card is placed even if no preferred slot exists.
        /// </summary>
        private const int FORCE_CARD_TURNS = 3;
        private const string CORRUPTED_CARD_NAME = "!CORRUPTED";

        public override IEnumerator OnUpkeep(bool playerUpkeep)
        {
            bool spawnedGlitchCard = false;
            bool spawningGlitchCard = !BoardManager.Instance.OpponentSlotsCopy.Exists((x) => x.Card != null && x.Card.Info.name == CORRUPTED_CARD_NAME);
            if (spawningGlitchCard)
            {
                // Preferred slot: the first empty opponent slot facing a player card with attack
                // above 0.
                CardSlot slotToSpawn = BoardManager.Instance.OpponentSlotsCopy.Find((x) => x.Card == null && x.opposingSlot.Card != null && x.opposingSlot.Card.Attack > 0);
                if (slotToSpawn != null || TurnManager.Instance.TurnNumber >= FORCE_CARD_TURNS)
                {
                    if (slotToSpawn == null)
                    {
                        // Fallback when forced: the first empty opponent slot.
                        slotToSpawn = BoardManager.Instance.OpponentSlotsCopy.Find((x) => x.Card == null);
                    }

                    AudioController.Instance.PlaySound2D("glitch_card_played", volume: 1f);
                    glitchObj = GameObject.Instantiate(UnityEngine.Resources.Load<GameObject>("Prefabs/GBCCardBattle/CorruptedCard_Glitch"));
                    // The glitch effect starts 3 units above the slot and drops onto it in 0.25 s
                    // while the card is created.
                    glitchObj.transform.position = slotToSpawn.transform.position + Vector3.up * 3;
                    Pixelplacement.Tween.Position(glitchObj.transform, slotToSpawn.transform.position, 0.25f, 0f, Pixelplacement.Tween.EaseOut);
                    yield return BoardManager.Instance.CreateCardInSlot(CardLoader.GetCardByName(CORRUPTED_CARD_NAME), slotToSpawn, 0.1f, false);

                    // Reparenting to the new card's stats layer makes the effect follow that card.
                    glitchObj.transform.parent = slotToSpawn.Card.StatsLayer.transform;
                    glitchObj.transform.localPosition = Vector3.zero;
                    yield return GBC.DialogueHandler.Instance.PlayDialogueEvent("Part2FinaleBattle2", GBC.TextBox.Style.Tech, speaker: P03.DialogueSpeaker, screenPosition: GBC.TextBox.ScreenPosition.OppositeOfPlayer);
                    spawnedGlitchCard = true;
                }
            }

            // Checks the previous responding upkeep's result. A spawn in one upkeep ends the scene
            // in the next one. The flag is then overwritten with this upkeep's result.
            if (this.spawnedGlitchCardLastTurn)
            {
                yield return EndSceneSequence();
            }

            this.spawnedGlitchCardLastTurn = spawnedGlitchCard;
        }

        public override bool RespondsToOtherCardDealtDamage(PlayableCard attacker, int amount, PlayableCard target)
        {
            // Damage dealt by any card to the corrupted card triggers the ending.
            return target.Info.name == CORRUPTED_CARD_NAME;
        }

        public override IEnumerator OnOtherCardDealtDamage(PlayableCard attacker, int amount, PlayableCard target)
        {
            yield return EndSceneSequence();
        }

        private IEnumerator EndSceneSequence()
        {
            AudioController.Instance.StopAllLoops();
            AudioController.Instance.SetLoopAndPlay("glitch_loop");
            // The glitch and shake use float.MaxValue durations, so they last until the scene
            // changes.
            Singleton<GBC.CameraEffects>.Instance.EffectsLayer.GetEffect<ScreenGlitchEffect>().SetIntensity(1f, float.MaxValue);
            Singleton<GBC.CameraEffects>.Instance.Shake(0.01f, float.MaxValue);
            yield return new WaitForSeconds(2f);

            yield return GBC.DialogueHandler.Instance.PlayDialogueEvent("Part2FinaleBattle3", GBC.TextBox.Style.Tech, speaker: P03.DialogueSpeaker, screenPosition: GBC.TextBox.ScreenPosition.OppositeOfPlayer);
            // Pausing is switched off before the scene load.
            PauseMenu.pausingDisabled = true;
            yield return new WaitForSeconds(0.5f);
            SceneLoader.Load(GBC.SaveData.Data.overworldScene);
        }
    }
}
