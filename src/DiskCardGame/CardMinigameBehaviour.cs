/*
 * Turns a drawn card into a minigame. The card flips in hand, and the flip's callback sets up the
 * game, switches and locks the view, stops the hand shaking and locks inspection. The coroutine
 * waits until a subclass sets gameCompleted, then restores all of these.
 */
using System.Collections;

namespace DiskCardGame;

public class CardMinigameBehaviour : SpecialCardBehaviour
{
	protected bool gameCompleted;

	public override IEnumerator OnDrawn()
	{
		yield return StartCoroutine(PlayableCard.FlipInHand(delegate
		{
			StartMinigame();
		}));
		yield return new UnityEngine.WaitUntil(() => gameCompleted);
		ExitMinigame();
	}

	protected virtual void SetupMinigame()
	{
	}

	private void StartMinigame()
	{
		SetupMinigame();
		Singleton<ViewManager>.Instance.SwitchToView(View.MinigameCard, immediate: false, lockAfter: true);
		(Singleton<PlayerHand>.Instance as PlayerHand3D).SetHandShaking(shaking: false);
		Singleton<PlayerHand>.Instance.InspectingLocked = true;
	}

	private void ExitMinigame()
	{
		// The lock is cleared first because StartMinigame locked the view.
		Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
		Singleton<ViewManager>.Instance.SwitchToView(View.Default, immediate: false, lockAfter: false);
		(Singleton<PlayerHand>.Instance as PlayerHand3D).SetHandShaking(shaking: true);
		Singleton<PlayerHand>.Instance.InspectingLocked = false;
	}
}
