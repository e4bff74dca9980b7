// Stands in for the FuzzNet backend client: sends requests to a game server that cannot be reached.
namespace EvneDor
{
    public class BasicFuzzNetter
    {
        public class Options
        {
            /// <summary>
            /// Reports an unreachable server as a FuzznetNetworkAccessError rather than a plain FuzzNetError.
            /// </summary>
            public bool networkErrorAsFuzzNetError;
        }

        public readonly string Name;

        internal ConnectivityMonitor Monitor;

        public BasicFuzzNetter(string pName)
        {
            Name = pName;
        }

        /// <summary>
        /// Completes the request on a later frame: with the licence server's answer where there is one,
        /// otherwise with the network error of a server that cannot be reached.
        /// </summary>
        public void Send(FuzzNetRequest request, Options options = null)
        {
            bool lAsAccessError = options != null && options.networkErrorAsFuzzNetError;
            ServiceLoop.Later(() =>
            {
                if (request.AnswerWithoutGameServer())
                {
                    request.Complete(null, null);
                    return;
                }
                string lMessage = string.Format("Server '{0}' could not be reached for {1}", Name, request.GetType().Name);
                if (Monitor != null)
                {
                    Monitor.ServerUnreachable();
                }
                request.Complete(lAsAccessError ? new FuzznetNetworkAccessError(lMessage) : new FuzzNetError(lMessage), null);
            });
        }
    }
}
