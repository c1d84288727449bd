// Stand-in for Parse.ParseClient: starts the back-end client. Here the back end is the local store
// (LocalStore), so the configuration (application id, key, server address) is not needed and no
// connection is ever made.
namespace Parse
{
    public static class ParseClient
    {
        /// <summary>
        /// Starts a fresh session: nobody is logged in until ParseUser.LogInAsync or SignUpAsync
        /// succeeds.
        /// </summary>
        public static void Initialize(Configuration configuration)
        {
            ParseUser.LogOutLocally();
        }

        public class Configuration
        {
            public string ApplicationID { get; set; }

            public string Key { get; set; }

            public string ServerURI { get; set; }
        }
    }
}
