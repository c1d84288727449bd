using System.Collections.Generic;

namespace DiskCardGame
{
    /// <summary>
    /// The player's friends. No store platform here offers a friend list, so GetAllFriends is
    /// empty and friend cards come from the dummy friends ("Friend 1" to "Friend 30", no avatar).
    /// </summary>
    public static class OnlineFriends
    {
        public static List<OnlineFriend> GetAllFriends()
        {
            return new List<OnlineFriend>();
        }

        public static List<OnlineFriend> GetDummyFriends()
        {
            List<OnlineFriend> friends = new List<OnlineFriend>();
            for (int i = 1; i <= NUM_DUMMY_FRIENDS; i++)
            {
                friends.Add(new OnlineFriend("Friend " + i, null));
            }
            return friends;
        }

        private const int NUM_DUMMY_FRIENDS = 30;
    }
}
