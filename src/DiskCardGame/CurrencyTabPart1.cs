/*
 * Supplies the currency tab with the current run's currency from the run state.
 */
using UnityEngine;
using GBC;

namespace DiskCardGame
{
	public class CurrencyTabPart1 : CurrencyTab
	{
		protected override int GetCurrency()
		{
			return RunState.Run.currency;
		}
	}
}
