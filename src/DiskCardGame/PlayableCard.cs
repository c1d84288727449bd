/*
 * Represents a card instance in play, in hand, on the board or waiting in the opponent's queue. It
 * derives its live attack, health and energy cost on every read from its CardInfo, its list of
 * temporary modifications and passive effects from other cards and held gems. The temporary-mod
 * list is the shared state that feeds the stat sums, the abilities registered with the
 * CardTriggerHandler and the render info. ManagedUpdate polls the derived stats each frame and
 * redraws when they change. Combat runs as coroutines: TakeDamage can call Die, and Die fires its
 * triggers before unassigning the slot and scheduling destruction once the global trigger stack is
 * empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    public class PlayableCard : Card
    {
        public bool AttackedThisTurn { get; set; }

        /// <summary>
        /// Set only by OnPlayed, from the TurnManager's turn counter at the moment of play.
        /// </summary>
        public int TurnPlayed { get; private set; }

        /// <summary>
        /// Changed only through SetIsOpponentCard. Several checks use it to pick which side's slots
        /// to search, such as the ExplodeGems lookup and the TriStrike sort.
        /// </summary>
        public bool OpponentCard { get; private set; }

        public bool InHand
        {
            get
            {
                // A linear search of the player's hand list, so a card held by the opponent is
                // never reported as in hand.
                return Singleton<PlayerHand>.Instance.CardsInHand.Contains(this);
            }
        }

        public bool OnBoard
        {
            get
            {
                // Slot falls back to QueuedSlot when the real slot is null, so this test separates
                // placed cards from queued ones. With slot null and QueuedSlot A, Slot returns A
                // and A != A is false. With slot B and no queue, the result is true.
                return this.Slot != null && this.Slot != this.QueuedSlot;
            }
        }

        public bool InOpponentQueue
        {
            get
            {
                // True while a queue slot is assigned, even if Slot also reports that queue slot.
                return this.QueuedSlot != null;
            }
        }

        public int EnergyCost
        {
            get
            {
                // Example: a base cost of 3 on a gemified card while a blue gem is held gives 2. A
                // base cost of 0 would become -1, and the clamp below returns 0.
                int energyCost = this.Info.EnergyCost;
                if (this.Info.Gemified && Singleton<ResourcesManager>.Instance.HasGem(GemType.Blue))
                {
                    energyCost--;
                }
                return Mathf.Max(0, energyCost);
            }
        }

        public PlayableCardStatus Status { get; set; }

        public int Attack
        {
            get
            {
                // Base attack plus the summed temporary-mod adjustments plus the passive board
                // buffs, clamped at zero. A base of 1 with a -2 mod gives 0, not -1. Because the
                // passive buffs are computed on each read, a neighbour moving changes this value
                // with no event on this card.
                return Mathf.Max(0, this.Info.Attack + this.GetAttackModifications() + this.GetPassiveAttackBuffs());
            }
        }

        public int MaxHealth
        {
            get
            {
                // Not clamped, so large negative health mods can make this value zero or negative.
                return this.Info.Health + this.GetHealthModifications() + this.GetPassiveHealthBuffs();
            }
        }

        public int Health
        {
            get
            {
                // Damage is stored as a running total and subtracted from the live MaxHealth.
                // Removing a health mod can therefore lower Health without new damage: max 3 with
                // damage 2 gives 1, and dropping a +1 mod gives 0.
                return Mathf.Max(0, this.MaxHealth - this.Status.damageTaken);
            }
        }

        public bool Dead { get; set; }

        public float SlotHeightOffset { get; set; }

        public bool CanBeSacrificed
        {
            get
            {
                // Face-down cards can never be sacrificed, whatever their CardInfo allows.
                return !this.FaceDown && this.Info.Sacrificable;
            }
        }

        public int PowerLevel
        {
            get
            {
                // Attack is weighted double, then health and the powerLevel of every base and
                // temporary ability are added, with duplicates counted each time. Example: attack
                // 2, health 3 and one ability of power 1 give 4 + 3 + 1 = 8.
                int abilitiesPower = 0;
                this.Info.Abilities.ForEach(delegate(Ability a)
                {
                    abilitiesPower += AbilitiesUtil.GetInfo(a).powerLevel;
                });
                foreach (CardModificationInfo cardModificationInfo in this.TemporaryMods)
                {
                    foreach (Ability ability in cardModificationInfo.abilities)
                    {
                        abilitiesPower += AbilitiesUtil.GetInfo(ability).powerLevel;
                    }
                }
                return this.Attack * 2 + this.Health + abilitiesPower;
            }
        }

        public List<CardModificationInfo> TemporaryMods
        {
            get
            {
                return this.temporaryMods;
            }
            set
            {
                // Replaces the list reference directly. Unlike AddTemporaryMod, this does not
                // register abilities with the TriggerHandler or redraw the card.
                this.temporaryMods = value;
            }
        }

        public CardSlot Slot
        {
            get
            {
                // A queued card has no real slot, so it reports its queue slot here. OnBoard
                // relies on this fallback.
                if (this.slot == null)
                {
                    return this.QueuedSlot;
                }
                return this.slot;
            }
            set
            {
                this.slot = value;
            }
        }

        public CardSlot QueuedSlot { get; set; }

        public bool OriginatedFromQueue { get; set; }

        public CardTriggerHandler TriggerHandler { get; private set; }

        private void Awake()
        {
            // Status and TriggerHandler exist only after Awake. Stat getters read
            // Status.damageTaken and ability methods use TriggerHandler, so neither can be used
            // before this runs.
            this.Status = new PlayableCardStatus();
            this.TriggerHandler = base.gameObject.AddComponent<CardTriggerHandler>();
        }

        public override void ManagedUpdate()
        {
            // Reading these getters also recomputes the passive buffs, so board changes made by
            // other cards are noticed here within a frame.
            int attack = this.Attack;
            int health = this.Health;
            int energyCost = this.EnergyCost;
            // Energy cost is tracked too, because a gem gained or lost changes it with nothing
            // done to this card.
            if (this.lastFrameAttack != attack || this.lastFrameHealth != health || this.lastFrameEnergyCost != energyCost)
            {
                this.OnStatsChanged();
            }
            this.lastFrameAttack = attack;
            this.lastFrameHealth = health;
            this.lastFrameEnergyCost = energyCost;
        }

        public override void SetInfo(CardInfo info)
        {
            base.SetInfo(info);
            // Seeds the attack and health baselines from the new info so the next ManagedUpdate
            // compares against the transformed stats, then redraws right away.
            this.lastFrameAttack = this.Attack;
            this.lastFrameHealth = this.Health;
            this.OnStatsChanged();
        }

        public override void ExitBoard(float tweenLength, Vector3 destinationOffset)
        {
            // The slot reference is cleared before the base exit tween starts, so the slot is free
            // while the card animates away.
            this.UnassignFromSlot();
            base.ExitBoard(tweenLength, destinationOffset);
        }

        public override void AddPermanentBehaviour<T>()
        {
            // Permanent behaviours go to the trigger handler rather than to a CardInfo, so they
            // stay with this instance.
            this.TriggerHandler.AddPermanentlyAttachedBehaviour<T>();
        }

        public bool CanPlay()
        {
            // Every condition must hold, and they are checked in order with short-circuiting:
            // blood against the available sacrifice value, bones, energy after the blue-gem
            // discount, each required gem, and finally whether sacrificing would leave a free slot
            // for this card on a copy of the player's slots.
            return this.Info.BloodCost <= Singleton<BoardManager>.Instance.AvailableSacrificeValue && this.Info.BonesCost <= Singleton<ResourcesManager>.Instance.PlayerBones && this.EnergyCost <= Singleton<ResourcesManager>.Instance.PlayerEnergy && this.GemsCostRequirementMet() && Singleton<BoardManager>.Instance.SacrificesCreateRoomForCard(this, Singleton<BoardManager>.Instance.PlayerSlotsCopy);
        }

        public void UpdateHandPosition(Vector3 handPos)
        {
            // Moves a fixed fraction of the remaining distance each call and keeps the current z.
            // At 60 fps the factor is about 8/60 ≈ 0.13, so the card eases in rather than
            // snapping.
            base.transform.localPosition = Vector3.Lerp(base.transform.localPosition, new Vector3(handPos.x, handPos.y, base.transform.localPosition.z), Time.deltaTime * 8f);
        }

        public void OnUpkeep(bool playerUpkeep)
        {
            // FindAll builds a separate list first, so the removals below do not change the list
            // being enumerated. Each removal redraws, and null entries are skipped.
            this.TemporaryMods.FindAll((CardModificationInfo x) => x != null && x.RemoveOnUpkeep).ForEach(delegate(CardModificationInfo x)
            {
                this.RemoveTemporaryMod(x, true);
            });
        }

        public void OnPlayed()
        {
            this.TurnPlayed = Singleton<TurnManager>.Instance.TurnNumber;
            // Records the card as learned and refreshes board visuals such as hovering and shield.
            ProgressionData.SetCardLearned(this.Info);
            this.UpdateFaceUpOnBoardEffects();
        }

        public void UnassignFromSlot()
        {
            // Only a card that really sits on a board slot clears that slot's card reference. A
            // queued card is left alone, and this card's own slot field is not reset.
            if (this.OnBoard)
            {
                this.Slot.Card = null;
            }
        }

        public void OnStatsChanged()
        {
            this.UpdateStatsText();
            // Attack text turns dark blue only for passive buffs or VARIABLE_STAT mods. Other
            // temporary-mod attack adjustments leave it black.
            this.RenderInfo.attackTextColor = ((this.GetPassiveAttackBuffs() + this.GetStatIconAttackBuffs() != 0) ? GameColors.Instance.darkBlue : Color.black);
            // The render info holds the same list object, so later changes to the mods are visible
            // to rendering.
            this.RenderInfo.temporaryMods = this.temporaryMods;
            this.RenderCard();
            if (this.OnBoard)
            {
                this.UpdateFaceUpOnBoardEffects();
            }
        }

        public void UpdateFaceUpOnBoardEffects()
        {
            // Hovering is shown only for face-up flyers. The overclock look appears for PermaDeath
            // or for any mod from an overclock.
            this.Anim.SetHovering(this.HasAbility(Ability.Flying) && !this.FaceDown);
            this.Anim.SetShielded(this.HasShield());
            this.Anim.SetOverclocked(this.HasAbility(Ability.PermaDeath) || this.TemporaryMods.Exists((CardModificationInfo x) => x.fromOverclock));
            // After a DeathShield card loses its shield, the ability is hidden from the card face
            // once. The Contains guard stops repeated calls from adding duplicates.
            if (!this.Status.hiddenAbilities.Contains(Ability.DeathShield) && this.HasAbility(Ability.DeathShield) && this.Status.lostShield)
            {
                this.Status.hiddenAbilities.Add(Ability.DeathShield);
                this.RenderCard();
            }
            // True when a slot on this card's own side holds a live card with ExplodeGems.
            bool cardsExplodeGems = (this.OpponentCard ? Singleton<BoardManager>.Instance.OpponentSlotsCopy : Singleton<BoardManager>.Instance.PlayerSlotsCopy).Find((CardSlot x) => x.Card != null && !x.Card.Dead && x.Card.HasAbility(Ability.ExplodeGems));
            // The explosive look applies while alive, either from ExplodeOnDeath or from being a
            // Gem-trait card on a side that has an ExplodeGems card.
            this.Anim.SetExplosive(!this.Dead && (this.HasAbility(Ability.ExplodeOnDeath) || (this.Info.HasTrait(Trait.Gem) && cardsExplodeGems)));
        }

        public IEnumerator FlipInHand(Action callback)
        {
            (Singleton<PlayerHand>.Instance as PlayerHand3D).MoveCardAboveHand(this);
            // The callback runs only after the flip animation finishes, and the half-second pause
            // follows it.
            yield return this.Anim.FlipInAir();
            if (callback != null)
            {
                callback();
            }
            yield return new WaitForSeconds(0.5f);
            yield break;
        }

        public void CopyTemporaryMods(PlayableCard otherCard)
        {
            // Mods marked nonCopyable stay with the other card. Each copy goes through
            // AddTemporaryMod, so singletonId replacement and ability registration both apply.
            foreach (CardModificationInfo cardModificationInfo in otherCard.TemporaryMods)
            {
                if (!cardModificationInfo.nonCopyable)
                {
                    this.AddTemporaryMod(cardModificationInfo);
                }
            }
            this.OnStatsChanged();
        }

        public void AddTemporaryMod(CardModificationInfo mod)
        {
            // A mod with a singletonId replaces any existing mod with the same id, so at most one
            // such mod is kept. Adding a second VARIABLE_STAT mod replaces the first rather than
            // stacking.
            if (!string.IsNullOrEmpty(mod.singletonId))
            {
                CardModificationInfo oldMod = this.temporaryMods.Find((CardModificationInfo x) => x.singletonId == mod.singletonId);
                if (oldMod != null)
                {
                    this.temporaryMods.Remove(oldMod);
                }
            }
            this.temporaryMods.Add(mod);
            // Each ability in the mod is registered with the trigger handler, so triggered
            // abilities from mods fire like base ones.
            foreach (Ability ability in mod.abilities)
            {
                this.TriggerHandler.AddAbility(ability);
            }
            this.OnStatsChanged();
        }

        public void RemoveTemporaryMod(CardModificationInfo mod, bool updateDisplay = true)
        {
            // A null mod, or one not on this card, is ignored. Passing updateDisplay false lets a
            // caller remove several mods before one redraw.
            if (mod != null && this.temporaryMods.Contains(mod))
            {
                this.temporaryMods.Remove(mod);
                foreach (Ability ability in mod.abilities)
                {
                    this.TriggerHandler.RemoveAbility(ability);
                }
                if (updateDisplay)
                {
                    this.OnStatsChanged();
                }
            }
        }

        public bool HasModFromTotem()
        {
            return this.temporaryMods.Exists((CardModificationInfo x) => x.fromTotem);
        }

        public List<CardSlot> GetOpposingSlots()
        {
            List<CardSlot> list = new List<CardSlot>();
            // The checks have a fixed precedence: TriStrike (or CellTriStrike inside a circuit),
            // then SplitStrike, then AllStrike, then a single straight attack. Each branch marks
            // its ability as learned when it is used.
            if (this.HasTriStrike())
            {
                ProgressionData.SetAbilityLearned(Ability.TriStrike);
                list.AddRange(Singleton<BoardManager>.Instance.GetAdjacentSlots(this.Slot.opposingSlot));
                list.Add(this.Slot.opposingSlot);
                List<CardSlot> slotsToCheck = this.OpponentCard ? Singleton<BoardManager>.Instance.PlayerSlotsCopy : Singleton<BoardManager>.Instance.OpponentSlotsCopy;
                // Orders targets by their index on the opposing side so attacks resolve left to
                // right. Example: opposite slot 1 with neighbours 0 and 2 gives [0, 1, 2]. At an
                // edge there is one neighbour, so only two targets. The comparer never returns 0.
                list.Sort((CardSlot a, CardSlot b) => (slotsToCheck.IndexOf(a) <= slotsToCheck.IndexOf(b)) ? -1 : 1);
            }
            else if (this.HasAbility(Ability.SplitStrike))
            {
                ProgressionData.SetAbilityLearned(Ability.SplitStrike);
                // Only the two diagonal slots are targeted. The slot straight across is not.
                list.AddRange(Singleton<BoardManager>.Instance.GetAdjacentSlots(this.Slot.opposingSlot));
            }
            else if (this.HasAbility(Ability.AllStrike))
            {
                ProgressionData.SetAbilityLearned(Ability.AllStrike);
                List<CardSlot> slotsToStrike = this.OpponentCard ? Singleton<BoardManager>.Instance.PlayerSlotsCopy : Singleton<BoardManager>.Instance.OpponentSlotsCopy;
                // Targets every opposing card this card cannot attack directly. If there is none,
                // it strikes once at the first opposing slot.
                if (slotsToStrike.Exists((CardSlot x) => x.Card != null && !this.CanAttackDirectly(x)))
                {
                    foreach (CardSlot cardSlot in slotsToStrike)
                    {
                        if (cardSlot.Card != null && !this.CanAttackDirectly(cardSlot))
                        {
                            list.Add(cardSlot);
                        }
                    }
                }
                else
                {
                    list.Add(slotsToStrike[0]);
                }
            }
            else
            {
                list.Add(this.Slot.opposingSlot);
            }
            return list;
        }

        public bool HasAbility(Ability ability)
        {
            // True if the ability is in the base info or in any temporary mod.
            return this.Info.HasAbility(ability) || this.temporaryMods.Exists((CardModificationInfo x) => x.abilities.Contains(ability));
        }

        public bool HasConduitAbility()
        {
            return this.Info.Abilities.Exists((Ability x) => AbilitiesUtil.GetInfo(x).conduit) || this.temporaryMods.Exists((CardModificationInfo x) => x.abilities.Exists((Ability y) => AbilitiesUtil.GetInfo(y).conduit));
        }

        public bool HasTriStrike()
        {
            // CellTriStrike counts only while this card's slot is inside a conduit circuit, so
            // moving the card can switch the behaviour on or off.
            return this.HasAbility(Ability.TriStrike) || (this.HasAbility(Ability.CellTriStrike) && Singleton<ConduitCircuitManager>.Instance.SlotIsWithinCircuit(this.Slot));
        }

        public bool HasShield()
        {
            // A DeathShield card stays shielded until lostShield is set by TakeDamage. ResetShield
            // clears that flag.
            return this.HasAbility(Ability.DeathShield) && !this.Status.lostShield;
        }

        public void ResetShield()
        {
            this.Status.lostShield = false;
            this.UpdateFaceUpOnBoardEffects();
        }

        public void SwitchToPortrait(Sprite portrait)
        {
            // A null override falls back to the default portrait, which is what
            // SwitchToDefaultPortrait relies on.
            this.RenderInfo.portraitOverride = portrait;
            this.RenderCard();
        }

        public void SwitchToDefaultPortrait()
        {
            this.SwitchToPortrait(null);
        }

        public void SwitchToAlternatePortrait()
        {
            this.RenderInfo.portraitOverride = this.Info.alternatePortrait;
            this.RenderCard();
        }

        public bool AttackIsBlocked(CardSlot opposingSlot)
        {
            // The attack is blocked only when the target has PreventAttack and this card either
            // does not fly or the target has Reach.
            return opposingSlot.Card != null && opposingSlot.Card.HasAbility(Ability.PreventAttack) && (!this.HasAbility(Ability.Flying) || opposingSlot.Card.HasAbility(Ability.Reach));
        }

        public bool CanAttackDirectly(CardSlot opposingSlot)
        {
            // A direct attack happens when the slot is empty, when a flyer faces a target without
            // Reach, or when the target is face down.
            return opposingSlot.Card == null || (this.HasAbility(Ability.Flying) && !opposingSlot.Card.HasAbility(Ability.Reach)) || opposingSlot.Card.FaceDown;
        }

        public bool IsFlyingAttackingReach()
        {
            // The check is made on the card currently in this card's slot and on the card facing
            // it. The Reach ability is marked learned as a side effect.
            bool isFlyingAttackingReach = this.Slot != null && this.Slot.Card != null && this.Slot.Card.HasAbility(Ability.Flying) && this.Slot.opposingSlot.Card != null && this.Slot.opposingSlot.Card.HasAbility(Ability.Reach);
            if (isFlyingAttackingReach)
            {
                ProgressionData.SetAbilityLearned(Ability.Reach);
            }
            return isFlyingAttackingReach;
        }

        public void HealDamage(int amount)
        {
            // There is no clamp here. Healing more than the damage taken makes damageTaken
            // negative, so Health can exceed MaxHealth.
            this.Status.damageTaken -= amount;
            this.UpdateStatsText();
        }

        public IEnumerator TakeDamage(int damage, PlayableCard attacker)
        {
            // An intact shield absorbs the whole hit. No damage is recorded and no damage triggers
            // fire, only the shield is spent.
            if (this.HasShield())
            {
                this.Status.lostShield = true;
                this.Anim.StrongNegationEffect();
                this.UpdateFaceUpOnBoardEffects();
            }
            else
            {
                this.Status.damageTaken += damage;
                this.UpdateStatsText();
                // The hit animation plays only if the card survives the hit.
                if (this.Health > 0)
                {
                    this.Anim.PlayHitAnimation();
                }
                // The card's own TakeDamage trigger runs before the death check, so a response to
                // the hit can change the outcome.
                if (this.TriggerHandler.RespondsToTrigger(Trigger.TakeDamage, new object[]
                {
                    attacker
                }))
                {
                    yield return this.TriggerHandler.OnTrigger(Trigger.TakeDamage, new object[]
                    {
                        attacker
                    });
                }
                if (this.Health <= 0)
                {
                    yield return this.Die(false, attacker, true);
                }
                // The attacker's DealDamage trigger and the board-wide OtherCardDealtDamage event
                // still run after this card has died. The global event passes the attacker's
                // current Attack, not the damage number.
                if (attacker != null)
                {
                    if (attacker.TriggerHandler.RespondsToTrigger(Trigger.DealDamage, new object[]
                    {
                        damage,
                        this
                    }))
                    {
                        yield return attacker.TriggerHandler.OnTrigger(Trigger.DealDamage, new object[]
                        {
                            damage,
                            this
                        });
                    }
                    yield return Singleton<GlobalTriggerHandler>.Instance.TriggerCardsOnBoard(Trigger.OtherCardDealtDamage, false, new object[]
                    {
                        attacker,
                        attacker.Attack,
                        this
                    });
                }
            }
            yield break;
        }

        public IEnumerator Sacrifice()
        {
            this.Anim.PlaySacrificeSound();
            // A Sacrificial card plays its sacrifice effects and fires its Sacrifice trigger but
            // never dies. Any other card fires the trigger and then dies as a sacrifice.
            if (this.HasAbility(Ability.Sacrificial))
            {
                this.Anim.SetSacrificeHoverMarkerShown(false);
                this.Anim.SetMarkedForSacrifice(false);
                this.Anim.PlaySacrificeParticles();
                ProgressionData.SetAbilityLearned(Ability.Sacrificial);
                if (this.TriggerHandler.RespondsToTrigger(Trigger.Sacrifice, Array.Empty<object>()))
                {
                    yield return this.TriggerHandler.OnTrigger(Trigger.Sacrifice, Array.Empty<object>());
                }
            }
            else
            {
                this.Anim.DeactivateSacrificeHoverMarker();
                if (this.TriggerHandler.RespondsToTrigger(Trigger.Sacrifice, Array.Empty<object>()))
                {
                    yield return this.TriggerHandler.OnTrigger(Trigger.Sacrifice, Array.Empty<object>());
                }
                yield return this.Die(true, null, true);
            }
            yield break;
        }

        public IEnumerator TransformIntoCard(CardInfo evolvedInfo, Action onTransformedCallback = null)
        {
            // Switches to the board view and pauses around the transform animation, so the new
            // info is applied while the animation is playing.
            Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, false);
            yield return new WaitForSeconds(0.15f);
            this.Anim.PlayTransformAnimation();
            yield return new WaitForSeconds(0.15f);
            this.SetInfo(evolvedInfo);
            if (onTransformedCallback != null)
            {
                onTransformedCallback();
            }
            yield break;
        }

        public virtual IEnumerator Die(bool wasSacrifice, PlayableCard killer = null, bool playSound = true)
        {
            // The Dead flag is set first, so a second Die call on the same card does nothing.
            if (!this.Dead)
            {
                this.Dead = true;
                // Saved now, because triggers and the final unassign can change Slot. Later events
                // receive where the card died.
                CardSlot slotBeforeDeath = this.Slot;
                if (this.TriggerHandler.RespondsToTrigger(Trigger.PreDeathAnimation, new object[]
                {
                    wasSacrifice
                }))
                {
                    yield return this.TriggerHandler.OnTrigger(Trigger.PreDeathAnimation, new object[]
                    {
                        wasSacrifice
                    });
                }
                // Board cards get OtherCardPreDeath before the animation. The second argument is
                // true when the death was not a sacrifice.
                yield return Singleton<GlobalTriggerHandler>.Instance.TriggerCardsOnBoard(Trigger.OtherCardPreDeath, false, new object[]
                {
                    slotBeforeDeath,
                    !wasSacrifice,
                    killer
                });
                this.Anim.SetShielded(false);
                yield return this.Anim.ClearLatchAbility();
                if (this.HasAbility(Ability.PermaDeath))
                {
                    // PermaDeath has its own animation and a 1.25 s wait. Queued cards use a
                    // separate animation. Sound plays only when requested and not for sacrifices.
                    this.Anim.PlayPermaDeathAnimation(playSound && !wasSacrifice);
                    yield return new WaitForSeconds(1.25f);
                }
                else if (this.InOpponentQueue)
                {
                    this.Anim.PlayQueuedDeathAnimation(playSound && !wasSacrifice);
                }
                else
                {
                    this.Anim.PlayDeathAnimation(playSound && !wasSacrifice);
                }
                // One bone is granted for deaths in player slots, except for QuadrupleBones cards.
                if (!this.HasAbility(Ability.QuadrupleBones) && slotBeforeDeath.IsPlayerSlot)
                {
                    yield return Singleton<ResourcesManager>.Instance.AddBones(1, slotBeforeDeath);
                }
                if (this.TriggerHandler.RespondsToTrigger(Trigger.Die, new object[]
                {
                    wasSacrifice,
                    killer
                }))
                {
                    yield return this.TriggerHandler.OnTrigger(Trigger.Die, new object[]
                    {
                        wasSacrifice,
                        killer
                    });
                }
                // OtherCardDie goes through TriggerAll rather than only board cards, and carries
                // the dying card, its former slot, a not-sacrifice flag and the killer.
                yield return Singleton<GlobalTriggerHandler>.Instance.TriggerAll(Trigger.OtherCardDie, false, new object[]
                {
                    this,
                    slotBeforeDeath,
                    !wasSacrifice,
                    killer
                });
                // The slot is cleared only after every death trigger, so responders still find the
                // card in its slot. The GameObject is destroyed later.
                this.UnassignFromSlot();
                base.StartCoroutine(this.DestroyWhenStackIsClear());
            }
            yield break;
        }

        public virtual void SetIsOpponentCard(bool opponentCard = true)
        {
            this.OpponentCard = opponentCard;
            this.Anim.SetCardRendererFlipped(opponentCard);
            // Opponent cards are drawn flipped, with their cost hidden.
            this.RenderInfo.hiddenCost = opponentCard;
            this.RenderCard();
        }

        public virtual IEnumerator OnAbilityTriggered(Ability ability)
        {
            // Virtual hook with an empty body, so subclasses can react to one of their abilities
            // firing.
            yield break;
        }

        public virtual void OnPlayedFromOpponentQueue()
        {
        }

        protected override void AttachAbilities(CardInfo info)
        {
            // Only distinct, non-passive abilities are registered as triggered. Passive ones are
            // read directly by the stat getters.
            this.TriggerHandler.UpdateTriggeredAbilities(this.GetTriggeredAbilities(), info.SpecialAbilities);
        }

        private IEnumerator DestroyWhenStackIsClear()
        {
            // Waits 2 s for the death animation, then waits until the global trigger stack is
            // empty, so pending triggers do not lose this object.
            yield return new WaitForSeconds(2f);
            yield return new WaitUntil(() => Singleton<GlobalTriggerHandler>.Instance.StackSize == 0);
            UnityEngine.Object.Destroy(base.gameObject);
            yield break;
        }

        private bool GemsCostRequirementMet()
        {
            // Every listed gem must be held. An empty list passes. A gem listed twice needs to be
            // held only once.
            foreach (GemType gem in this.Info.GemsCost)
            {
                if (!Singleton<ResourcesManager>.Instance.HasGem(gem))
                {
                    return false;
                }
            }
            return true;
        }

        private List<Ability> GetTriggeredAbilities()
        {
            List<Ability> list = new List<Ability>();
            list.AddRange(this.Info.Abilities);
            foreach (CardModificationInfo cardModificationInfo in this.TemporaryMods)
            {
                list.AddRange(cardModificationInfo.abilities);
            }
            // Base and mod abilities are merged, passed through
            // AbilitiesUtil.RemoveNonDistinctNonStacking, and then stripped of passives.
            list = AbilitiesUtil.RemoveNonDistinctNonStacking(list);
            list.RemoveAll((Ability x) => AbilitiesUtil.GetInfo(x).passive);
            return list;
        }

        private void UpdateStatsText()
        {
            // Pushes the current derived stats into the render info and redraws. Callers such as
            // HealDamage use this instead of OnStatsChanged.
            this.RenderInfo.attack = this.Attack;
            this.RenderInfo.health = this.Health;
            this.RenderInfo.energyCost = this.EnergyCost;
            this.RenderCard();
        }

        private int GetHealthModifications()
        {
            // Sum of healthAdjustment over all temporary mods. With no mods the result is 0.
            int healthMod = 0;
            foreach (CardModificationInfo cardModificationInfo in this.temporaryMods)
            {
                healthMod += cardModificationInfo.healthAdjustment;
            }
            return healthMod;
        }

        private int GetAttackModifications()
        {
            // Sum of attackAdjustment over all temporary mods, including VARIABLE_STAT ones.
            int attackMod = 0;
            foreach (CardModificationInfo cardModificationInfo in this.temporaryMods)
            {
                attackMod += cardModificationInfo.attackAdjustment;
            }
            return attackMod;
        }

        private int GetStatIconAttackBuffs()
        {
            // VARIABLE_STAT attack is already counted in GetAttackModifications. This separate sum
            // only decides the attack text colour.
            int statBuff = 0;
            foreach (CardModificationInfo cardModificationInfo in this.TemporaryMods)
            {
                if (cardModificationInfo.singletonId == "VARIABLE_STAT")
                {
                    statBuff += cardModificationInfo.attackAdjustment;
                }
            }
            return statBuff;
        }

        private int GetPassiveAttackBuffs()
        {
            int buff = 0;
            // All board effects apply only while the card sits in a real slot. A card in hand or
            // in the queue gets only the orange-gem bonus.
            if (this.OnBoard)
            {
                List<CardSlot> adjacent = Singleton<BoardManager>.Instance.GetAdjacentSlots(this.Slot);
                foreach (CardSlot candidate in adjacent)
                {
                    // Each adjacent BuffNeighbours card adds one. Two such neighbours and a
                    // DebuffEnemy card opposite give +2 - 1 = +1.
                    if (candidate.Card != null && candidate.Card.HasAbility(Ability.BuffNeighbours))
                    {
                        buff++;
                    }
                }
                // A Giant card takes -1 for each DebuffEnemy card in any slot returned by
                // GetSlots(true), and skips the single opposing-slot check.
                if (this.Info.HasTrait(Trait.Giant))
                {
                    List<CardSlot> allOpponentSlots = Singleton<BoardManager>.Instance.GetSlots(true);
                    foreach (CardSlot opponentSlot in allOpponentSlots)
                    {
                        if (opponentSlot.Card != null && opponentSlot.Card.HasAbility(Ability.DebuffEnemy))
                        {
                            buff--;
                            ProgressionData.SetAbilityLearned(Ability.DebuffEnemy);
                        }
                    }
                }
                else if (this.slot.opposingSlot.Card != null)
                {
                    if (this.slot.opposingSlot.Card.HasAbility(Ability.BuffEnemy))
                    {
                        buff++;
                        ProgressionData.SetAbilityLearned(Ability.BuffEnemy);
                    }
                    if (this.slot.opposingSlot.Card.HasAbility(Ability.DebuffEnemy))
                    {
                        buff--;
                        ProgressionData.SetAbilityLearned(Ability.DebuffEnemy);
                    }
                }
                // Conduit effects apply only in Part 2 or Part 3 saves while a
                // ConduitCircuitManager exists. Each conduit with ConduitBuffAttack adds one, and
                // CellBuffSelf adds two once if any conduit covers the slot.
                if ((SaveManager.SaveFile.IsPart2 || SaveManager.SaveFile.IsPart3) && Singleton<ConduitCircuitManager>.Instance != null)
                {
                    List<PlayableCard> conduits = Singleton<ConduitCircuitManager>.Instance.GetConduitsForSlot(this.Slot);
                    foreach (PlayableCard conduit in conduits)
                    {
                        if (conduit.HasAbility(Ability.ConduitBuffAttack))
                        {
                            buff++;
                        }
                    }
                    if (conduits.Count > 0 && this.HasAbility(Ability.CellBuffSelf))
                    {
                        buff += 2;
                    }
                }
                if (this.Info.HasTrait(Trait.Gem))
                {
                    // A Gem-trait card gains one for each BuffGems card in the slots returned by
                    // GetSlots(!OpponentCard), which may include itself.
                    List<CardSlot> slots = Singleton<BoardManager>.Instance.GetSlots(!this.OpponentCard);
                    foreach (CardSlot friendlySlot in slots)
                    {
                        if (friendlySlot.Card != null && friendlySlot.Card.HasAbility(Ability.BuffGems))
                        {
                            buff++;
                        }
                    }
                }
            }
            // Applies whether or not the card is on the board, because it depends only on held
            // gems.
            if (this.Info.Gemified && Singleton<ResourcesManager>.Instance.HasGem(GemType.Orange))
            {
                buff++;
            }
            return buff;
        }

        private int GetPassiveHealthBuffs()
        {
            int buff = 0;
            // A gemified card gets +2 max health while a green gem is held.
            if (this.Info.Gemified && Singleton<ResourcesManager>.Instance.HasGem(GemType.Green))
            {
                buff += 2;
            }
            return buff;
        }

        protected override void OnCursorSelectStart()
        {
            // The hand singleton may be absent, so selection is forwarded only when it exists.
            if (Singleton<PlayerHand>.Instance != null)
            {
                Singleton<PlayerHand>.Instance.OnCardSelected(this);
            }
        }

        protected override void OnCursorEnter()
        {
            // Hover inspection uses the same null guard as selection.
            if (Singleton<PlayerHand>.Instance != null)
            {
                Singleton<PlayerHand>.Instance.OnCardInspected(this);
            }
        }

        /// <summary>
        /// Raw slot. The Slot property falls back to QueuedSlot when this is null.
        /// </summary>
        private CardSlot slot;

        /// <summary>
        /// Starts empty and non-null, so the stat sums work on a fresh card.
        /// </summary>
        private List<CardModificationInfo> temporaryMods = new List<CardModificationInfo>();

        /// <summary>
        /// Last-seen stat values used by ManagedUpdate to detect changes.
        /// </summary>
        private int lastFrameAttack;

        private int lastFrameHealth;

        private int lastFrameEnergyCost;
    }
}
