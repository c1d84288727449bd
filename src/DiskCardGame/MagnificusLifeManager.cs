/*
 * Keeps a life total of 400 for each side of the wizard duel and shows both on 3D counters. Awake
 * sets the counters to the starting value and hides them. Initialize reveals them with a drop-in
 * and shake, then plays the intro dialogue. ShowLifeLoss then lowers one total a point at a time
 * and updates that counter after each step.
 */
using System.Collections;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame;

public class MagnificusLifeManager : LifeManager
{
	[SerializeField]
	private LifeTotalCounter3D playerLifeCounter;

	[SerializeField]
	private LifeTotalCounter3D opponentLifeCounter;

	private const int STARTING_TOTAL = 400;

	/// <summary>
	/// Starts at STARTING_TOTAL and is lowered only by ShowLifeLoss, which does not clamp it at
	/// zero.
	/// </summary>
	private int playerLife = 400;

	private int opponentLife = 400;

	/// <summary>
	/// Casts the shared LifeManager singleton; the result is null if the active manager is another
	/// subclass.
	/// </summary>
	public static MagnificusLifeManager Instance => Singleton<LifeManager>.Instance as MagnificusLifeManager;

	public LifeTotalCounter3D PlayerCounter => playerLifeCounter;

	public LifeTotalCounter3D OpponentCounter => opponentLifeCounter;

	public int PlayerLife => playerLife;

	public int OpponentLife => opponentLife;

	private void Awake()
	{
		// Sets the starting values without animation before the counters are hidden.
		playerLifeCounter.ShowValue(playerLife, immediate: true);
		opponentLifeCounter.ShowValue(opponentLife, immediate: true);
		playerLifeCounter.gameObject.SetActive(value: false);
		opponentLifeCounter.gameObject.SetActive(value: false);
	}

	public override IEnumerator Initialize(bool showScales)
	{
		Singleton<ViewManager>.Instance.SwitchToView(View.Default, immediate: false, lockAfter: true);
		yield return new WaitForSeconds(0.2f);
		playerLifeCounter.gameObject.SetActive(value: true);
		opponentLifeCounter.gameObject.SetActive(value: true);
		Vector3 position = base.transform.position;
		// Lifts the manager 30 units and tweens it back to its stored position over 5 s, so the
		// counters drop into place while shaking.
		base.transform.position += Vector3.up * 30f;
		Tween.Position(base.transform, position, 5f, 0f, Tween.EaseOutStrong);
		Tween.Shake(playerLifeCounter.transform, playerLifeCounter.transform.localPosition, Vector3.one * 0.05f, 5f, 0f);
		Tween.Shake(opponentLifeCounter.transform, opponentLifeCounter.transform.localPosition, Vector3.one * 0.05f, 5f, 0f);
		yield return new WaitForSeconds(3.5f);
		// The dialogue runs as a separate coroutine. After 5 s it is cut off with Interrupt,
		// whether it has finished or not.
		StartCoroutine(Singleton<TextDisplayer>.Instance.PlayDialogueEvent("FinaleMagnificusIntro3"));
		Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
		yield return new WaitForSeconds(5f);
		Singleton<TextDisplayer>.Instance.Interrupt();
	}

	public IEnumerator ShowLifeLoss(bool player, int amount)
	{
		Singleton<ViewManager>.Instance.SwitchToView(View.Default, immediate: false, lockAfter: false);
		yield return new WaitForSeconds(0.3f);
		// Removes one point every 0.15 s, so a loss of 10 takes 1.5 s plus the 0.3 s waits before
		// and after. A zero or negative amount skips the loop.
		while (amount > 0)
		{
			if (player)
			{
				playerLife--;
			}
			else
			{
				opponentLife--;
			}
			(player ? playerLifeCounter : opponentLifeCounter).ShowValue(player ? playerLife : opponentLife);
			amount--;
			yield return new WaitForSeconds(0.15f);
		}
		yield return new WaitForSeconds(0.3f);
	}
}
