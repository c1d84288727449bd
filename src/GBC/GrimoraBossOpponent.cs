/*
 * Runs this boss's board-wipe phase. When a new phase starts, every player card on the board is
 * killed and comes back to the hand as a free zombie with 0 attack and 1 health. An extra Zombie
 * card is then queued on the opponent's side. Start must run before a phase starts. It creates the
 * hidden quill UI animation and loads the zombie card backgrounds, which OnZombieCardSpawned
 * applies to each returned card.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;

namespace GBC
{
    public class GrimoraBossOpponent : PixelBossOpponent
    {
        public QuillUIAnimation QuillAnimation
        {
            get;
            private set;
        }

        protected override string DefeatedDialogueEventId
        {
            get
            {
                return "GrimoraBossBattleDefeated";
            }
        }

        protected override TextBox.Style TextBoxStyle
        {
            get
            {
                return TextBox.Style.Undead;
            }
        }

        private void Start()
        {
            this.SpawnQuillAnim();
            this.zombieCardBackground = ResourceBank.Get<Sprite>("Art/GBC/Cards/pixel_card_empty_zombie");
            this.zombieRareCardBackground = ResourceBank.Get<Sprite>("Art/GBC/Cards/PixelRareCards/pixel_card_empty_rare_zombie");
        }

        private void SpawnQuillAnim()
        {
            GameObject original = ResourceBank.Get<GameObject>("Prefabs/GBCUI/OpponentSpecific/QuillUIAnim");
            GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(original);
            this.QuillAnimation = gameObject.GetComponent<QuillUIAnimation>();
            // Kept inactive until QuillAnimation.Play is called during the phase change.
            this.QuillAnimation.gameObject.SetActive(false);
        }

        protected override IEnumerator StartNewPhaseSequence()
        {
            yield return ReanimatePlayerBoardSequence();
            yield break;
        }

        private IEnumerator ReanimatePlayerBoardSequence()
        {
            yield return Singleton<DialogueHandler>.Instance.PlayDialogueEvent("GrimoraBossBoardWipe1", TextBoxStyle, DialogueSpeaker, null, TextBox.ScreenPosition.ForceTop, true);
            // Names are taken before each card dies, so the later loop can rebuild them from the
            // card loader. Two cards with the same name add two entries.
            List<string> deadCardNames = new List<string>();
            foreach (CardSlot playerSlots in Singleton<BoardManager>.Instance.PlayerSlotsCopy)
            {
                if (playerSlots.Card != null)
                {
                    CardInfo cardInfo = playerSlots.Card.Info;
                    deadCardNames.Add(cardInfo.name);
                    yield return playerSlots.Card.Die(false, null, true);
                }
            }
            // This story flag is set after the voice-over and camera move, so they play once per
            // save.
            if (!StoryEventsData.EventCompleted(StoryEvent.LukeVOPart2Grimora))
            {
                Singleton<VideoCameraRig>.Instance.VOPlayer.PlayVoiceOver("Aw fuck.", "VO_awfuck");
                yield return new WaitForSeconds(0.1f);
                Singleton<VideoCameraRig>.Instance.PlayCameraAnim("refocus_medium");
                yield return new WaitForSeconds(0.25f);
                StoryEventsData.SetEventCompleted(StoryEvent.LukeVOPart2Grimora, false, true);
            }
            // Passes the current turn number to the quill animation.
            yield return QuillAnimation.Play("All Your Cards", 1, Singleton<TurnManager>.Instance.TurnNumber, "Grimora", 1f);
            yield return Singleton<DialogueHandler>.Instance.PlayDialogueEvent("GrimoraBossBoardWipe2", TextBoxStyle, DialogueSpeaker, null, TextBox.ScreenPosition.ForceTop, true);
            foreach (string text in deadCardNames)
            {
                // Each card is a fresh copy from the loader, so mods the dead card had are not
                // carried back.
                CardInfo cardByName = CardLoader.GetCardByName(text);
                CardModificationInfo cardModificationInfo = new CardModificationInfo();
                // The mod cancels the printed stats. For example, a 2-attack, 3-health, 1-blood
                // card gets -2 attack, -2 health and -1 blood, leaving a free 0/1 card.
                cardModificationInfo.attackAdjustment = -cardByName.Attack;
                cardModificationInfo.healthAdjustment = -cardByName.Health + 1;
                cardModificationInfo.bloodCostAdjustment = -cardByName.BloodCost;
                cardModificationInfo.bonesCostAdjustment = -cardByName.BonesCost;
                cardModificationInfo.energyCostAdjustment = -cardByName.EnergyCost;
                cardModificationInfo.nullifyGemsCost = true;
                cardByName.Mods.Add(cardModificationInfo);
                // The callback swaps in the zombie backgrounds once each card is spawned into the
                // hand.
                yield return Singleton<CardSpawner>.Instance.SpawnCardToHand(cardByName, null, 0.25f, new Action<PlayableCard>(this.OnZombieCardSpawned));
            }
            yield return new WaitForSeconds(0.5f);
            // Keeps the slots from GetSlots(false) that hold no card and are not already queued,
            // so the Zombie cannot stack on a pending card.
            List<CardSlot> freeSlots = Singleton<BoardManager>.Instance.GetSlots(false).FindAll((CardSlot x) => x.Card == null && !this.QueuedSlots.Contains(x));
            if (freeSlots.Count > 0)
            {
                // Random.Range with integer bounds excludes the upper bound, so every index in the
                // list can be picked.
                CardSlot slot = freeSlots[UnityEngine.Random.Range(0, freeSlots.Count)];
                yield return QueueCard(CardLoader.GetCardByName("Zombie"), slot, true, true, true);
                yield return new WaitForSeconds(0.5f);
            }
            yield break;
        }
        private void OnZombieCardSpawned(PlayableCard card)
        {
            PixelCardDisplayer componentInChildren = card.GetComponentInChildren<PixelCardDisplayer>();
            componentInChildren.ReplaceBackgroundSprites(this.zombieCardBackground, this.zombieRareCardBackground);
        }

        private Sprite zombieCardBackground;

        private Sprite zombieRareCardBackground;
    }
}
