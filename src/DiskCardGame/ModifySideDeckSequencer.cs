/*
 * Runs the side-deck upgrade event as one coroutine. It brings in the disk drive and vessel robot
 * and feeds eight vessel cards into the drive. It then lets the player pick an ability, or grants
 * the conduit ability outright when the node asks for it. It records that ability in Part3SaveData
 * and ejects the cards before returning to the map. Control waits on two flags set by
 * EmptyVesselBot callbacks: pluggedIn from Enter and selectedAbility from InitializeInterface.
 * CreateAndInsertCard and EjectCard run as overlapping coroutines linked by insertedCards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
	public class ModifySideDeckSequencer : ManagedBehaviour
	{
		public IEnumerator ModifySideDeckSequence(ModifySideDeckNodeData nodeData)
		{
			this.diskDrive.gameObject.SetActive(false);
			yield return new WaitForSeconds(0.1f);
			this.diskDrive.Enter();
			yield return new WaitForSeconds(0.1f);
			Singleton<TableRuleBook>.Instance.SetOnBoard(true, false);
			// Spawns an eight-card pile; the draw loop below empties it, so exactly eight vessel
			// cards are inserted.
			yield return this.deckPile.SpawnCards(8, 0.5f);
			yield return new WaitForSeconds(0.25f);
			bool pluggedIn = false;
			this.emptyVessel.Enter(delegate
			{
				pluggedIn = true;
			});
			// Waits until the robot runs the callback given to Enter, which happens when its
			// OnPluggedInKeyframe is called.
			yield return new WaitUntil(() => pluggedIn);
			this.diskDrive.JostlePlugged();
			AudioController.Instance.PlaySound3D("factory_chest_open", MixerGroup.TableObjectsSFX, this.emptyVessel.transform.position, 1f, 0f, null, null, null, null, false);
			yield return new WaitForSeconds(1.25f);
			if (nodeData.addConduitAbility)
			{
				AudioController.Instance.PlaySound2D("holomap_node_selected", MixerGroup.TableObjectsSFX, 1f, 0f, null, null, null, null, false);
				this.emptyVessel.ShowSpecificAbility(Ability.ConduitNull);
				yield return new WaitForSeconds(0.5f);
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("ModifySideDeckConduit1", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
			}
			else if (!ProgressionData.LearnedMechanic(MechanicsConcept.Part3ModifySideDeck))
			{
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TutorialModifySideDeck1", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
			}
			// Alternates slots starting with the top: cards 1, 3, 5 and 7 go top, and 2, 4, 6 and
			// 8 go bottom. Each insertion runs as its own coroutine, so cards are in flight
			// together, started 0.4 s apart.
			bool insertIntoTopSlot = false;
			while (this.deckPile.NumCards > 0)
			{
				this.deckPile.Draw();
				yield return new WaitForSeconds(0.4f);
				insertIntoTopSlot = !insertIntoTopSlot;
				base.StartCoroutine(this.CreateAndInsertCard(insertIntoTopSlot));
			}
			yield return new WaitForSeconds(0.4f);
			Ability selectedAbility = Ability.None;
			if (nodeData.addConduitAbility)
			{
				// With the conduit node the ability is fixed and no choice interface is opened.
				selectedAbility = Ability.ConduitNull;
			}
			else
			{
				Singleton<ViewManager>.Instance.SwitchToView(View.EmptyVessel, false, true);
				yield return new WaitForSeconds(0.1f);
				// Offers the first 2 + bosses-defeated abilities, capped at the list's six. With
				// no bosses beaten, Reach and DeathShield are offered; with three beaten, the
				// first five. Abilities already in the side deck are then removed.
				List<Ability> abilityChoices = new List<Ability>(this.VESSEL_ABILITY_CHOICES.GetRange(0, Mathf.Min(this.VESSEL_ABILITY_CHOICES.Count, 2 + Part3SaveData.GetNumBossesDefeated())));
				abilityChoices.RemoveAll((Ability x) => Part3SaveData.Data.sideDeckAbilities.Contains(x));
				// Ability.None marks "not chosen yet"; the callback replaces it and releases the
				// WaitUntil below.
				this.emptyVessel.InitializeInterface(abilityChoices, delegate(Ability a)
				{
					selectedAbility = a;
				});
				if (!ProgressionData.LearnedMechanic(MechanicsConcept.Part3ModifySideDeck))
				{
					yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TutorialModifySideDeck2", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
				}
				yield return new WaitUntil(() => selectedAbility != Ability.None);
			}
			Singleton<RuleBookController>.Instance.SetShown(false, true);
			// Stored on both paths, so the chosen ability is always appended to sideDeckAbilities.
			Part3SaveData.Data.sideDeckAbilities.Add(selectedAbility);
			yield return new WaitForSeconds(0.3f);
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, true);
			yield return new WaitForSeconds(0.3f);
			this.emptyVessel.HideInterface();
			yield return new WaitForSeconds(0.25f);
			this.diskDrive.JostlePlugged();
			yield return new WaitForSeconds(0.5f);
			if (nodeData.addConduitAbility)
			{
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("ModifySideDeckConduit2", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
			}
			else if (!ProgressionData.LearnedMechanic(MechanicsConcept.Part3ModifySideDeck))
			{
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TutorialModifySideDeck3", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, new string[]
				{
					Localization.Translate(AbilitiesUtil.GetInfo(selectedAbility).rulebookName)
				}, null);
			}
			// Set on every run, conduit runs included, so the tutorial dialogue only plays before
			// the first completed visit.
			ProgressionData.SetMechanicLearned(MechanicsConcept.Part3ModifySideDeck);
			insertIntoTopSlot = false;
			// insertedCards keeps the order in which insertions started, and the slot toggle
			// restarts at top, so each card is ejected from the slot it went into; ejections start
			// 0.05 s apart.
			foreach (SelectableCard card in this.insertedCards)
			{
				insertIntoTopSlot = !insertIntoTopSlot;
				base.StartCoroutine(this.EjectCard(insertIntoTopSlot, card));
				yield return new WaitForSeconds(0.05f);
			}
			// Cleared so a later run of the sequence starts with an empty list.
			this.insertedCards.Clear();
			this.diskDrive.JostleUnplugged();
			this.emptyVessel.Exit();
			yield return new WaitForSeconds(1f);
			yield return new WaitForSeconds(0.1f);
			this.diskDrive.Exit();
			yield return this.deckPile.DestroyCards(0.5f);
			yield return new WaitForSeconds(0.1f);
			// Without a GameFlowManager the sequence just ends without changing game state.
			if (Singleton<GameFlowManager>.Instance != null)
			{
				Singleton<GameFlowManager>.Instance.TransitionToGameState(GameState.Map, null);
			}
			yield break;
		}

		/// <summary>
		/// Builds one vessel card at the spawn marker and shows it enlarged at the top or bottom
		/// view marker for 0.2 s. It then shrinks the card and hands it to the drive. The card is
		/// added to insertedCards before the first yield, so list order matches call order.
		/// </summary>
		private IEnumerator CreateAndInsertCard(bool topSlot)
		{
			GameObject cardObj = UnityEngine.Object.Instantiate<GameObject>(this.selectableCardPrefab);
			cardObj.transform.SetParent(base.transform);
			cardObj.transform.position = this.spawnCardMarker.position;
			cardObj.transform.eulerAngles = new Vector3(100f, 180f, 180f);
			SelectableCard card = cardObj.GetComponent<SelectableCard>();
			card.SetInfo(Part3CardDrawPiles.GetAnyVessel());
			card.SetInteractionEnabled(false);
			card.SetEnabled(false);
			DiskCardAnimationController diskCardAnim = card.Anim as DiskCardAnimationController;
			diskCardAnim.Expand(true);
			this.insertedCards.Add(card);
			Tween.Position(card.transform, topSlot ? this.topViewMarker.position : this.bottomViewMarker.position, 0.1f, 0f, Tween.EaseOut, Tween.LoopType.None, null, null, true);
			yield return new WaitForSeconds(0.2f);
			diskCardAnim.Contract();
			yield return new WaitForSeconds(0.05f);
			yield return this.diskDrive.InsertCard(card, new Vector3(90f, 180f, 180f), topSlot, true, 0.5f);
			yield break;
		}

		private IEnumerator EjectCard(bool topSlot, SelectableCard card)
		{
			yield return this.diskDrive.EjectCard(card, topSlot, 0.35f);
			// After the drive ejects it, the card slides 7 units back over 0.15 s and is destroyed
			// when that tween completes.
			Tween.Position(card.transform, card.transform.position + Vector3.back * 7f, 0.15f, 0f, Tween.EaseOut, Tween.LoopType.None, null, delegate()
			{
				UnityEngine.Object.Destroy(card.gameObject);
			}, true);
			yield break;
		}

		[SerializeField]
		private GameObject selectableCardPrefab;

		[SerializeField]
		private DiskDrive diskDrive;

		[SerializeField]
		private EmptyVesselBot emptyVessel;

		[SerializeField]
		private CardPile deckPile;

		[SerializeField]
		private Transform topViewMarker;

		[SerializeField]
		private Transform bottomViewMarker;

		[SerializeField]
		private Transform spawnCardMarker;

		private List<SelectableCard> insertedCards = new List<SelectableCard>();

		/// <summary>
		/// Ordered pool of offered abilities; the boss count decides how long a prefix of it is
		/// available.
		/// </summary>
		private List<Ability> VESSEL_ABILITY_CHOICES = new List<Ability>
		{
			Ability.Reach,
			Ability.DeathShield,
			Ability.Sharp,
			Ability.GainBattery,
			Ability.Sentry,
			Ability.TriStrike
		};
	}
}
