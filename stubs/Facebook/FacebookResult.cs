// Stands in for the Facebook SDK's result objects.
using UnityEngine;

namespace Facebook.Unity
{
    public class FacebookResult : ILoginResult, IGraphResult
    {
        public string Error { get; private set; }
        public bool Cancelled { get; private set; }
        /// <summary>
        /// Never set in this stub, so always null; the SDK's login result carries the new token
        /// after a successful login.
        /// </summary>
        public AccessToken AccessToken { get; private set; }
        public Texture2D Texture { get; private set; }

        public FacebookResult(string pError, bool pCancelled)
        {
            Error = pError;
            Cancelled = pCancelled;
        }
    }
}
