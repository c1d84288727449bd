using System.Collections;

namespace DiskCardGame
{
	/// <summary>
	/// An item used up in battle. It can be activated only during the player's main phase and when
	/// its own extra prerequisites hold; subclasses play the effect in ActivateSequence and set
	/// ActivationCancelled when the player backs out.
	/// </summary>
	public abstract class ConsumableItem : Item
	{
		public bool ActivationCancelled { get; set; }

		/// <summary>
		/// True only in a card battle, in the player's main phase.
		/// </summary>
		public static bool ConsumablesCanBeActivated()
		{
			return GameFlowManager.IsCardBattle && Singleton<TurnManager>.Instance != null && Singleton<TurnManager>.Instance.IsPlayerMainPhase;
		}

		public bool CanActivate()
		{
			return ConsumableItem.ConsumablesCanBeActivated() && this.ExtraActivationPrerequisitesMet();
		}

		public abstract IEnumerator ActivateSequence();

		public virtual bool ExtraActivationPrerequisitesMet()
		{
			return true;
		}

		/// <summary>
		/// Called when the item is clicked in the main phase but its extra prerequisites fail.
		/// </summary>
		public virtual void OnExtraActivationPrerequisitesNotMet()
		{
		}

		public void PlayShakeAnimation()
		{
			this.Anim.Play("shake", 0, 0f);
		}
	}
}
