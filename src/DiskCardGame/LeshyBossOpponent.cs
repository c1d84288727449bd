/*
 * Plays a three-life boss whose phases follow the remaining lives. While more than one life
 * remains, each opponent upkeep alternates between putting on the next mask (spawning that boss's
 * behaviour component and fading in its music track) and using it, then taking it off. Dropping to
 * two lives adds blocker cards and schedules the save file's usable deathcards. Dropping to one
 * removes the masks and places the giant moon card. Losing the last life ends the battle into a
 * victory feast node. Four audio loop sources are shared across all of this: source 0 is the base
 * track and sources 1 to 3 belong to the masks in maskBossTypes order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
    public class LeshyBossOpponent : Part1BossOpponent
    {
        /// <summary>
        /// Created by InitializeMaskOrbiter at the end of the intro; mask methods dereference it,
        /// so they assume the intro has finished.
        /// </summary>
        private LeshyMaskOrbiter maskOrbiter;

        /// <summary>
        /// Starts at NoMask, the enum's first value, so the first AdvanceMaskState puts a mask on.
        /// </summary>
        private MaskState maskState;

        /// <summary>
        /// Index into maskBossTypes and into the orbiter's mask parents; starts at 0, so the first
        /// mask is the prospector.
        /// </summary>
        private int currentMaskIndex;

        /// <summary>
        /// Null until the first SwitchToMask; CleanUpCurrentMask only acts when it is set.
        /// </summary>
        private Transform currentMask;

        private List<Opponent.Type> maskBossTypes;

        private const int NUM_MASKS_AUDIO = 3;

        protected override string DefeatedPlayerDialogue => "You made it so far...";

        public override int StartingLives => 3;

        public override bool GiveCurrencyOnDefeat => false;

        public LeshyBossOpponent()
        {
            // The order fixes three things at once: orbiter positions, the cycle order, and music
            // sources (prospector 1, angler 2, trapper 3, as used in SwitchToMask).
            maskBossTypes = new List<Type>
            {
                Type.ProspectorBoss,
                Type.AnglerBoss,
                Type.TrapperTraderBoss
            };
        }

        public override IEnumerator IntroSequence(EncounterData encounter)
        {
            // The rematch voice line plays only once the boss has been beaten on this save.
            if (StoryEventsData.EventCompleted(StoryEvent.LeshyDefeated))
            {
                VoiceOverPlayer.Instance.PlayVoiceOver("Well, looks like I'll have to beat him again.", "VO_beathimagain", VoiceOverPlayer.VOCameraAnim.MediumRefocus, StoryEvent.LukeVOLeshyRematch);
            }

            yield return new WaitForSeconds(0.5f);
            // All four loops start muted here, so the next volume call is what makes the music
            // audible.
            InitializeAudioSources();
            yield return new WaitForSeconds(0.25f);
            // Fades loop volume up to 1 over half a second after InitializeAudioSources muted
            // every source.
            AudioController.Instance.SetLoopVolume(1f, 0.5f);
            yield return new WaitForSeconds(1f);
            yield return TextDisplayer.Instance.PlayDialogueEvent("LeshyBossIntro1", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait);
            yield return new WaitForSeconds(0.75f);
            yield return base.IntroSequence(encounter);
            yield return new WaitForSeconds(0.25f);
            yield return TextDisplayer.Instance.PlayDialogueEvent("LeshyBossAddCandle", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait);
            yield return new WaitForSeconds(0.4f);
            // The candle that BlowOutCandle later extinguishes is brought in here, after the base
            // intro.
            this.bossSkull.EnterHand();
            yield return new WaitForSeconds(3.5f); // wait for candle to light
            ViewManager.Instance.SwitchToView(View.Default, false, true);
            AudioController.Instance.PlaySound2D("moon_drop", MixerGroup.TableObjectsSFX, 0.75f);
            yield return new WaitForSeconds(0.1f);
            SpawnScenery("MoonTableEffects");
            yield return new WaitForSeconds(3f);
            // The orbiter is built last, so it exists before the first opponent upkeep calls
            // AdvanceMaskState.
            InitializeMaskOrbiter();
            yield return new WaitForSeconds(1f);
        }

        public override IEnumerator LifeLostSequence()
        {
            // Zero lives means the final defeat, so the base life-lost sequence is skipped
            // entirely.
            if (NumLives == 0)
            {
                // Player input stays off for the rest of the ending.
                InteractionCursor.Instance.InteractionDisabled = true;
                yield return new WaitForSeconds(0.5f);
                ViewManager.Instance.SwitchToView(View.BossSkull, false, true);
                yield return new WaitForSeconds(1.5f);
                // The callback runs when the candle goes out, turning the screen near black and
                // stopping all music at that moment.
                this.bossSkull.BlowOutCandle(NumLives, () =>
                {
                    UIManager.Instance.Effects.GetEffect<ScreenColorEffect>().SetColor(GameColors.Instance.nearBlack);
                    UIManager.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(1f, float.MaxValue);
                    AudioController.Instance.StopAllLoops();
                    InteractionCursor.Instance.SetHidden(true);
                });
                yield return new WaitForSeconds(3f);
                // Routes the game to a victory feast node once the battle closes.
                TurnManager.Instance.PostBattleSpecialNode = new VictoryFeastNodeData();
                (GameFlowManager.Instance.SpecialSequencer as FinaleGameFlowSequencer).TrySetTutorialFlag(); // To save tutorial complete flag
                // Mutes every sound globally, not just the loops.
                AudioListener.volume = 0f;
            }
            else
            {
                // One life left means the moon phase is next; loops stop 1.25 seconds later, and
                // StartMoonPhaseAudio restarts them.
                if (NumLives == 1)
                    CustomCoroutine.WaitThenExecute(1.25f, new Action(() => AudioController.Instance.StopAllLoops()));

                yield return base.LifeLostSequence();
            }
        }

        /// <summary>
        /// Each mask spans two opponent upkeeps. Trace from the start: upkeep 1 equips mask 0
        /// (prospector); upkeep 2 activates it, removes it and moves to index 1; upkeep 3 equips
        /// the angler, and so on, wrapping after index 2. Nothing happens at one life.
        /// </summary>
        public IEnumerator AdvanceMaskState()
        {
            // first time advancing means switching from no mask to first mask
            if (NumLives > 1)
            {
                switch (this.maskState)
                {
                    case MaskState.NoMask:
                        yield return SwitchToMask(currentMaskIndex);
                        maskState = MaskState.MaskEquipped;
                        break;
                    case MaskState.MaskEquipped:
                        yield return ActivateCurrentMask();
                        yield return new WaitForSeconds(0.1f);
                        yield return CleanUpCurrentMask();
                        IncrementMaskIndex();
                        maskState = MaskState.NoMask;
                        break;
                }
            }
        }

        protected override IEnumerator StartNewPhaseSequence()
        {
            // Every phase change drops the remaining turn plan; lives other than 2 or 1 get only
            // this.
            TurnPlan.Clear();

            switch (this.NumLives)
            {
                // Only do the cool animation sequences during the second and third phases.
                case 2:
                    yield return StartDeathcardPhase();
                    break;
                case 1:
                    yield return StartMoonPhase();
                    break;
            }
        }

        private IEnumerator StartDeathcardPhase()
        {
            ViewManager.Instance.SwitchToView(View.OpponentQueue, false, false);
            yield return new WaitForSeconds(0.1f);

            // The queue is cleared before blockers are placed and the new plan is queued.
            yield return ClearQueue();

            yield return new WaitForSeconds(0.1f);
            // Iterates a copy of the slots, so creating cards inside the loop does not disturb the
            // enumeration.
            foreach (CardSlot slot in BoardManager.Instance.OpponentSlotsCopy)
            {
                // A blocker fills an empty opponent slot only when the facing player card has
                // positive attack and lacks SplitStrike.
                if (slot.Card == null && slot.opposingSlot.Card != null && slot.opposingSlot.Card.Attack > 0 && !slot.opposingSlot.Card.HasAbility(Ability.SplitStrike))
                {
                    // A flying attacker gets a Tree and any other gets a Stump.
                    string blockerName = slot.opposingSlot.Card.HasAbility(Ability.Flying) ? "Tree" : "Stump";
                    yield return BoardManager.Instance.CreateCardInSlot(CardLoader.GetCardByName(blockerName), slot, 0.1f, false);
                }
            }
            yield return new WaitForSeconds(0.1f);

            yield return TextDisplayer.Instance.PlayDialogueEvent("LeshyBossDeathcards1", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait);

            List<CardInfo> allDeathcards = this.CreateUsableDeathcards();
            // Shuffled before distribution, so which deathcard lands on which turn varies.
            allDeathcards = new List<CardInfo>(allDeathcards.Randomize());

            // Eight turns are planned, but cards go only into turns 0, 1, 2, 4 and 6, at most
            // 2+1+1+2+1 = 7 cards. With 3 deathcards, turn 0 gets two, turn 1 gets one, and every
            // later turn stays empty.
            List<List<CardInfo>> turnsList = new List<List<CardInfo>>
            {
                new List<CardInfo>(),
                new List<CardInfo>(),
                new List<CardInfo>(),
                new List<CardInfo>(),
                new List<CardInfo>(),
                new List<CardInfo>(),
                new List<CardInfo>(),
                new List<CardInfo>()
            };

            TryAddDeathCardsToTurn(2, allDeathcards, turnsList[0]);
            TryAddDeathCardsToTurn(1, allDeathcards, turnsList[1]);
            TryAddDeathCardsToTurn(1, allDeathcards, turnsList[2]);
            TryAddDeathCardsToTurn(2, allDeathcards, turnsList[4]);
            TryAddDeathCardsToTurn(1, allDeathcards, turnsList[6]);

            ReplaceAndAppendTurnPlan(turnsList);

            yield return this.QueueNewCards(true, true);
            yield return new WaitForSeconds(0.1f);
            yield return TextDisplayer.Instance.PlayDialogueEvent("LeshyBossDeathcards2", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait);
        }

        private IEnumerator StartMoonPhase()
        {
            // The board, the queue and any worn mask are cleared before the moon arrives.
            yield return this.ClearBoard();
            yield return this.ClearQueue();
            yield return CleanUpCurrentMask();

            yield return new WaitForSeconds(0.5f);
            // The orbiter rises 3 units over half a second and is deactivated only when that tween
            // finishes.
            Tween.Position(this.maskOrbiter.transform, this.maskOrbiter.transform.position + Vector3.up * 3, 0.5f, 0f, Tween.EaseIn, Tween.LoopType.None, null, () =>
            {
                this.maskOrbiter.gameObject.SetActive(false);
            });

            yield return new WaitForSeconds(0.75f);
            Singleton<OpponentAnimationController>.Instance.SetBodyRotation(new Vector3(10f, 180f, 0f), 0.3f);
            yield return new WaitForSeconds(0.25f);
            ViewManager.Instance.SwitchToView(View.DefaultUpwards, false, true);
            yield return new WaitForSeconds(0.4f);
            yield return TextDisplayer.Instance.PlayDialogueEvent("LeshyBossMoon1", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait);

            StartMoonPhaseAudio();
            LeshyAnimationController.Instance.LeftArm.PlayAnimation("takephoto_high");
            // The 2.49 second wait lines the flash up with the photo animation.
            yield return new WaitForSeconds(2.49f);

            AudioController.Instance.PlaySound2D("camera_flash_shorter", MixerGroup.TableObjectsSFX, 0.75f);
            UIManager.Instance.Effects.GetEffect<ScreenColorEffect>().SetColor(GameColors.Instance.nearWhite);
            // A full near-white screen covers the scenery swap that follows.
            UIManager.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(1f, 100f);

            yield return new WaitForSeconds(0.1f);

            // The table scenery is destroyed while the screen is white.
            this.DestroyScenery();
            ExplorableAreaManager.Instance.SetHangingLightColors(GameColors.Instance.darkPurple, GameColors.Instance.purple);
            // The white overlay is then faded back out.
            UIManager.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(0, 6f);

            yield return new WaitForSeconds(1f);

            Singleton<OpponentAnimationController>.Instance.ResetBodyRotation(0.25f);
            LeshyAnimationController.Instance.LeftArm.SetHidden(true);

            yield return new WaitForSeconds(0.5f);

            ViewManager.Instance.SwitchToView(View.Default, false, false);
            // The giant moon card goes into the first opponent slot.
            yield return BoardManager.Instance.CreateCardInSlot(CardLoader.GetCardByName("!GIANTCARD_MOON"), BoardManager.Instance.OpponentSlotsCopy[0], 0.2f, true);

            yield return new WaitForSeconds(0.2f);

            AudioController.Instance.PlaySound3D("map_slam", MixerGroup.TableObjectsSFX, BoardManager.Instance.transform.position);

            yield return new WaitForSeconds(1f);
            yield return TextDisplayer.Instance.PlayDialogueEvent("LeshyBossMoon2", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait);
        }

        /// <summary>
        /// Takes cards from the front and removes them, so successive calls never reuse a card.
        /// When the list runs out, the turn simply gets fewer cards or none.
        /// </summary>
        private void TryAddDeathCardsToTurn(int numCards, List<CardInfo> deathCards, List<CardInfo> turnList)
        {
            for (int i = 0; i < numCards; i++)
            {
                if (deathCards.Count > 0)
                {
                    turnList.Add(deathCards[0]);
                    deathCards.RemoveAt(0);
                }
            }
        }

        private List<CardInfo> CreateUsableDeathcards()
        {
            List<CardInfo> deathcards = new List<CardInfo>();
            foreach (CardModificationInfo mod in SaveManager.SaveFile.deathCardMods)
            {
                // A deathcard is kept only if every ability on its mod is opponent-usable; a mod
                // with no abilities passes.
                if (!mod.abilities.Exists(x => !AbilitiesUtil.GetInfo(x).opponentUsable))
                {
                    CardInfo deathcard = CardLoader.CreateDeathCard(mod);
                    deathcards.Add(deathcard);
                }
            }
            return deathcards;
        }

        private void InitializeMaskOrbiter()
        {
            GameObject orbiterObject = GameObject.Instantiate(ResourceBank.Get<GameObject>("Prefabs/Environment/TableEffects/MaskOrbiter"));
            maskOrbiter = orbiterObject.GetComponent<LeshyMaskOrbiter>();
            maskOrbiter.SpawnMasks(maskBossTypes);
        }

        /// <summary>
        /// Sets the index first, because later lines read currentMaskIndex.
        /// </summary>
        private IEnumerator SwitchToMask(int index)
        {
            currentMaskIndex = index;
            ViewManager.Instance.SwitchToView(View.DefaultUpwards, false, false);
            yield return new WaitForSeconds(0.1f);
            Singleton<OpponentAnimationController>.Instance.SetHeadSteady(true);
            // The orbiter stops spinning and turns so the chosen mask faces forward.
            yield return maskOrbiter.RotateToMaskIndex(index);
            yield return new WaitForSeconds(0.1f);

            // The detached mask is parented to the face and nudged 0.5 units forward.
            currentMask = maskOrbiter.DetachMask(currentMaskIndex);
            LeshyAnimationController.Instance.ParentObjectToFace(currentMask);
            Tween.Position(currentMask, currentMask.position + Vector3.forward * 0.5f, 0.1f, 0f, Tween.EaseInOut);

            // Each mask adds its boss behaviour component and fades in its own track. The angler
            // also aims its hook right away, so the target is visible for a turn before
            // ActivateAngler pulls it.
            switch (maskBossTypes[currentMaskIndex])
            {
                case Opponent.Type.ProspectorBoss:
                    FadeInSecondaryTrack(1);
                    this.InstantiateBossBehaviour<PickAxeSlam>();
                    break;
                case Opponent.Type.AnglerBoss:
                    FadeInSecondaryTrack(2);
                    this.InstantiateBossBehaviour<FishHookGrab>();
                    yield return new WaitForSeconds(1f);
                    yield return AimAnglerHook();
                    break;
                case Opponent.Type.TrapperTraderBoss:
                    FadeInSecondaryTrack(3);
                    this.InstantiateBossBehaviour<TradeCardsForPelts>();
                    break;
            }
            yield return new WaitForSeconds(1f);
        }

        private IEnumerator ActivateCurrentMask()
        {
            // Each Activate method looks up the component SwitchToMask added for the same index,
            // so the two switches must stay in step with maskBossTypes.
            switch (maskBossTypes[currentMaskIndex])
            {
                case Opponent.Type.ProspectorBoss:
                    yield return ActivateProspector();
                    break;
                case Opponent.Type.AnglerBoss:
                    yield return ActivateAngler();
                    break;
                case Opponent.Type.TrapperTraderBoss:
                    yield return ActivateTrader();
                    break;
            }
        }

        private IEnumerator CleanUpCurrentMask()
        {
            // Skips everything when no mask has been detached yet, e.g. a moon phase reached
            // before the first mask.
            if (currentMask != null)
            {
                // Starts the fade before the mask returns, so the mask's track dies away over
                // three seconds.
                FadeOutSecondaryTracks();
                ViewManager.Instance.SwitchToView(View.DefaultUpwards, false, false);
                yield return new WaitForSeconds(0.5f);
                maskOrbiter.ReturnMaskToParent(currentMask, currentMaskIndex);
                Singleton<OpponentAnimationController>.Instance.SetHeadSteady(false);
                maskOrbiter.ResumeRotation();
                CleanUpBossBehaviours();
                // Arms are hidden after one second, while the coroutine itself returns after 0.45
                // seconds.
                CustomCoroutine.WaitThenExecute(1f, new Action(LeshyAnimationController.Instance.HideArms));
                yield return new WaitForSeconds(0.45f);
            }
        }

        private void IncrementMaskIndex()
        {
            currentMaskIndex++;
            // Wraps past the last entry, e.g. 2 becomes 3, which exceeds Count - 1 = 2, so it
            // resets to 0.
            if (currentMaskIndex > maskBossTypes.Count - 1)
                currentMaskIndex = 0;
        }

        private void InitializeAudioSources()
        {
            // Source 0 holds the base track, and sources 1 to 3 hold the mask tracks in
            // maskBossTypes order.
            AudioController.Instance.SetLoopAndPlay("part1_finale_boss", 0, true, true);
            AudioController.Instance.SetLoopAndPlay("part1_finale_boss_prospector", 1, true, true);
            AudioController.Instance.SetLoopAndPlay("part1_finale_boss_angler", 2, true, true);
            AudioController.Instance.SetLoopAndPlay("part1_finale_boss_trapper", 3, true, true);

            // All four loops are muted and jumped to 1.75 seconds so they play in sync; fading one
            // in later keeps it aligned.
            for (int i = 0; i < 4; i++)
            {
                AudioController.Instance.SetLoopVolumeImmediate(0f, i);
                AudioController.Instance.GetLoopSource(i).time = 1.75f;
            }
        }

        private void FadeOutSecondaryTracks()
        {
            // Starts at 1 so the base track on source 0 is untouched, and fades only sources that
            // are currently audible.
            for (int i = 1; i < 4; i++)
            {
                if (AudioController.Instance.GetLoopSource(i).volume > 0f)
                    AudioController.Instance.SetLoopVolume(0f, 3f, i, true);
            }
        }

        private void FadeInSecondaryTrack(int index)
        {
            // A mask track comes in at 0.3 volume over 1.5 seconds, under the base track.
            AudioController.Instance.SetLoopVolume(0.3f, 1.5f, index, true);
        }

        private void StartMoonPhaseAudio()
        {
            AudioController.Instance.SetLoopAndPlay("part1_finale_boss", 0, true, true);
            // The base track restarts 125 seconds in. Both loops are muted, then faded over five
            // seconds: the base track to 1 and the moon track on source 1 to 0.5.
            AudioController.Instance.BaseLoopSource.time = 125f;
            AudioController.Instance.SetLoopVolumeImmediate(0f, 0);
            AudioController.Instance.SetLoopAndPlay("part1_finale_boss_moon", 1, true, true);
            AudioController.Instance.SetLoopVolumeImmediate(0f, 1);
            AudioController.Instance.SetLoopVolume(1f, 5f, 0, false);
            AudioController.Instance.SetLoopVolume(0.5f, 5f, 1, false);
        }

        private IEnumerator ActivateTrader()
        {
            // Uses the TradeCardsForPelts component added when the trader mask was equipped.
            yield return GetComponent<TradeCardsForPelts>().TradePhase(1, 1, 2, 1, "", "");
        }

        private IEnumerator ActivateProspector()
        {
            // Strikes each occupied player slot in turn; empty slots are skipped.
            foreach (CardSlot slot in BoardManager.Instance.PlayerSlotsCopy)
            {
                if (slot.Card != null)
                    yield return GetComponent<PickAxeSlam>().StrikeCardSlot(slot);
            }
        }

        private IEnumerator AimAnglerHook()
        {
            yield return GetComponent<FishHookGrab>().AimHookAtRandomSlot();
            yield return new WaitForSeconds(0.25f);
        }

        private IEnumerator ActivateAngler()
        {
            yield return GetComponent<FishHookGrab>().PullHook();
            yield return new WaitForSeconds(0.25f);
        }

        public IEnumerator OnOtherCardResolve(PlayableCard otherCard)
        {
            // The component exists only once the angler mask has gone on; without it the event is
            // ignored.
            FishHookGrab hookGrab = GetComponent<FishHookGrab>();
            if (hookGrab != null)
                yield return hookGrab.OnOtherCardResolved(otherCard);
        }

        public IEnumerator OnOtherCardAssignedToSlot(PlayableCard otherCard)
        {
            FishHookGrab hookGrab = GetComponent<FishHookGrab>();
            if (hookGrab != null)
                yield return hookGrab.OnOtherCardAssignedToSlot(otherCard);
        }

        protected override void SetSceneEffectsShown(bool showEffects)
        {
            if (showEffects)
            {
                // A purple copy at half alpha is passed as one of the table colours.
                Color halfPurple = GameColors.Instance.purple;
                halfPurple.a = 0.5f;
                // Showing effects recolours the table and hides the west wall; hiding them
                // restores both.
                TableVisualEffectsManager.Instance.ChangeTableColors(GameColors.Instance.purple, GameColors.Instance.lightPurple, GameColors.Instance.marigold, halfPurple, GameColors.Instance.purple, GameColors.Instance.marigold, GameColors.Instance.gray, GameColors.Instance.gray, GameColors.Instance.lightGray);
                (ExplorableAreaManager.Instance as CabinManager).SetWestWallHidden(true);
            }
            else
            {
                TableVisualEffectsManager.Instance.ResetTableColors();
                (ExplorableAreaManager.Instance as CabinManager).SetWestWallHidden(false);
            }
        }

        /// <summary>
        /// AdvanceMaskState alternates between these two values.
        /// </summary>
        public enum MaskState
        {
            NoMask,
            MaskEquipped,
        }
    }
}
