/*
 * Keeps a stack of card-back objects as children of the pile, places them at rising heights, and
 * animates them arriving, leaving, being drawn off the top and having outside cards flown onto it.
 * The shared state is the `cards` list, whose order matches stacking height, so the last entry is
 * the top card; spawning, creating, drawing and destroying all add to or remove from it.
 * SpawnCards and DestroyCards wait on DoingCardOperation and then set it, so their card loops take
 * turns. Hovering bends the top card's corner and may lift an optional figurine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using Pixelplacement;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

namespace DiskCardGame
{
	public class CardPile : MainInputInteractable
	{
		public override CursorType CursorType
		{
			get
			{
				if (!ClickEventAssigned)
				{
					return base.CursorType;
				}
				// The pickup cursor is shown only once a CursorSelectEnded handler is attached.
				CursorType cursorType = CursorType.Pickup;
				return cursorType;
			}
		}

		public Vector3 TopCardPosition
		{
			get
			{
				// Card i rests at i * cardYSpacing, so this is the empty slot just above the
				// current top card; for example, 5 cards with spacing 0.01 give 0.05 above the
				// pile origin.
				return transform.position + Vector3.up * (float)cards.Count * cardYSpacing;
			}
		}

		public int NumCards
		{
			get
			{
				return cards.Count;
			}
		}

		/// <summary>
		/// Read only in OnCursorEnter, where it decides whether the figurine lifts on hover.
		/// </summary>
		public bool CanDrawFromPile { private get; set; }
		public GameObject CardBackPrefab { set { cardbackPrefab = value; } }

		private bool ClickEventAssigned
		{
			get
			{
				return CursorSelectEnded != null;
			}
		}

		private Transform TopCard
		{
			get
			{
				Transform result;
				// An empty pile yields null, which makes SetTopCardCornerBent do nothing.
				if (cards.Count <= 0)
				{
					result = null;
				}
				else
				{
					result = cards[cards.Count - 1];
				}
				return result;
			}
		}

		public bool DoingCardOperation { get; private set; }


		private void Start()
		{
			// Input stays disabled until SpawnCards finishes. The figurine's authored local
			// position is saved because the hover and show tweens are measured from it.
			SetEnabled(false);
			if (figurine != null)
			{
				defaultFigurinePos = figurine.transform.localPosition;
				SetFigurineShown(false, true);
			}
		}

		public IEnumerator SpawnCards(int numCards, float waitTimeModifier = 1f)
		{
			yield return new WaitUntil(() => !DoingCardOperation);
			DoingCardOperation = true;
			// The whole stagger lasts about 0.45 s; for example, 10 cards with modifier 1 give
			// 0.045 s between cards.
			float pauseTime = GetPauseBetweenCardTime(numCards) * waitTimeModifier;
			int originalCardCount = cards.Count;
			// Indices continue from the current count, so new cards stack above any cards already
			// in the pile.
			for (int i = originalCardCount; i < originalCardCount + numCards; i++)
			{
				GameObject card = CreateCard();
				card.GetComponent<Animator>().Play("fly_on");
				Vector3 eulers = GetRandomCardEulers(cardRotationVariance);
				// The card starts tilted to 30° on x and settles to the flat 90° from
				// GetRandomCardEulers over 0.25 s.
				card.transform.localRotation = Quaternion.Euler(30f, eulers.y, eulers.z);
				Tween.LocalRotation(card.transform, eulers, 0.25f, 0f, Tween.EaseOut, Tween.LoopType.None, null, null, true);
				Vector3 cardRestPos = new Vector3(0f, (float)i * cardYSpacing, 0f);
				// The card starts displaced by spawnPositionOffset and slides down to its rest
				// slot, playing the tap sound when it lands.
				card.transform.localPosition = cardRestPos + spawnPositionOffset;
				Tween.LocalPosition(card.transform, cardRestPos, SPAWN_TWEEN_LENGTH, 0f, Tween.EaseOut, Tween.LoopType.None, null, delegate()
				{
					tapSoundEvent.Play(transform);
				}, true);

				yield return new WaitForSeconds(pauseTime);
				shadow.SetActive(true);
			}
			SetFigurineShown(true, false);
			// This wait brings the total time since the last card started up to
			// SPAWN_TWEEN_LENGTH, so its tween has finished before input is enabled; for example,
			// with pauseTime 0.045 it waits 0.255 s.
			yield return new WaitForSeconds(SPAWN_TWEEN_LENGTH - pauseTime);
			SetEnabled(true);
			DoingCardOperation = false;
		}

		/// <summary>
		/// Places cards instantly with no animation. It ignores DoingCardOperation and does not
		/// enable input, show the shadow or show the figurine.
		/// </summary>
		public void CreateCards(int numCards, float rotationVariance = 15f)
		{
			int originalCardCount = cards.Count;
			for (int i = originalCardCount; i < originalCardCount + numCards; i++)
			{
				GameObject card = CreateCard();
				card.transform.localPosition = new Vector3(0f, (float)i * cardYSpacing, 0f);
				card.transform.localEulerAngles = GetRandomCardEulers(rotationVariance);
			}
		}

		public void DestroyCardsImmediate()
		{
			// Destroys everything at once and empties the list, but leaves the shadow and figurine
			// as they are.
			SetEnabled(false);
			cards.ForEach(delegate(Transform x)
			{
				UnityEngine.Object.Destroy(x.gameObject);
			});
			cards.Clear();
		}

		public IEnumerator DestroyCards(float waitTimeModifier = 0.5f)
		{
			// Uses the default fly-away offset and a 30° tilt.
			yield return this.DestroyCards(DEFAULT_DESTROY_OFFSET, 30f, waitTimeModifier);
			yield break;
		}


		public IEnumerator DestroyCards(Vector3 tweenOffset, float rotationOffset, float waitTimeModifier)
		{
			yield return new WaitUntil(() => !DoingCardOperation);
			foreach (Coroutine coroutine in this.replenishCoroutines)
			{
				if (coroutine != null)
				{
					base.StopCoroutine(coroutine);
				}
			}
			this.replenishCoroutines.Clear();
			DoingCardOperation = true;
			SetEnabled(false);
			// The stagger is based on the count before removal; for example, 9 cards with modifier
			// 0.5 give 0.025 s.
			float pauseTime = GetPauseBetweenCardTime(cards.Count) * waitTimeModifier;
			// The reversal makes the top card leave first. The list is cleared at the end, so the
			// reversed order never lasts.
			cards.Reverse();
			using (List<Transform>.Enumerator enumerator = cards.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Transform card = enumerator.Current;
					Vector3 euler = new Vector3(rotationOffset, card.transform.localRotation.eulerAngles.y, card.transform.localRotation.eulerAngles.z);
					Tween.LocalRotation(card, euler, 0.3f * waitTimeModifier, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
					Vector3 pos = card.transform.position + tweenOffset;
					// Each card is destroyed only when its tween completes. Until the Clear below,
					// the list still holds these references.
					Tween.Position(card, pos, 0.3f * waitTimeModifier, 0f, Tween.EaseIn, Tween.LoopType.None, null, delegate()
					{
						UnityEngine.Object.Destroy(card.gameObject);
					}, true);
					this.tapSoundEvent.Play(this.transform);
					// After the reversal the last index holds the original bottom card, so the
					// shadow disappears as that card leaves.
					if (cards.IndexOf(card) == cards.Count - 1)
					{
						shadow.SetActive(false);
					}
					yield return new WaitForSeconds(pauseTime);
				}
			}
			SetFigurineShown(false, false);
			cards.Clear();
			DoingCardOperation = false;
			yield break;
		}

		public static float GetPauseBetweenCardTime(int numCards)
		{
			return 0.45f / (float)numCards;
		}

		/// <summary>
		/// Three position tweens are chained by delay: a 0.15 s rise, a 0.3 s move to just above
		/// the top slot starting at 0.15 + midAirPause, and a 0.15 s drop starting at 0.45 +
		/// midAirPause. The target is read when the call is made. The card is not added to `cards`;
		/// the caller must call AddToPile for that.
		/// </summary>
		public void MoveCardToPile(Card card, bool flipFaceDown, float midAirPause = 0f, float moveElevation = 0.7f)
		{
			if (flipFaceDown)
			{
				card.SetFaceDown(true, false);
			}
			Tween.Position(card.transform, card.transform.position + Vector3.up * moveElevation, 0.15f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
			Tween.Position(card.transform, TopCardPosition + Vector3.up * 0.25f, 0.3f, 0.15f + midAirPause, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
			Tween.Position(card.transform, this.TopCardPosition, 0.15f, 0.45000002f + midAirPause, Tween.EaseInOut, Tween.LoopType.None, null, delegate()
			{
				card.Anim.PlayRiffleSound();
				if (!string.IsNullOrEmpty(this.moveCardToPileAnim))
				{
					card.Anim.Play(this.moveCardToPileAnim, 0f);
				}
			}, true);
		}

		/// <summary>
		/// Appends the transform as the new top card without reparenting or repositioning it.
		/// </summary>
		public void AddToPile(Transform card)
		{
			this.cards.Add(card);
			TryUpdateColliderSize();
		}

		/// <summary>
		/// Does nothing on an empty pile and does not check CanDrawFromPile. The destroy is delayed
		/// by 2 s so the 0.5 s fly-off tween can play.
		/// </summary>
		public void Draw()
		{
			if (cards.Count > 0)
			{
				Transform topCard = cards[cards.Count - 1];
				Tween.Position(topCard, topCard.transform.position + this.drawCardFlyOffDirection, 0.5f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
				Tween.Rotation(topCard, this.drawCardFlyOffRotation, 0.5f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
				cards.Remove(topCard);
				TryUpdateColliderSize();
				UnityEngine.Object.Destroy(topCard.gameObject, 2f);
				if (cards.Count == 0)
				{
					shadow.SetActive(false);
				}
				drawSoundEvent.Play(this.transform);

			}
		}

		private void SetFigurineHovering(bool hovering)
		{
			if (figurine != null)
			{
				float figurineYPos = defaultFigurinePos.y + (hovering ? 0.075f : 0f);
				Vector3 pos = new Vector3(defaultFigurinePos.x, figurineYPos, defaultFigurinePos.z);
				Tween.LocalPosition(figurine.transform, pos, 0.1f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
				if (figurineAnim != null)
				{
					figurineAnim.SetBool("hovering", hovering);
				}
			}
		}

		private void SetFigurineShown(bool shown, bool immediate = false)
		{
			if (figurine != null)
			{
				// The figurine is activated first so its tween is visible. Hiding moves it to
				// local y 5 and deactivates it when the tween completes; an immediate call uses a
				// zero-length tween.
				figurine.SetActive(true);
				float figurineYPos = shown ? defaultFigurinePos.y : 5f;
				Vector3 pos = new Vector3(defaultFigurinePos.x, figurineYPos, defaultFigurinePos.z);
				Tween.LocalPosition(figurine.transform, pos, immediate ? 0f : 0.2f, 0f, shown ? Tween.EaseBounce : null, Tween.LoopType.None, null, delegate()
				{
					figurine.SetActive(shown);
				}, true);
			}
		}

		protected override void OnCursorEnter()
		{
			SetTopCardCornerBent(true);
			SetFigurineHovering(CanDrawFromPile && ClickEventAssigned && cards.Count > 0);
		}

		protected override void OnCursorExit()
		{
			SetTopCardCornerBent(false);
			SetFigurineHovering(false);
		}


		private void SetTopCardCornerBent(bool bent)
		{
			// The corner bends only during the player's draw phase.
			if (Singleton<TurnManager>.Instance != null && Singleton<TurnManager>.Instance.IsPlayerDrawPhase && TopCard != null)
			{
				TopCard.GetComponent<Animator>().SetBool("bend_corner", bent);
				if (bent)
				{
					this.drawSoundEvent.Play(this.transform);
				}
			}
		}

		private GameObject CreateCard()
		{
			GameObject cardbackInstance = UnityEngine.Object.Instantiate<GameObject>(cardbackPrefab);
			// The card is parented before it is returned, so the local positions that callers set
			// are relative to the pile.
			cardbackInstance.transform.SetParent(transform);
			AddToPile(cardbackInstance.transform);
			return cardbackInstance;
		}

		private Vector3 GetRandomCardEulers(float variance)
		{
			// An x of 90 lays the card flat, and z is spread evenly around zero; a variance of 15
			// gives a tilt between -7.5° and 7.5°.
			return new Vector3(90f, 0f, -(variance / 2f) + UnityEngine.Random.value * variance);
		}

		private void TryUpdateColliderSize()
		{
			if (variableColliderSize && drawCollider != null && drawCollider.gameObject.activeInHierarchy)
			{
				// For example, colliderHeightPerCard 0.02 with 30 cards gives 0.61; heights are
				// capped at 1.25. Centering at half the height keeps the collider's bottom at
				// local y 0.
				float height = Mathf.Min(0.01f + (float)NumCards * colliderHeightPerCard, CardPile.MAX_COLLIDER_HEIGHT);
				float yPos = height / 2f;
				drawCollider.center = new Vector3(drawCollider.center.x, yPos, drawCollider.center.z);
				drawCollider.size = new Vector3(drawCollider.size.x, height, drawCollider.size.z);
			}
		}


		[SerializeField]
		private AudioKeyframeEvents.KeyframeEvent drawSoundEvent;

		[SerializeField]
		private AudioKeyframeEvents.KeyframeEvent tapSoundEvent;

		[SerializeField]
		private GameObject cardbackPrefab;

		[SerializeField]
		private float cardYSpacing = 0.01f;

		[SerializeField]
		private Vector3 spawnPositionOffset = new Vector3(0f, 3f, -4f);

		[SerializeField]
		private Vector3 drawCardFlyOffDirection = new Vector3(0f, 1f, -5f);

		[SerializeField]
		private Vector3 drawCardFlyOffRotation = new Vector3(-180f, 180f, 0f);

		[SerializeField]
		private string moveCardToPileAnim;

		[SerializeField]
		private GameObject shadow;

		[SerializeField]
		private GameObject figurine;

		[SerializeField]
		private Animator figurineAnim;

		private Vector3 defaultFigurinePos;


		/// <summary>
		/// Card-back transforms from bottom to top; the last entry is the top card.
		/// </summary>
		private List<Transform> cards = new List<Transform>();

		[SerializeField]
		private float cardRotationVariance = 15f;

		[SerializeField]
		private bool variableColliderSize;

		[SerializeField, ShowIf("variableColliderSize", true)]
		private float colliderHeightPerCard;

		[SerializeField]
		[ShowIf("variableColliderSize", true)]
		private BoxCollider drawCollider;

		private const float MAX_COLLIDER_HEIGHT = 1.25f;

		private const float DEFAULT_ROTATION_VARIANCE = 15f;

		private const float SPAWN_TIME = 0.75f;

		private const float SPAWN_TWEEN_LENGTH = 0.3f;

		private readonly Vector3 DEFAULT_DESTROY_OFFSET = new Vector3(0f, 3f, -4f);

		private List<Coroutine> replenishCoroutines = new List<Coroutine>();
	}
}
