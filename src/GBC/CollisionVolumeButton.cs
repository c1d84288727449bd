using System;

namespace GBC
{
    /// <summary>
    /// The prompt button shown over a player standing in a collision volume. It is clickable only
    /// while shown.
    /// </summary>
    public class CollisionVolumeButton : GenericUIButton
    {
        public void SetShown(bool shown)
        {
            base.gameObject.SetActive(shown);
        }

        public void SubscribeToClick(Action onClick)
        {
            this.OnButtonDown += delegate
            {
                onClick();
            };
        }
    }
}
