// Stand-in for Galaxy.Api.IUser: the signed-in store user. Nobody is logged on until the host or a
// test calls SetLoggedOn(true).
namespace Galaxy.Api
{
    public class IUser
    {
        private bool loggedOn;

        public bool IsLoggedOn()
        {
            return loggedOn;
        }

        /// <summary>
        /// The stand-in's own switch for the store sign-in.
        /// </summary>
        public void SetLoggedOn(bool loggedOn)
        {
            this.loggedOn = loggedOn;
        }
    }
}
