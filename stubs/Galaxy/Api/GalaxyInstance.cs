// Stand-in for Galaxy.Api.GalaxyInstance: the store client's entry point. Stats() and User() hand
// out one shared recorder each; nothing leaves the machine.
using System;

namespace Galaxy.Api
{
    public static class GalaxyInstance
    {
        private static readonly IStats stats = new IStats();

        private static readonly IUser user = new IUser();

        public static IStats Stats()
        {
            return stats;
        }

        public static IUser User()
        {
            return user;
        }

        /// <summary>
        /// What the store client throws when a call fails.
        /// </summary>
        public class Error : Exception
        {
        }
    }
}
