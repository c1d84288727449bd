/*
 * Saves and restores one snapshot of game state. TakeSnapshot records the board, the scales damage
 * or the item list, depending on the subject, and grabs a camera image at the end of the frame. A
 * new snapshot replaces the old one. RevertToCurrentSnapshot restores whichever part was recorded.
 * For the board, it destroys every card and re-creates the saved ones slot by slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public class PhotographerSnapshotManager : ManagedBehaviour
{
	private class Snapshot
	{
		public SnapshotSubject subject;

		public BoardState boardState;

		public List<string> availableItems;

		public Texture2D texture;

		public Snapshot(SnapshotSubject subject)
		{
			this.subject = subject;
			switch (subject)
			{
			case SnapshotSubject.Board:
			case SnapshotSubject.Scales:
				// Scales snapshots also capture the whole board state, because the damage values
				// are read from BoardState.
				boardState = BoardState.GenerateFromCurrentBoard();
				break;
			case SnapshotSubject.Items:
				// Copied so that later item changes do not alter the snapshot.
				availableItems = new List<string>(Singleton<ItemsManager>.Instance.SaveDataItemsList);
				break;
			}
		}
	}

	public enum SnapshotSubject
	{
		Board,
		Scales,
		Items
	}

	private RenderTexture renderTexture;

	private Snapshot currentSnapshot;

	public bool HasSnapshot => currentSnapshot != null;

	public Texture2D SnapshotTexture
	{
		get
		{
			if (currentSnapshot != null)
			{
				return currentSnapshot.texture;
			}
			return null;
		}
	}

	private void Start()
	{
		renderTexture = ResourceBank.Get<RenderTexture>("Art/RenderTexture/PhotographerScreenshot");
	}

	public void TakeSnapshot(SnapshotSubject subject)
	{
		currentSnapshot = new Snapshot(subject);
		StartCoroutine(CaptureSnapshotTexture(currentSnapshot));
	}

	public void RevertToCurrentSnapshot()
	{
		if (currentSnapshot != null)
		{
			switch (currentSnapshot.subject)
			{
			case SnapshotSubject.Board:
				RevertToBoardSnapshot(currentSnapshot);
				break;
			case SnapshotSubject.Scales:
				RevertToScalesSnapshot(currentSnapshot);
				break;
			case SnapshotSubject.Items:
				RevertToItemsSnapshot(currentSnapshot);
				break;
			}
		}
	}

	public void ClearSnapshot()
	{
		currentSnapshot = null;
	}

	private void RevertToScalesSnapshot(Snapshot snapshot)
	{
		// Only the two damage counts are applied, and the saved cards are ignored.
		Singleton<LifeManager>.Instance.SetNumWeightsImmediate(snapshot.boardState.playerDamage, snapshot.boardState.opponentDamage);
	}

	private void RevertToItemsSnapshot(Snapshot snapshot)
	{
		// The live list is cleared and refilled in place rather than replaced, then the item
		// display is updated.
		Singleton<ItemsManager>.Instance.SaveDataItemsList.Clear();
		snapshot.availableItems.ForEach(delegate(string x)
		{
			Singleton<ItemsManager>.Instance.SaveDataItemsList.Add(x);
		});
		Singleton<ItemsManager>.Instance.UpdateItems(true);
	}

	private void RevertToBoardSnapshot(Snapshot snapshot)
	{
		foreach (CardSlot slot in Singleton<BoardManager>.Instance.AllSlots)
		{
			if (slot.Card != null)
			{
				PlayableCard card = slot.Card;
				slot.Card.UnassignFromSlot();
				Object.Destroy(card.gameObject);
			}
		}
		ApplySlotStates(snapshot.boardState.playerSlots, Singleton<BoardManager>.Instance.PlayerSlotsCopy);
		ApplySlotStates(snapshot.boardState.opponentSlots, Singleton<BoardManager>.Instance.OpponentSlotsCopy);
	}

	private void ApplySlotStates(List<BoardState.SlotState> slotStates, List<CardSlot> actualSlots)
	{
		// Saved slots and actual slots are paired by index, and empty saved slots are skipped.
		for (int i = 0; i < slotStates.Count; i++)
		{
			if (slotStates[i].card != null)
			{
				// Each card is created in its own coroutine, so all slots fill in parallel and the
				// revert returns before they finish.
				StartCoroutine(ApplySlotState(slotStates[i], actualSlots[i]));
			}
		}
	}

	private IEnumerator ApplySlotState(BoardState.SlotState slotState, CardSlot slot)
	{
		yield return Singleton<BoardManager>.Instance.CreateCardInSlot(slotState.card.info, slot, 0f, false);
		PlayableCard card = slot.Card;
		((DiskCardAnimationController)card.Anim).Expand(immediate: true);
		// Temporary mods and status are copied from the saved card, then the stats and gems are
		// refreshed.
		card.TemporaryMods = new List<CardModificationInfo>(slotState.card.temporaryMods);
		card.Status = new PlayableCardStatus(slotState.card.status);
		card.OnStatsChanged();
		Singleton<ResourcesManager>.Instance.ForceGemsUpdate();
	}

	private IEnumerator CaptureSnapshotTexture(Snapshot snapshot)
	{
		Camera snapshotCamera = Singleton<CameraEffects>.Instance.GetComponent<Camera>();
		// The camera renders into the shared render texture for one frame, then is pointed back at
		// the screen.
		snapshotCamera.targetTexture = renderTexture;
		yield return new WaitForEndOfFrame();
		snapshot.texture = RenderTextureSnapshotter.CopyRenderTexture(renderTexture, FilterMode.Bilinear);
		snapshotCamera.targetTexture = null;
	}
}
