using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// A face on P03's screen that shows one sigil's icon.
    /// </summary>
    public class P03AbilityFace : ManagedBehaviour
    {
        public void SetAbility(Ability ability)
        {
            if (this.abilityRenderer != null)
            {
                this.abilityRenderer.material.mainTexture = AbilitiesUtil.LoadAbilityIcon(ability.ToString());
            }
        }

        [SerializeField]
        private Renderer abilityRenderer;
    }
}
