/*
 * Runs a battle where the player must deal 12 damage within 6 opponent turns, instead of tipping
 * the scales. The count of turns left drops at each opponent upkeep, which drives a countdown on
 * P03's face, the alarm pitch and the failure outcome. Damage the player deals is summed and shown
 * through the damage race generator until it reaches the success outcome. The scales stay hidden
 * and ordinary damage does not move them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace DiskCardGame
{
	public class DamageRaceBattleSequencer : SpecialBattleSequencer
	{
		public override bool ShowScalesOnStart => false;

		public override bool PreventDamageAddedToScales => true;

		private int damageDealt;

		private int turnsRemaining = NUM_TURNS_TO_COMPLETE;

		private const int NUM_TURNS_TO_COMPLETE = 6;

		private const int DAMAGE_TO_SUCCEED = 12;

		public override EncounterData BuildCustomEncounter(CardBattleNodeData nodeData)
		{
			EncounterData encounterData = new EncounterData();
			encounterData.opponentType = Opponent.Type.DamageRace;
			EncounterBlueprintData blueprint = ResourceBank.Get<EncounterBlueprintData>("Data/EncounterBlueprints/Part3/DamageRace_1");
			// Plans 10 opponent turns, more than the 6 the race lasts.
			encounterData.opponentTurnPlan = EncounterBuilder.BuildOpponentTurnPlan(blueprint, NUM_TURNS_TO_COMPLETE + 4, removeLockedCards: false);
			if (nodeData.PredefinedStartConditions != null)
			{
				encounterData.startConditions = nodeData.PredefinedStartConditions;
			}
			return encounterData;
		}

		public override IEnumerator OpponentUpkeep()
		{
			turnsRemaining--;
			// Pitch rises 0.1 per elapsed turn: the first upkeep leaves 5 turns, giving 1.1, and
			// the last leaves 0, giving 1.6.
			Singleton<DamageRaceGenerator>.Instance.SetAlarmPitch(1f + 0.1f * (float)(NUM_TURNS_TO_COMPLETE - turnsRemaining));
			Singleton<ViewManager>.Instance.SwitchToView(View.P03Face, false, true);
			GameObject countdownScreen = P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.Countdown);
			TextMeshPro countdownText = countdownScreen.GetComponentInChildren<TextMeshPro>();
			// Shows the old count first, then the decremented one after the twitch, so the screen
			// visibly ticks down.
			countdownText.text = (turnsRemaining + 1).ToString();
			yield return new WaitForSeconds(1f);
			AudioController.Instance.PlaySound3D("p03_cord_unplug", MixerGroup.TableObjectsSFX, P03AnimationController.Instance.transform.position);
			P03AnimationController.Instance.SetHeadTrigger("twitch_right");
			countdownText.text = turnsRemaining.ToString();
			yield return new WaitForSeconds(1f);
			if (!ProgressionData.LearnedMechanic(MechanicsConcept.DamageRaceBattle))
			{
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("DamageRaceTutorial2", TextDisplayer.MessageAdvanceMode.Input);
				ProgressionData.SetMechanicLearned(MechanicsConcept.DamageRaceBattle);
			}
			// Failure is reached at the sixth opponent upkeep, when the count hits zero.
			if (turnsRemaining == 0)
			{
				yield return new WaitForSeconds(1f);
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("DamageRaceFailure");
				Singleton<LifeManager>.Instance.PlayerDamage = 5;
			}
			else
			{
				P03AnimationController.Instance.SwitchToFace(turnsRemaining <= 3 ? P03AnimationController.Face.Anxious : P03AnimationController.Face.Default);
				yield return new WaitForSeconds(0.2f);
				if (turnsRemaining == 3)
				{
					yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("DamageRaceFewTurnsRemain");
				}
			}
		}

		public override IEnumerator DamageAddedToScale(int amount, bool playerIsAttacker)
		{
			if (playerIsAttacker)
			{
				damageDealt += amount;
				bool succeeded = damageDealt >= DAMAGE_TO_SUCCEED;
				// The close-win voice-over is guarded by its story event flag, so it plays once,
				// and only when success comes with two or fewer turns left.
				if (succeeded && turnsRemaining <= 2 && !StoryEventsData.EventCompleted(StoryEvent.LukeVOPart3CloseWin))
				{
					StoryEventsData.SetEventCompleted(StoryEvent.LukeVOPart3CloseWin);
					Singleton<VideoCameraRig>.Instance.VOPlayer.PlayVoiceOver("Come on! Fuck!", "VO_comeonfuck");
					Singleton<VideoCameraRig>.Instance.PlayCameraAnim("refocus_medium");
					yield return new WaitForSeconds(0.25f);
				}
				Singleton<ViewManager>.Instance.SwitchToView(View.Scales, false, false);
				yield return new WaitForSeconds(0.1f);
				// The displayed amount is the part of this hit up to the 12 target: a total before
				// the hit of 10 and a hit of 5 give min(5, 12 - 15 + 5) = 2.
				int illusoryAmount = Mathf.Min(amount, DAMAGE_TO_SUCCEED - damageDealt + amount);
				yield return Singleton<DamageRaceGenerator>.Instance.ShowAddDamage(illusoryAmount, succeeded ? 0.25f : 0.1f);
				yield return new WaitForSeconds(0.1f);
				if (succeeded)
				{
					yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("DamageRaceSuccess");
					Singleton<LifeManager>.Instance.OpponentDamage = 5;
				}
			}
		}
	}
}
