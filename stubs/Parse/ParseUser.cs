// Stand-in for the Parse SDK (namespace Parse): ParseUser (sign-up, log-in, the current user, log-out,
// password-reset requests), ParseQuery, and the two server features that are not available here
// (Facebook sign-in through ParseFacebookUtils, cloud functions through ParseCloud): those refuse.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Parse
{
    public class ParseUser : ParseObject
    {
        internal const string UserClassName = "_User";
        internal string PendingPassword; // kept only until sign-up; the store keeps a salted hash

        public ParseUser() : base(UserClassName)
        {
        }

        public string Username
        {
            get { return GetProperty<string>("username"); }
            set { SetProperty(value, "username"); }
        }

        public string Email
        {
            get { return GetProperty<string>("email"); }
            set { SetProperty(value, "email"); }
        }

        public string Password
        {
            set { PendingPassword = value; }
        }

        /// <summary>Creates the account (refused if the user name or e-mail is taken) and logs it in.</summary>
        public Task SignUpAsync()
        {
            return ParseStore.Run(store => store.SignUp(this));
        }

        public static Task<ParseUser> LogInAsync(string username, string password)
        {
            return ParseStore.Run(store => store.LogIn(username, password));
        }

        /// <summary>The logged-in user; kept in the store file, so it survives a restart.</summary>
        public static ParseUser CurrentUser
        {
            get { return ParseStore.LoggedInUser(); }
        }

        public static Task LogOutAsync()
        {
            return ParseStore.Run(store => store.SetCurrentUser(null));
        }

        /// <summary>Records the request (see ParseClient.PasswordResetRequests); refused for an unknown e-mail.</summary>
        public static Task RequestPasswordResetAsync(string email)
        {
            return ParseStore.Run(store => store.RequestPasswordReset(email));
        }

        public static ParseQuery<ParseUser> Query
        {
            get { return new ParseQuery<ParseUser>(); }
        }
    }

    public class ParseQuery<T> where T : ParseObject
    {
        private readonly List<KeyValuePair<string, object>> _equalTo;

        public ParseQuery() : this(new List<KeyValuePair<string, object>>())
        {
        }

        private ParseQuery(List<KeyValuePair<string, object>> equalTo)
        {
            _equalTo = equalTo;
        }

        public ParseQuery<T> WhereEqualTo(string key, object value)
        {
            var more = new List<KeyValuePair<string, object>>(_equalTo);
            more.Add(new KeyValuePair<string, object>(key, value));
            return new ParseQuery<T>(more);
        }

        public Task<IEnumerable<T>> FindAsync()
        {
            string className = ParseObject.ClassNameOf(typeof(T));
            return ParseStore.Run(store =>
            {
                var found = new List<T>();
                foreach (var row in store.Rows(className))
                {
                    bool match = true;
                    foreach (var condition in _equalTo)
                    {
                        object stored;
                        row.Value.TryGetValue(condition.Key, out stored);
                        if (!ParseStore.SameValue(stored, condition.Value)) { match = false; break; }
                    }
                    if (!match) continue;
                    var obj = ParseObject.Create(className, typeof(T)) as T;
                    if (obj == null) throw new ParseException(ParseException.ErrorCode.OtherCause, "Class " + className + " is not a " + typeof(T).Name);
                    obj.ObjectId = row.Key;
                    obj.Fill(row.Value);
                    found.Add(obj);
                }
                return (IEnumerable<T>)found;
            });
        }
    }

    public static class ParseFacebookUtils
    {
        /// <summary>Facebook sign-in needs Facebook's servers, which are not available here: refused.</summary>
        public static Task<ParseUser> LogInAsync(string userId, string accessToken, DateTime expiration)
        {
            return Task.FromException<ParseUser>(new ParseException(ParseException.ErrorCode.InvalidLinkedSession,
                "Facebook sign-in is not available on this server"));
        }
    }

    public static class ParseCloud
    {
        /// <summary>This server has no cloud code (so no "paypal_confirm" payment check): refused.</summary>
        public static Task<T> CallFunctionAsync<T>(string name, IDictionary<string, object> parameters)
        {
            return Task.FromException<T>(new ParseException(ParseException.ErrorCode.ScriptFailed,
                "Invalid function: \"" + name + "\" (no cloud code on this server)"));
        }
    }
}
