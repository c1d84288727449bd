/*
 * Drives the two-phase Telegrapher boss. In phase one it queues "friend cards" from
 * FriendCardCreator, which Start initialises with 30, following a per-turn count plan.
 * StartBattleSequence logs in through NetworkManager, spawns online or offline scenery and plays
 * the Mole card. On the phase change it shifts the phase-two plan to the current turn, clears the
 * queue and board, and runs SendCardSequence: the player builds a card, it is uploaded, the code
 * polls until another player receives it, and AwaitResultSequence waits for the outcome. A success
 * runs BossDefeatedSequence and sets Surrendered, which stops the rest of the phase change.
 * SetLoopTrack crossfades between loop tracks 0 and 2 throughout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
    public class TelegrapherBossOpponent : Part3BossOpponent
    {
        protected override string PreIntroDialogueId
        {
            get
            {
                return "TelegrapherPreIntro";
            }
        }

        protected override string PostDefeatedDialogueId
        {
            get
            {
                return "TelegrapherPostDefeated";
            }
        }

        private void Start()
        {
            FriendCardCreator.Initialize(NUM_FRIEND_CARDS);
            AudioController.Instance.FadeOutLoop(1f, new int[0]);
        }

        public void SetLoopTrack(bool bSide, float fadeDuration)
        {
            // With bSide true, track 0 fades to silence and track 2 to PART3_BOSS_MUSIC_VOLUME;
            // with false the reverse. Both fades run over fadeDuration.
            AudioController.Instance.SetLoopVolume((!bSide) ? PART3_BOSS_MUSIC_VOLUME : 0f, fadeDuration, 0, false);
            AudioController.Instance.SetLoopVolume((!bSide) ? 0f : PART3_BOSS_MUSIC_VOLUME, fadeDuration, 2, false);
        }

        public override IEnumerator QueueNewCards(bool doTween = true, bool changeView = true)
        {
            // The friend-card explanation plays only on turn 1 while OnlineFriendCards is
            // unlearned. It is marked learned further down only if cards were actually queued.
            if (Singleton<TurnManager>.Instance.TurnNumber == 1 && !ProgressionData.LearnedMechanic(MechanicsConcept.OnlineFriendCards))
            {
                Singleton<ViewManager>.Instance.SwitchToView(View.P03Face, false, false);
                yield return new WaitForSeconds(0.1f);
                yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TelegrapherFriendCards1", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
                Singleton<ViewManager>.Instance.SwitchToView(View.OpponentQueue, false, false);
            }
            bool queuedCards = false;
            // A slot qualifies when it is empty or holds a card without the Terrain trait, so only
            // terrain cards block queueing.
            List<CardSlot> slotsToQueue = Singleton<BoardManager>.Instance.OpponentSlotsCopy.FindAll(delegate(CardSlot x)
            {
                return x.Card == null || (x.Card != null && !x.Card.Info.HasTrait(Trait.Terrain));
            });
            // Slots already targeted by a queued card are dropped, so no slot gets two queued
            // cards.
            slotsToQueue.RemoveAll((CardSlot x) => Queue.Exists((PlayableCard y) => y.QueuedSlot == x));
            int numCardsToQueue = 0;
            // NumLives picks the phase. adjustedFriendCardsPlanP2 is assigned only in
            // StartNewPhaseSequence, so it is read only after the phase change.
            int[] cardsPlan = (NumLives > 1) ? FRIEND_CARDS_PLAN_P1 : adjustedFriendCardsPlanP2;
            // The plan is indexed by absolute turn number, and turns past its end queue nothing.
            // In phase one, turn 1 reads index 1 and queues 2 cards, while turn 10 or later queues
            // 0.
            if (Singleton<TurnManager>.Instance.TurnNumber < cardsPlan.Length)
            {
                numCardsToQueue = cardsPlan[Singleton<TurnManager>.Instance.TurnNumber];
            }
            for (int i = 0; i < numCardsToQueue; i++)
            {
                if (slotsToQueue.Count > 0)
                {
                    // Power is min(6, turn + 1) × 2.5, rounded. Turn 1 gives 2 × 2.5 = 5, turn 2
                    // gives 7.5 → 8, and turn 4 gives 12.5 → 12, since Mathf.RoundToInt rounds
                    // halves to even. From turn 5 on it stays at 15.
                    int powerLevel = Mathf.RoundToInt(Mathf.Min(6, Singleton<TurnManager>.Instance.TurnNumber + 1) * 2.5f);
                    CardSlot slot = slotsToQueue[UnityEngine.Random.Range(0, slotsToQueue.Count)];
                    CardInfo friendCard = FriendCardCreator.NextFriendToCard(powerLevel);
                    // A null friend card still uses up one of this turn's count, so the turn
                    // queues fewer cards.
                    if (friendCard != null)
                    {
                        yield return QueueCard(friendCard, slot, doTween, changeView, true);
                        queuedCards = true;
                        // The chosen slot is removed so the next pick on this turn lands
                        // elsewhere.
                        slotsToQueue.Remove(slot);
                    }
                }
            }
            if (queuedCards)
            {
                if (Singleton<TurnManager>.Instance.TurnNumber == 1 && !ProgressionData.LearnedMechanic(MechanicsConcept.OnlineFriendCards))
                {
                    yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TelegrapherFriendCards2", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
                    ProgressionData.SetMechanicLearned(MechanicsConcept.OnlineFriendCards);
                }
                yield return new WaitForSeconds(0.5f);
            }
            yield break;
        }

        protected override IEnumerator StartBattleSequence()
        {
            // Both loops start together, track 0 audible and track 2 silent, so SetLoopTrack can
            // later crossfade between two tracks already playing in step.
            AudioController.Instance.SetLoopAndPlay("part3_boss_golly", 0, true, true);
            AudioController.Instance.SetLoopVolumeImmediate(PART3_BOSS_MUSIC_VOLUME, 0);
            AudioController.Instance.SetLoopAndPlay("part3_boss_golly_b", 2, true, true);
            AudioController.Instance.SetLoopVolumeImmediate(0f, 2);

            yield return new WaitForSeconds(1f);
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TelegrapherIntro", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
            Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, true);
            yield return new WaitForSeconds(0.1f);
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TelegrapherConnectStart", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
            bool loginConcluded = false;
            bool loginSuccess = false;
            // Either callback ends the wait; only the success callback sets loginSuccess.
            NetworkManager.Login(delegate()
            {
                loginConcluded = true;
                loginSuccess = true;
            }, delegate()
            {
                loginConcluded = true;
            });
            yield return new WaitForSeconds(1.5f);
            float startTime = Time.time;
            // This waits at least 1.5 seconds, then up to 7 more of scaled Time.time. On timeout
            // loginSuccess stays false and the offline branch runs.
            yield return new WaitUntil(() => loginConcluded || Time.time - startTime > AWAIT_LOGIN_TIMEOUT);
            P03AnimationController.Instance.SetAntennaShown(true);
            yield return new WaitForSeconds(0.1f);
            P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.TelegrapherBossOnline, false, false);
            yield return new WaitForSeconds(0.5f);
            if (loginSuccess)
            {
                SpawnScenery("NetworkTableEffects");
                yield return new WaitForSeconds(0.5f);
                yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TelegrapherConnectSuccess", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
            }
            else
            {
                SpawnScenery("NetworkTableEffects_Offline");
                yield return new WaitForSeconds(0.5f);
                yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TelegrapherConnectFailure", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
            }
            // InternetAccessGranted is marked completed whether the login succeeded or not.
            StoryEventsData.SetEventCompleted(StoryEvent.InternetAccessGranted, false, true);
            Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, false);
            yield return new WaitForSeconds(0.1f);
            yield return PlayMole();
            yield return new WaitForSeconds(0.25f);
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TelegrapherPlayMole", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
            Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
            yield return new WaitForSeconds(0.1f);
            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
            yield break;
        }

        protected override IEnumerator StartNewPhaseSequence()
        {
            // The phase-two plan is shifted to start at the current turn, because QueueNewCards
            // indexes by absolute turn. If the phase starts on turn 6, the array has 6 + 8 = 14
            // entries. Indices 0–5 stay 0, index 6 holds the plan's first entry (2 cards), and
            // later turns follow in order.
            adjustedFriendCardsPlanP2 = new int[Singleton<TurnManager>.Instance.TurnNumber + FRIEND_CARDS_PLAN_P2.Length];
            for (int i = 0; i < FRIEND_CARDS_PLAN_P2.Length; i++)
            {
                adjustedFriendCardsPlanP2[Singleton<TurnManager>.Instance.TurnNumber + i] = FRIEND_CARDS_PLAN_P2[i];
            }
            Singleton<ViewManager>.Instance.SwitchToView(View.DefaultHandDown, false, true);
            yield return new WaitForSeconds(0.1f);
            // The queue is cleared before the board, and gems are refreshed only once the board is
            // empty.
            yield return ClearQueue();
            yield return Singleton<BoardManager>.Instance.ClearBoard();
            Singleton<ResourcesManager>.Instance.ForceGemsUpdate();
            yield return SendCardSequence();
            // Surrendered is set only when the sent card succeeded; the boss is then beaten and no
            // new cards or Mole are played.
            if (!Surrendered)
            {
                yield return QueueNewCards(true, true);
                yield return PlayMole();
            }
            yield break;
        }

        private IEnumerator SendCardSequence()
        {
            Singleton<ItemsManager>.Instance.SetSlotsInteractable(false);
            // HideSlots runs as its own coroutine and is not awaited, so the view switch and
            // dialogue go on while the slots hide. ReturnToBattle shows them again.
            StartCoroutine(((BoardManager3D)BoardManager.Instance).HideSlots());
            Singleton<ViewManager>.Instance.SwitchToView(View.DefaultHandDown, false, true);
            yield return new WaitForSeconds(0.1f);
            SetLoopTrack(true, 2f);
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TelegrapherSendCard1", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
            yield return new WaitForSeconds(0.1f);

            GameObject gameObject = UnityEngine.Object.Instantiate(ResourceBank.Get<GameObject>("Prefabs/SpecialNodeSequences/BuildACardScreen_Telegrapher"));
            gameObject.transform.position = new Vector3(0f, 6.7f, -3f);
            gameObject.transform.eulerAngles = new Vector3(17f, 0f, 0f);
            BuildACardScreen screen = gameObject.GetComponent<BuildACardScreen>();
            BuildACardInfo cardInfo = null;
            screen.Enter();
            yield return new WaitForSeconds(0.25f);
            // The callback fires when the player finishes building. The wait below has no timeout,
            // so the sequence stays here until a card is built.
            screen.Initialize(4, delegate(BuildACardInfo info)
            {
                cardInfo = info;
            });
            yield return new WaitUntil(() => cardInfo != null);
            screen.Exit();

            bool sendConcluded = false;
            // On success the returned id goes into the sentCardId field, which AwaitResultSequence
            // later polls. The failure callback only ends the wait, leaving the field unchanged.
            NetworkManager.UploadTeleCard(cardInfo, delegate(string teleCardId)
            {
                sendConcluded = true;
                sentCardId = teleCardId;
            }, delegate()
            {
                sendConcluded = true;
            });
            yield return new WaitForSeconds(0.5f);
            // The spinning table card is shown while the upload is still in progress.
            Card tableCard = SpawnTableTeleCard(cardInfo.ToCardInfo());
            yield return new WaitForSeconds(0.5f);
            yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TelegrapherSendCard2", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
            yield return new WaitForSeconds(1f);

            // This waits on the upload with no timeout, after the dialogue and pauses above.
            yield return new WaitUntil(() => sendConcluded);
            bool cardReceived = false;
            if (!string.IsNullOrEmpty(sentCardId))
            {
                // The timer steps by 5 up to 15, so there are at most three status requests (at 0,
                // 5 and 10). Each is followed by a dialogue and a 5-second wait, and a reply
                // arriving during that time is seen at the next loop check. The check "status >=
                // PlayerReceived" treats every enum value from PlayerReceived upward as received.
                for (float timer = 0f; timer < SEND_CARD_TIMEOUT && !cardReceived; timer += SEND_CARD_INTERVAL)
                {
                    NetworkManager.GetTeleCardStatus(sentCardId, delegate(NetworkManager.TeleCardStatus status)
                    {
                        if (status >= NetworkManager.TeleCardStatus.PlayerReceived)
                        {
                            cardReceived = true;
                        }
                    }, null);
                    yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TelegrapherWaiting", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
                    yield return new WaitForSeconds(SEND_CARD_INTERVAL);
                }
            }
            // The table card flickers out and is destroyed by the completion callback whatever the
            // outcome.
            CustomCoroutine.FlickerSequence(delegate()
            {
                ((DiskCardAnimationController)tableCard.Anim).SetHologramShown(true, null);
            }, delegate()
            {
                ((DiskCardAnimationController)tableCard.Anim).SetHologramShown(false, null);
            }, false, true, 0.1f, 3, delegate()
            {
                UnityEngine.Object.Destroy(tableCard.gameObject);
            });
            // cardReceived stays false when the upload returned no id or no poll saw the card
            // received.
            if (cardReceived)
            {
                AudioController.Instance.PlaySound2D("holomap_node_pickup_alt", MixerGroup.TableObjectsSFX, 1f, 0f, null, null, null, null, false);
                yield return new WaitForSeconds(1f);
                yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TelegrapherSendCardSuccess", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
                yield return AwaitResultSequence(cardInfo);
            }
            else
            {
                AudioController.Instance.PlaySound2D("holomap_encounter_select", MixerGroup.TableObjectsSFX, 1f, 0f, null, null, null, null, false);
                yield return ReturnToBattle();
                yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TelegrapherSendCardFailure", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
                yield return new WaitForSeconds(0.1f);
                // On failure the player is shown the card they built.
                yield return ShowCardAboveHandWithDialogue(cardInfo.ToCardInfo(), "TelegrapherSendCardGain");
            }
            yield return new WaitForSeconds(0.1f);
            Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
            Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
            yield break;
        }

        private IEnumerator AwaitResultSequence(BuildACardInfo cardInfo)
        {
            GameObject wifiIcon = UnityEngine.Object.Instantiate(ResourceBank.Get<GameObject>("Prefabs/Environment/WifiIconAnimation"));
            CustomCoroutine.FlickerSequence(delegate()
            {
                wifiIcon.SetActive(true);
            }, delegate()
            {
                wifiIcon.SetActive(false);
            }, false, true, 0.1f, 3, null);
            float timer = 0f;
            // Both statuses start at PlayerReceived, so the first different status reported counts
            // as a change.
            NetworkManager.TeleCardStatus currentStatus = NetworkManager.TeleCardStatus.PlayerReceived;
            NetworkManager.TeleCardStatus oldStatus = currentStatus;
            // The loop ends on PlayerSucceeded, on PlayerFailed, or after 110 seconds. At 10
            // seconds per pass that is at most 11 requests.
            while (timer < AWAIT_RESULT_TIMEOUT && currentStatus != NetworkManager.TeleCardStatus.PlayerSucceeded && currentStatus != NetworkManager.TeleCardStatus.PlayerFailed)
            {
                // The success callback saves the previous status in oldStatus before storing the
                // new one. The error callback sets PlayerFailed without touching oldStatus.
                NetworkManager.GetTeleCardStatus(sentCardId, delegate(NetworkManager.TeleCardStatus status)
                {
                    oldStatus = currentStatus;
                    currentStatus = status;
                }, delegate()
                {
                    currentStatus = NetworkManager.TeleCardStatus.PlayerFailed;
                });
                // Played and Died get their own lines when the status changes to them. Other
                // changes get no dialogue, and an unchanged status gets the waiting line.
                if (currentStatus != oldStatus)
                {
                    if (currentStatus == NetworkManager.TeleCardStatus.Played)
                    {
                        yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TelegrapherTeleCardPlayed", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
                    }
                    else if (currentStatus == NetworkManager.TeleCardStatus.Died)
                    {
                        yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TelegrapherTeleCardDied", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
                    }
                }
                else
                {
                    yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TelegrapherTeleCardWaiting", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
                }
                yield return new WaitForSeconds(AWAIT_RESULT_INTERVAL);
                timer += AWAIT_RESULT_INTERVAL;
            }
            // The icon flickers out and is destroyed once the flicker ends.
            CustomCoroutine.FlickerSequence(delegate()
            {
                wifiIcon.SetActive(true);
            }, delegate()
            {
                wifiIcon.SetActive(false);
            }, true, false, 0.1f, 3, delegate()
            {
                UnityEngine.Object.Destroy(wifiIcon);
            });
            if (currentStatus == NetworkManager.TeleCardStatus.PlayerSucceeded)
            {
                AudioController.Instance.PlaySound2D("holomap_node_pickup_alt", MixerGroup.TableObjectsSFX, 1f, 0f, null, null, null, null, false);
                yield return new WaitForSeconds(1f);
                yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TelegrapherTeleCardSuccess", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
                // Surrendered is set after the defeat sequence, and StartNewPhaseSequence checks
                // it to skip queueing and the Mole.
                yield return BossDefeatedSequence();
                Surrendered = true;
            }
            else
            {
                AudioController.Instance.PlaySound2D("holomap_encounter_select", MixerGroup.TableObjectsSFX, 1f, 0f, null, null, null, null, false);
                yield return new WaitForSeconds(1f);
                // Timeout is tested first, so a run that used up all 110 seconds always gets the
                // timeout line, even if its last status was PlayerFailed.
                if (timer >= AWAIT_RESULT_TIMEOUT)
                {
                    yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TelegrapherTeleCardTimeout", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
                }
                else if (currentStatus == NetworkManager.TeleCardStatus.PlayerFailed)
                {
                    yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TelegrapherTeleCardFailed", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
                }
                yield return ReturnToBattle();
                yield return new WaitForSeconds(0.1f);
                // The player is shown their own card when the result is not a success.
                yield return ShowCardAboveHandWithDialogue(cardInfo.ToCardInfo(), "TelegrapherSendCardGainFailed");
            }
            yield break;
        }

        private IEnumerator ReturnToBattle()
        {
            yield return ((BoardManager3D)BoardManager.Instance).ShowSlots();
            Singleton<ItemsManager>.Instance.SetSlotsInteractable(true);
            Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
            SetLoopTrack(false, 2f);
            yield break;
        }

        private IEnumerator PlayMole()
        {
            CardInfo specialCard = CardLoader.GetCardByName("Mole_Telegrapher");
            // The Mole always goes into the third opponent slot, index 2.
            yield return Singleton<BoardManager>.Instance.CreateCardInSlot(specialCard, Singleton<BoardManager>.Instance.OpponentSlotsCopy[2], 0.1f, true);
            yield break;
        }

        private Card SpawnTableTeleCard(CardInfo info)
        {
            // The card is built from the Part 3 prefab with interaction off, because it only
            // illustrates the card being sent. The caller destroys it.
            SelectableCard card = UnityEngine.Object.Instantiate(ResourceBank.Get<GameObject>("Prefabs/Cards/SelectableCard_Part3")).GetComponent<SelectableCard>();
            card.SetInfo(info);
            card.SetInteractionEnabled(false);
            card.transform.position = new Vector3(0f, 10f, 0f);
            card.transform.eulerAngles = new Vector3(15f, 0f, 0f);
            // The card drops from height 10 to 6.25 over 3 seconds while spinning once every 4
            // seconds around world y without stopping.
            Tween.Position(card.transform, new Vector3(0f, 6.25f, 0f), 3f, 0f, Tween.EaseOutStrong, Tween.LoopType.None, null, null, true);
            Tween.Rotate(card.transform, new Vector3(0f, 360f, 0f), Space.World, 4f, 0f, Tween.EaseLinear, Tween.LoopType.Loop, null, null, true);
            return card;
        }

        protected override void SetSceneEffectsShown(bool showEffects)
        {
            // Dust particles are turned off while the boss effects are shown and back on when they
            // are hidden.
            Singleton<TableVisualEffectsManager>.Instance.SetDustParticlesActive(!showEffects);
            Light cachedHangingLight = FactoryManager.Instance.HangingLight;
            if (showEffects)
            {
                // The light's position is saved only when effects are shown and restored when they
                // are hidden. Hiding without a prior show restores the default zero vector.
                boardLightPos = cachedHangingLight.transform.localPosition;
                cachedHangingLight.transform.localPosition = new Vector3(cachedHangingLight.transform.localPosition.x, 6f, cachedHangingLight.transform.localPosition.z);
                FactoryManager.Instance.SetHangingLightIntensity(3.75f);
                Color color = GameColors.Instance.limeGreen;
                color.a = 0.5f;
                Singleton<TableVisualEffectsManager>.Instance.ChangeTableColors(GameColors.Instance.blue, Color.black, GameColors.Instance.glowSeafoam, color, GameColors.Instance.blue, GameColors.Instance.glowSeafoam, color, GameColors.Instance.blue, GameColors.Instance.glowSeafoam);
                FactoryManager.Instance.HandLight.color = GameColors.Instance.limeGreen;
                P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.TelegrapherBoss, true, true);
            }
            else
            {
                cachedHangingLight.transform.localPosition = boardLightPos;
                FactoryManager.Instance.ResetHangingLightIntensity();
                Singleton<TableVisualEffectsManager>.Instance.ResetTableColors();
                FactoryManager.Instance.HandLight.color = GameColors.Instance.blue;
                P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.Default, true, true);
                P03AnimationController.Instance.SetAntennaShown(false);
            }
        }

        private Vector3 boardLightPos;

        /// <summary>
        /// Friend cards queued per turn in phase one, indexed by turn number.
        /// </summary>
        private readonly int[] FRIEND_CARDS_PLAN_P1 = new int[]
        {
            0,
            2,
            2,
            2,
            0,
            2,
            1,
            0,
            2,
            1
        };

        /// <summary>
        /// Friend cards per turn in phase two, counted from the turn the phase starts; it is copied
        /// into adjustedFriendCardsPlanP2 at that offset.
        /// </summary>
        private readonly int[] FRIEND_CARDS_PLAN_P2 = new int[]
        {
            2,
            0,
            1,
            1,
            1,
            1,
            1,
            1
        };

        private string sentCardId;

        private const int NUM_FRIEND_CARDS = 30;

        private int[] adjustedFriendCardsPlanP2;

        private const float SEND_CARD_TIMEOUT = 15f;

        private const float SEND_CARD_INTERVAL = 5f;

        /// <summary>
        /// Seconds of scaled time, stepped in AWAIT_RESULT_INTERVAL increments rather than read
        /// from a clock.
        /// </summary>
        private const float AWAIT_RESULT_TIMEOUT = 110f;

        private const float AWAIT_RESULT_INTERVAL = 10f;

        private const float AWAIT_LOGIN_TIMEOUT = 7f;
    }
}
