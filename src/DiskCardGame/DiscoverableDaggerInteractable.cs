namespace DiskCardGame
{
	/// <summary>
	/// The special dagger, held fast until the wolf statue slot frees it. Once Grabbable it can be
	/// picked up and discovered like any other object.
	/// </summary>
	public class DiscoverableDaggerInteractable : DiscoverableObjectInteractable
	{
		public bool Grabbable { get; set; }

		public override CursorType CursorType
		{
			get
			{
				if (!this.Grabbable)
				{
					return CursorType.CannotGrab;
				}
				return CursorType.Pickup;
			}
		}

		protected override void OnCursorSelectStart()
		{
			if (this.Grabbable)
			{
				base.OnCursorSelectStart();
			}
		}
	}
}
