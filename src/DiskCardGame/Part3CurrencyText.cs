/*
 * Rewrites the currency text every update from the Part 3 save data, with a sized dollar sign
 * before it.
 */
using DiskCardGame;
using UnityEngine;
using TMPro;

namespace DiskCardGame
{
    public class Part3CurrencyText : ManagedBehaviour
    {
        [SerializeField]
        private TextMeshPro text;

        public override void ManagedUpdate()
        {
            text.text = "<size=60>$</size>" + Part3SaveData.Data.currency;
        }
    }
}
