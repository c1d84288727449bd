/*
 * Trigger receiver not tied to a card. It adds itself to the global handler's list on Awake and
 * removes itself when destroyed, except while the application is quitting.
 */
using UnityEngine;

namespace DiskCardGame
{
	public class NonCardTriggerReceiver : TriggerReceiver
	{
		/// <summary>
		/// Overridden to true to run in the pass before board cards.
		/// </summary>
		public virtual bool TriggerBeforeCards
		{
			get { return false; }
		}

		private void Awake()
		{
			Singleton<GlobalTriggerHandler>.Instance.RegisterNonCardReceiver(this);
		}

		private void OnApplicationQuit()
		{
			appQuitting = true;
		}

		private void OnDestroy()
		{
			if (!appQuitting && Singleton<GlobalTriggerHandler>.Instance != null)
			{
				Singleton<GlobalTriggerHandler>.Instance.DeregisterNonCardReceiver(this);
			}
		}

		private bool appQuitting;
	}
}
