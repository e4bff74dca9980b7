// Stands in for the Facebook SDK: a signed-in user's access token.
namespace Facebook.Unity
{
    public class AccessToken
    {
        /// <summary>
        /// Null while nobody is signed in.
        /// </summary>
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }

        public AccessToken(string tokenString)
        {
            TokenString = tokenString;
        }
    }
}
