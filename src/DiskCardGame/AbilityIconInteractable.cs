using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// A sigil icon that opens the rule book at its sigil's page when inspected with the
    /// alternate cursor.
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

        private Ability ability;

        private PlayableCard card;

        private bool assigned;
    }
}
