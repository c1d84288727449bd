/*
 * Supplies the currency tab with the currency stored in the Part 3 save data.
 */
using UnityEngine;
using GBC;

namespace DiskCardGame
{
	public class CurrencyTabPart3 : CurrencyTab
	{
		protected override int GetCurrency()
		{
			return Part3SaveData.Data.currency;
		}
	}
}
