// Stands in for the Facebook SDK: nobody is signed in, every login is cancelled and Graph calls fail for want of a token.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsLoggedIn
        {
            get
            {
                return AccessToken.CurrentAccessToken != null;
            }
        }

        public static int LoginAttempts { get; private set; }

        /// <summary>
        /// Answers on a later frame as a login the user cancelled.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            LoginAttempts++;
            ServiceLoop.Later(() => callback(new FacebookResult(null, true)));
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            ServiceLoop.Later(() => callback(new FacebookResult("An active access token must be used to query " + query, false)));
        }
    }
}
