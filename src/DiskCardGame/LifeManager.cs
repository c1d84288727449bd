/*
 * Tracks damage dealt to each side and the balance between them, and animates changes on a scales
 * object when one is assigned. ShowDamageSequence moves the camera to the scales and waits for the
 * weights to drop before adding the damage to a counter. With no scales, that sequence leaves the
 * counters unchanged. ShowResetSequence and CleanUp clear the scales and zero both counters, while
 * SetNumWeightsImmediate sets both counters and the scales without animation.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
	public class LifeManager : Singleton<LifeManager>
	{
		public const int GOAL_BALANCE = 5;

		[SerializeField]
		private View scalesView = View.Scales;

		[SerializeField]
		private Scales scales;

		public int PlayerDamage { get; set; }

		public int OpponentDamage { get; set; }

		/// <summary>
		/// With opponent damage 7 and player damage 3, Balance is 4 and one more point is needed to
		/// reach 5.
		/// </summary>
		public int DamageUntilPlayerWin => 5 - Balance;

		public int Balance => OpponentDamage - PlayerDamage;

		public Scales3D Scales3D => scales as Scales3D;

		public Scales Scales => scales;

		private void Start()
		{
			Reset();
		}

		public void Reset()
		{
			OpponentDamage = 0;
			PlayerDamage = 0;
		}

		public override void ManagedUpdate()
		{
			// In debug, Ctrl+Shift+C deals one damage to the opponent using one weight.
			if ((ScriptDefines.DEBUG_KEYS_ENABLED || Debug.isDebugBuild) && Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.C))
			{
				StartCoroutine(ShowDamageSequence(1, 1, toPlayer: false));
			}
		}

		public virtual IEnumerator Initialize(bool showScales)
		{
			if (showScales && scales != null)
			{
				scales.SetHidden(hidden: false);
				yield return scales.MoveOnBoard();
			}
		}

		public IEnumerator ShowDamageSequence(int damage, int numWeights, bool toPlayer, float waitAfter = 0.125f, GameObject alternateWeightPrefab = null, float waitBeforeCalcDamage = 0f)
		{
			// For hits above 1, P03 switches to a laser face if it is showing the default face.
			// Otherwise the opponent looks at the scales, when there are scales.
			if (damage > 1 && Singleton<OpponentAnimationController>.Instance != null)
			{
				if (P03AnimationController.Instance != null && P03AnimationController.Instance.CurrentFace == P03AnimationController.Face.Default)
				{
					P03AnimationController.Instance.SwitchToFace((!toPlayer) ? P03AnimationController.Face.Laser1 : P03AnimationController.Face.Laser2, showEffects: false, playSound: true);
				}
				else if (scales != null)
				{
					Singleton<OpponentAnimationController>.Instance.SetLookTarget(scales.transform, Vector3.up * 2f);
				}
			}
			if (scales != null)
			{
				Singleton<ViewManager>.Instance.SwitchToView(scalesView, immediate: false, lockAfter: false);
				yield return new WaitForSeconds(0.1f);
				yield return scales.AddDamage(damage, numWeights, toPlayer, alternateWeightPrefab);
				if (waitBeforeCalcDamage > 0f)
				{
					yield return new WaitForSeconds(waitBeforeCalcDamage);
				}
				if (toPlayer)
				{
					PlayerDamage += damage;
				}
				else
				{
					OpponentDamage += damage;
				}
				yield return new WaitForSeconds(waitAfter);
			}
			// Afterwards an angry or happy P03 face returns to default through a static flicker;
			// otherwise the opponent's look target is cleared.
			if (Singleton<OpponentAnimationController>.Instance != null)
			{
				if (P03AnimationController.Instance != null && (P03AnimationController.Instance.CurrentFace == P03AnimationController.Face.Angry || P03AnimationController.Instance.CurrentFace == P03AnimationController.Face.Happy))
				{
					P03AnimationController.Instance.PlayFaceStatic();
					P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.Default);
				}
				else
				{
					Singleton<OpponentAnimationController>.Instance.ClearLookTarget();
				}
			}
		}

		public IEnumerator ShowResetSequence()
		{
			// Playing cards stays locked for the whole reset, from before the scales clear until
			// after the view returns to the board.
			if (Singleton<PlayerHand>.Instance != null)
			{
				Singleton<PlayerHand>.Instance.PlayingLocked = true;
			}
			if (scales != null)
			{
				Singleton<ViewManager>.Instance.SwitchToView(scalesView, immediate: false, lockAfter: false);
				yield return new WaitForSeconds(0.75f);
				yield return scales.ClearDamage();
			}
			Reset();
			yield return new WaitForSeconds(0.75f);
			Singleton<ViewManager>.Instance.SwitchToView(Singleton<BoardManager>.Instance.DefaultView, immediate: false, lockAfter: false);
			if (Singleton<PlayerHand>.Instance != null)
			{
				Singleton<PlayerHand>.Instance.PlayingLocked = false;
			}
		}

		public void SetNumWeightsImmediate(int playerWeight, int opponentWeight)
		{
			PlayerDamage = playerWeight;
			OpponentDamage = opponentWeight;
			if (scales != null)
			{
				scales.SetNumWeightsImmediate(playerWeight, opponentWeight);
			}
		}

		/// <summary>
		/// Once cleared, the sequences skip the scales, and ShowDamageSequence no longer changes
		/// the damage counts.
		/// </summary>
		public void ClearScalesReference()
		{
			scales = null;
		}

		public virtual IEnumerator CleanUp()
		{
			if (scales != null)
			{
				yield return scales.ClearDamage();
				yield return new WaitForSeconds(0.1f);
				yield return scales.MoveOffBoard();
			}
			PlayerDamage = (OpponentDamage = 0);
		}
	}
}
