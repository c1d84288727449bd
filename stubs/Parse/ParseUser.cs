// Stand-in for Parse.ParseUser: a back-end user account, kept in the local store (LocalStore) under
// the class "_User". SignUpAsync adds the account and LogInAsync checks the name and password;
// either makes it CurrentUser.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseUser : ParseObject
    {
        private const string USERNAME_KEY = "username";

        private const string PASSWORD_KEY = "password";

        public ParseUser()
            : base(LocalStore.USER_CLASS)
        {
        }

        private ParseUser(string objectId, Dictionary<string, object> fields)
            : base(LocalStore.USER_CLASS, objectId, fields)
        {
        }

        /// <summary>
        /// The logged-in user, or null.
        /// </summary>
        public static ParseUser CurrentUser { get; private set; }

        public string Username
        {
            get
            {
                return ContainsKey(USERNAME_KEY) ? Get<string>(USERNAME_KEY) : null;
            }
            set
            {
                this[USERNAME_KEY] = value;
            }
        }

        public string Password
        {
            set
            {
                this[PASSWORD_KEY] = value;
            }
        }

        /// <summary>
        /// Faults when no account has this name and password.
        /// </summary>
        public static Task<ParseUser> LogInAsync(string username, string password)
        {
            foreach (KeyValuePair<string, Dictionary<string, object>> account in LocalStore.GetClass(LocalStore.USER_CLASS))
            {
                ParseUser user = new ParseUser(account.Key, account.Value);
                if (user.Username == username && user.ContainsKey(PASSWORD_KEY) && user.Get<string>(PASSWORD_KEY) == password)
                {
                    CurrentUser = user;
                    return Task.FromResult(user);
                }
            }
            return Task.FromException<ParseUser>(new InvalidOperationException("Invalid username/password."));
        }

        /// <summary>
        /// Faults when the name is empty or already taken.
        /// </summary>
        public Task SignUpAsync()
        {
            if (string.IsNullOrEmpty(Username))
            {
                return Task.FromException(new InvalidOperationException("Cannot sign up user with an empty name."));
            }
            foreach (Dictionary<string, object> account in LocalStore.GetClass(LocalStore.USER_CLASS).Values)
            {
                if (account.TryGetValue(USERNAME_KEY, out object name) && Username.Equals(name))
                {
                    return Task.FromException(new InvalidOperationException("Account already exists for this username."));
                }
            }
            SaveAsync();
            CurrentUser = this;
            return Task.CompletedTask;
        }

        internal static void LogOutLocally()
        {
            CurrentUser = null;
        }
    }
}
