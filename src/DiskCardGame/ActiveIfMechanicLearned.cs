/*
 * Condition that holds once the progression data marks the configured mechanic as learned.
 */
using DiskCardGame;
using UnityEngine;

namespace DiskCardGame
{
	public class ActiveIfMechanicLearned : ActiveIfCondition
	{
		[SerializeField]
		private MechanicsConcept mechanic;

		protected override bool ConditionIsMet()
		{
			return ProgressionData.LearnedMechanic(mechanic);
		}
	}
}
