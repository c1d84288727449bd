using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// A friend of the player on the store platform: display name and avatar.
    /// </summary>
    public class OnlineFriend
    {
        public OnlineFriend(string name, Sprite avatar)
        {
            this.name = name;
            this.avatar = avatar;
        }

        public string name;

        public Sprite avatar;
    }
}
