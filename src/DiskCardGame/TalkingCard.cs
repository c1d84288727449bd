/*
 * Base behaviour for cards that speak through a face drawn on their live render camera. Start
 * finds the camera's SequentialText and CharacterFace, then connects text events to face emotion,
 * syllables, animation triggers and card shakes. Game hooks such as drawn, played, attacked,
 * sacrificed and selection ask the subclass for a dialogue id and run it through
 * TalkingCardDialogueHandler, which feeds lines back through PlayLine. CurrentDialogueSequence
 * tracks the running sequence, and every new event first interrupts it. Poking the card during a
 * line skips to the end of that line.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace DiskCardGame;

public abstract class TalkingCard : SpecialCardBehaviour
{
	private bool pokedDuringDialogue;

	public override int Priority => int.MinValue;

	/// <summary>
	/// Not set in this class. PlaySoloDialogueEvent waits for it to turn false, and the subclasses'
	/// ManagedUpdate reads it every frame.
	/// </summary>
	public bool PlayingDialogue { get; set; }

	public Transform CardCameraParent { get; private set; }

	public SequentialText Text { get; private set; }

	public CharacterFace Face { get; private set; }

	public abstract DialogueEvent.Speaker SpeakerType { get; }

	protected abstract string OnDrawnDialogueId { get; }

	protected abstract string OnDrawnFallbackDialogueId { get; }

	protected abstract string OnPlayFromHandDialogueId { get; }

	/// <summary>
	/// These virtual ids default to null. A subclass that doesn't override one still has its hook
	/// start a dialogue with a null id, except for exploration, which checks first.
	/// </summary>
	protected virtual string OnSacrificedDialogueId => null;

	protected abstract string OnAttackedDialogueId { get; }

	protected virtual string OnSelectedForCardMergeDialogueId => null;

	protected virtual string OnSelectedForCardRemoveDialogueId => null;

	protected virtual string OnSelectedForDeckTrialDialogueId => null;

	protected abstract string OnBecomeSelectablePositiveDialogueId { get; }

	protected abstract string OnBecomeSelectableNegativeDialogueId { get; }

	protected virtual string OnDiscoveredInExplorationDialogueId => null;

	protected abstract Dictionary<Opponent.Type, string> OnDrawnSpecialOpponentDialogueIds { get; }

	protected Coroutine CurrentDialogueSequence { get; private set; }

	/// <summary>
	/// The card is rendered first, so its StatsLayer has a live render camera to look up. Text and
	/// Face both come from that camera's children, and all later speech depends on them.
	/// </summary>
	private void Start()
	{
		base.Card.RenderCard();
		CardCameraParent = Singleton<CardRenderCamera>.Instance.GetLiveRenderCamera(base.Card.StatsLayer).transform;
		Text = CardCameraParent.GetComponentInChildren<SequentialText>();
		Face = CardCameraParent.GetComponentInChildren<CharacterFace>();
		SubscribeToTextEvents();
	}

	public void TriggerSoloDialogue(string dialogueId)
	{
		StartCoroutine(PlaySoloDialogueEvent(dialogueId));
	}

	/// <summary>
	/// Each line is sent as an emotion tag, "[e:" plus the emotion name plus "]", followed by the
	/// translated text. The method waits for the message to finish, then holds the line. After a
	/// poke, the hold lasts until another poke, or until 2 s have passed and the cursor has left
	/// the card. Otherwise the hold is 0.15 s times the text speed, so 0.3 s at speed 2.
	/// </summary>
	public IEnumerator PlayLine(DialogueEvent.Line line)
	{
		ConfigureForPokeInteraction();
		Text.PlayMessage("[e:" + line.emotion.ToString() + "]" + Localization.Translate(line.text));
		yield return new WaitUntil(() => !Text.PlayingMessage);
		if (Face != null)
		{
			Face.Mouth.CloseMouth();
		}
		if (pokedDuringDialogue)
		{
			pokedDuringDialogue = false;
			float startWaitTime = Time.time;
			// Both conditions must hold for the timed exit, so a player hovering over the card
			// keeps the line up indefinitely until they poke again.
			yield return new WaitUntil(() => pokedDuringDialogue || (Time.time - 2f > startWaitTime && Singleton<InteractionCursor>.Instance.CurrentInteractable != base.Card));
		}
		else
		{
			yield return new WaitForSeconds(0.15f * GameOptions.DialogueTextSpeed);
		}
		// Unsubscribes the poke handler that ConfigureForPokeInteraction added, so only the
		// current line reacts to pokes.
		ClearPokeInteraction();
	}

	private void OnDestroy()
	{
		if (Text != null && Text != null)
		{
			Text.EmotionChange -= Face.SetEmotion;
			Text.DisplayCharacter -= OnTextDisplayedCharacter;
		}
	}

	private void SubscribeToTextEvents()
	{
		Text.CompletedLine += OnTextLineComplete;
		Text.Animation += SetFaceAnimTrigger;
		Text.Shake += Shake;
		Text.EmotionChange += Face.SetEmotion;
		Text.DisplayCharacter += OnTextDisplayedCharacter;
	}

	private void ConfigureForPokeInteraction()
	{
		pokedDuringDialogue = false;
		// Added for each line and removed afterwards. -= matches a new delegate with
		// the same target and method.
		base.Card.CursorSelectStarted += OnPokedCard;
	}

	private void ClearPokeInteraction()
	{
		if (base.Card != null)
		{
			base.Card.CursorSelectStarted -= OnPokedCard;
		}
	}

	/// <summary>
	/// SkipToEnd ends the first wait in PlayLine right away. The flag then switches PlayLine to the
	/// longer poke-driven hold.
	/// </summary>
	private void OnPokedCard(MainInputInteractable cardInteractable)
	{
		pokedDuringDialogue = true;
		base.Card.Anim.Play("poke", 0f);
		base.Card.Anim.PlayQuickRiffleSound();
		Text.SkipToEnd();
	}

	private void OnTextLineComplete()
	{
		// When a line finishes, the text object is cloned. The old one fades and is destroyed
		// after 0.5 s, while the next line renders on the fresh clone. Text is repointed and the
		// clone's events are subscribed, so later unsubscribes and SkipToEnd calls reach the new
		// object.
		GameObject textClone = UnityEngine.Object.Instantiate(Text.gameObject, Text.transform.parent);
		Text.GetComponent<Animator>().Play("fade", 0, 0f);
		UnityEngine.Object.Destroy(Text.gameObject, 0.5f);
		Text = textClone.GetComponent<SequentialText>();
		SubscribeToTextEvents();
	}

	private void SetFaceAnimTrigger(string trigger)
	{
		// An empty or null trigger returns the face to idle.
		if (string.IsNullOrEmpty(trigger))
		{
			Face.Anim.SetTrigger("idle");
		}
		else
		{
			Face.Anim.SetTrigger(trigger);
		}
	}

	private void Shake(float amount)
	{
		// Shake amounts above 1 use the strong effect. Amounts of 1 or less use the light effect.
		if (amount > 1f)
		{
			base.Card.Anim.StrongNegationEffect();
		}
		else
		{
			base.Card.Anim.LightNegationEffect();
		}
	}

	private void OnTextDisplayedCharacter(string message, int charIndex)
	{
		Face.SpeakSyllable(base.Card.transform, message, charIndex);
	}

	/// <summary>
	/// Any running sequence is stopped first, then the handler's sequence starts and is stored so a
	/// later event can stop it. The method returns only once PlayingDialogue is false.
	/// </summary>
	protected IEnumerator PlaySoloDialogueEvent(string eventId)
	{
		yield return InterruptCurrentDialogue();
		CurrentDialogueSequence = StartCoroutine(Singleton<TalkingCardDialogueHandler>.Instance.DialogueSequence(eventId, this));
		yield return new WaitUntil(() => !PlayingDialogue);
		CurrentDialogueSequence = null;
	}

	/// <summary>
	/// Each speaker's card is looked up in the deck by the name "&lt;Speaker&gt;_Talking". The
	/// multi-speaker event runs only when exactly speakers-minus-one cards are found. For a
	/// two-speaker event, one other card must be present. Otherwise, or if the draws do not all
	/// complete, the solo fallback event plays.
	/// </summary>
	protected IEnumerator TryPlayMultiDialogueEvent(string eventId, string soloEventFallback)
	{
		yield return InterruptCurrentDialogue();
		DialogueEvent e = DialogueDataUtil.Data.GetEvent(eventId);
		List<CardInfo> otherSpeakerInfos = new List<CardInfo>();
		foreach (DialogueEvent.Speaker speaker in e.speakers)
		{
			CardInfo cardByName = Singleton<CardDrawPiles>.Instance.Deck.GetCardByName(speaker.ToString() + "_Talking");
			if (cardByName != null)
			{
				otherSpeakerInfos.Add(cardByName);
			}
		}
		bool completedMultiDialogue = false;
		if (otherSpeakerInfos.Count == e.speakers.Count - 1)
		{
			List<TalkingCard> speakerCards = new List<TalkingCard> { this };
			// Each other speaker is drawn 0.25 s apart. The draw callback registers the drawn card
			// with the handler's CurrentSpeakers, and OnDrawn on that card then waits rather than
			// starting its own dialogue.
			foreach (CardInfo info in otherSpeakerInfos)
			{
				(Singleton<CardDrawPiles>.Instance as CardDrawPiles3D).Pile.Draw();
				StartCoroutine(Singleton<CardDrawPiles>.Instance.DrawCardFromDeck(info, delegate(PlayableCard c)
				{
					TalkingCard talkingCard = c.GetComponent<TalkingCard>();
					Singleton<TalkingCardDialogueHandler>.Instance.CurrentSpeakers.Add(talkingCard);
					speakerCards.Add(talkingCard);
				}));
				yield return new WaitForSeconds(0.25f);
			}
			// Checks that the draw callback has run for every found card during the waits. If any
			// has not, the multi dialogue is skipped.
			if (speakerCards.Count - 1 == otherSpeakerInfos.Count)
			{
				yield return Singleton<TalkingCardDialogueHandler>.Instance.DialogueSequence(eventId, speakerCards);
				completedMultiDialogue = true;
			}
		}
		if (!completedMultiDialogue)
		{
			yield return PlaySoloDialogueEvent(soloEventFallback);
		}
	}

	/// <summary>
	/// Stops the stored coroutine, forces any partly shown message to its end, and waits until the
	/// text is idle. This way a new dialogue never starts over half-printed text.
	/// </summary>
	private IEnumerator InterruptCurrentDialogue()
	{
		if (CurrentDialogueSequence != null)
		{
			StopCoroutine(CurrentDialogueSequence);
		}
		Text.SkipToEnd();
		yield return new WaitUntil(() => !Text.PlayingMessage);
		CurrentDialogueSequence = null;
	}

	/// <summary>
	/// Tracked per card info for the whole game, so each talking card reacts to being drawn at most
	/// once per game.
	/// </summary>
	public override bool RespondsToDrawn()
	{
		return !Singleton<TurnManager>.Instance.TalkingCardsDrawnThisGame.Contains(base.Card.Info);
	}

	/// <summary>
	/// Interaction on the card and the hand is disabled for the whole sequence, and both branches
	/// enable it again at the end.
	/// </summary>
	public override IEnumerator OnDrawn()
	{
		Singleton<TurnManager>.Instance.TalkingCardsDrawnThisGame.Add(base.Card.Info);
		base.Card.SetInteractionEnabled(enabled: false);
		Singleton<PlayerHand>.Instance.SetCardsInteractionEnabled(interactionEnabled: false);
		// This card was pulled in by another card's multi-speaker event. It shows itself above the
		// hand and waits for the handler to release it instead of choosing its own line.
		if (Singleton<TalkingCardDialogueHandler>.Instance.CurrentSpeakers.Contains(this))
		{
			(Singleton<PlayerHand>.Instance as PlayerHand3D).MoveCardAboveHand(base.PlayableCard);
			yield return new WaitWhile(() => Singleton<TalkingCardDialogueHandler>.Instance.CurrentSpeakers.Contains(this));
		}
		else
		{
			string dialogueId = "";
			// In boss battles outside trailer builds, a boss-specific line found in the subclass
			// dictionary takes precedence. When none is found, OnDrawnDialogueId is read exactly
			// once, which also settles any story flags it sets.
			if (Singleton<TurnManager>.Instance.SpecialSequencer is BossBattleSequencer && !ScriptDefines.SPECIAL_TRAILER_BUILD)
			{
				Opponent.Type bossType = (Singleton<TurnManager>.Instance.SpecialSequencer as BossBattleSequencer).BossType;
				if (OnDrawnSpecialOpponentDialogueIds.ContainsKey(bossType))
				{
					dialogueId = OnDrawnSpecialOpponentDialogueIds[bossType];
				}
			}
			if (string.IsNullOrEmpty(dialogueId))
			{
				dialogueId = OnDrawnDialogueId;
			}
			// Story and boss lines always play. The plain fallback plays only when
			// CustomRandom.Bool() returns false, and otherwise the draw stays silent.
			if (!(dialogueId == OnDrawnFallbackDialogueId) || !CustomRandom.Bool())
			{
				Singleton<ViewManager>.Instance.SwitchToView(View.Default);
				yield return new WaitForSeconds(0.1f);
				(Singleton<PlayerHand>.Instance as PlayerHand3D).MoveCardAboveHand(base.PlayableCard);
				yield return new WaitForSeconds(0.15f);
				// An event with fewer than two speakers plays solo. Multi-speaker events use the
				// fallback line if the other cards can't be drawn.
				if (DialogueDataUtil.Data.GetEvent(dialogueId).speakers.Count < 2)
				{
					yield return PlaySoloDialogueEvent(dialogueId);
				}
				else
				{
					yield return TryPlayMultiDialogueEvent(dialogueId, OnDrawnFallbackDialogueId);
				}
				// The view lock is released once the drawn dialogue ends.
				Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
			}
		}
		Singleton<PlayerHand>.Instance.SetCardsInteractionEnabled(interactionEnabled: true);
		base.Card.SetInteractionEnabled(enabled: true);
	}

	public override bool RespondsToPlayFromHand()
	{
		return true;
	}

	public override IEnumerator OnPlayFromHand()
	{
		TriggerSoloDialogue(OnPlayFromHandDialogueId);
		yield break;
	}

	/// <summary>
	/// Responds only when the card passed in is this card itself.
	/// </summary>
	public override bool RespondsToCardGettingAttacked(PlayableCard source)
	{
		return source == base.Card;
	}

	public override IEnumerator OnCardGettingAttacked(PlayableCard card)
	{
		TriggerSoloDialogue(OnAttackedDialogueId);
		yield break;
	}

	/// <summary>
	/// A card with the Sacrificial ability stays silent when sacrificed, and a card with no
	/// PlayableCard never responds.
	/// </summary>
	public override bool RespondsToSacrifice()
	{
		if (base.PlayableCard != null)
		{
			return !base.PlayableCard.HasAbility(Ability.Sacrificial);
		}
		return false;
	}

	public override IEnumerator OnSacrifice()
	{
		TriggerSoloDialogue(OnSacrificedDialogueId);
		// The dialogue starts without being awaited. The pause is 0.3 s times the text speed
		// clamped to 0.5–1.5, so 0.45 s at speed 2 and 0.15 s at speed 0.2.
		yield return new WaitForSeconds(0.3f * Mathf.Clamp(GameOptions.DialogueTextSpeed, 0.5f, 1.5f));
	}

	/// <summary>
	/// Unlike the fire-and-forget hooks, merge and removal wait for the whole dialogue to finish
	/// before the caller continues.
	/// </summary>
	public override IEnumerator OnSelectedForCardMergeHost()
	{
		yield return PlaySoloDialogueEvent(OnSelectedForCardMergeDialogueId);
	}

	public override IEnumerator OnSelectedForCardRemoval()
	{
		yield return PlaySoloDialogueEvent(OnSelectedForCardRemoveDialogueId);
	}

	public override IEnumerator OnShownForCardSelect(bool forPositiveEffect)
	{
		if (forPositiveEffect)
		{
			TriggerSoloDialogue(OnBecomeSelectablePositiveDialogueId);
		}
		else
		{
			TriggerSoloDialogue(OnBecomeSelectableNegativeDialogueId);
		}
		// The dialogue is not awaited. The caller waits a fixed 0.25 s before continuing.
		yield return new WaitForSeconds(0.25f);
	}

	public override IEnumerator OnSelectedForDeckTrial()
	{
		TriggerSoloDialogue(OnSelectedForDeckTrialDialogueId);
		yield break;
	}

	public override IEnumerator OnDiscoverInExploration()
	{
		// Returns without speaking when the subclass supplies no exploration line.
		if (!string.IsNullOrEmpty(OnDiscoveredInExplorationDialogueId))
		{
			yield return PlaySoloDialogueEvent(OnDiscoveredInExplorationDialogueId);
		}
	}
}
