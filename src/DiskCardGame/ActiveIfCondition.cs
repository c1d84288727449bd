/*
 * Base component that shows or hides a GameObject based on a subclass's boolean condition. The
 * condition is checked once in Start and, when checkConditionEveryFrame is set, again on every
 * managed update. activeIfConditionMet picks whether the object is shown when the condition holds
 * or when it fails. The object toggled is targetObject, or this component's own GameObject when
 * none is assigned.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace DiskCardGame
{
	public abstract class ActiveIfCondition : ManagedBehaviour
	{
		[SerializeField]
		private bool activeIfConditionMet;

		[SerializeField]
		private bool checkConditionEveryFrame;

		[ShowIf("checkConditionEveryFrame", true)]
		[SerializeField]
		private GameObject targetObject;

		[SerializeField]
		private bool updateWhenPaused;

		public override bool UpdateWhenPaused => updateWhenPaused;

		protected abstract bool ConditionIsMet();

		private void Start()
		{
			CheckCondition();
		}

		public override void ManagedUpdate()
		{
			if (checkConditionEveryFrame)
			{
				CheckCondition();
			}
		}

		private void CheckCondition()
		{
			// With activeIfConditionMet false the result is inverted, so the object is active
			// exactly while the condition fails.
			if (activeIfConditionMet)
			{
				SetObjectActive(ConditionIsMet());
			}
			else
			{
				SetObjectActive(!ConditionIsMet());
			}
		}

		private void SetObjectActive(bool active)
		{
			if (targetObject != null)
			{
				targetObject.SetActive(active);
			}
			else
			{
				// Without a target, the component toggles the GameObject it sits on.
				base.gameObject.SetActive(active);
			}
		}
	}
}
