using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// A sigil icon that opens the rule book at its sigil's page when inspected with the
    /// alternate cursor. A main click on an activated sigil sets it off, as the pixel button does.
    /// </summary>
    public class AbilityIconInteractable : AlternateInputInteractable
    {
        public Ability Ability
        {
            get
            {
                return this.ability;
            }
        }

        public bool AbilityAssigned
        {
            get
            {
                return this.assigned;
            }
        }

        public override CursorType CursorType
        {
            get
            {
                return CursorType.Inspect;
            }
        }

        /// <summary>
        /// With card info the icon also shows the sigil's texture, turned over on opponent cards
        /// for sigils that ask for it. Without info the caller draws the icon itself.
        /// </summary>
        public void AssignAbility(Ability ability, CardInfo info, PlayableCard card)
        {
            this.ability = ability;
            this.card = card;
            this.assigned = true;
            if (info != null)
            {
                Renderer iconRenderer = base.GetComponent<Renderer>();
                if (iconRenderer != null)
                {
                    iconRenderer.material.mainTexture = AbilitiesUtil.LoadAbilityIcon(ability.ToString());
                }
                AbilityInfo abilityInfo = AbilitiesUtil.GetInfo(ability);
                bool flipped = abilityInfo != null && abilityInfo.flipYIfOpponent && card != null && card.OpponentCard;
                this.SetFlipped(flipped);
            }
        }

        /// <summary>
        /// Only for a player's card on the board, in the player's main phase, with no slot or
        /// sacrifice choice running and an empty trigger stack (the pixel button's conditions).
        /// </summary>
        private bool CanActivate
        {
            get
            {
                return this.assigned && this.card != null && !this.card.OpponentCard && this.card.OnBoard &&
                    AbilitiesUtil.GetInfo(this.ability).activated &&
                    Singleton<TurnManager>.Instance != null &&
                    !Singleton<BoardManager>.Instance.ChoosingSacrifices &&
                    !Singleton<BoardManager>.Instance.ChoosingSlot &&
                    Singleton<TurnManager>.Instance.IsPlayerMainPhase &&
                    Singleton<GlobalTriggerHandler>.Instance.StackSize == 0;
            }
        }

        public void SetFlipped(bool flipped)
        {
            Vector3 angles = base.transform.localEulerAngles;
            base.transform.localEulerAngles = new Vector3(angles.x, angles.y, flipped ? 180f : 0f);
        }

        public override void AlternateSelectStart()
        {
            if (this.assigned && Singleton<RuleBookController>.Instance != null)
            {
                Singleton<RuleBookController>.Instance.OpenToAbilityPage(this.ability.ToString(), this.card, false);
            }
        }

        /// <summary>
        /// The cursor calls this each frame while the icon is hovered and interaction is allowed.
        /// </summary>
        public override void CursorStay()
        {
            if (InputButtons.GetButtonDown(Button.Select) && this.CanActivate)
            {
                CustomCoroutine.Instance.StartCoroutine(this.card.TriggerHandler.OnTrigger(Trigger.ActivatedAbility, this.ability));
            }
        }

        private Ability ability;

        private PlayableCard card;

        private bool assigned;
    }
}
