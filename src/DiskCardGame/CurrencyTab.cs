using TMPro;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// A tab showing a currency count, kept up to date every frame. Subclasses say which currency.
    /// </summary>
    public abstract class CurrencyTab : ManagedBehaviour
    {
        [SerializeField]
        private TextMeshPro currencyText;

        public override void ManagedUpdate()
        {
            this.currencyText.text = this.GetCurrency().ToString();
        }

        protected abstract int GetCurrency();
    }
}
