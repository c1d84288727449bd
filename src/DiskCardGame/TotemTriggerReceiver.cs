/*
 * Base for totem effects, finding the Totem and its data on the same GameObject.
 */
namespace DiskCardGame
{
	public class TotemTriggerReceiver : NonCardTriggerReceiver
	{
		protected Totem Totem
		{
			get
			{
				return base.GetComponent<Totem>();
			}
		}

		protected TotemItemData Data
		{
			get
			{
				return this.Totem.Data as TotemItemData;
			}
		}

		/// <summary>
		/// Called when a battle ends; does nothing unless overridden.
		/// </summary>
		public virtual void OnBattleEnd()
		{
		}
	}
}
