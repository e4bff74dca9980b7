// Stands in for the FuzzNet backend client: a request with its outcome and completion callback.
using System;

namespace EvneDor
{
    public class FuzzNetRequest
    {
        public FuzzNetError fuzznetError;
        public SelnoRelResponse fuzznetResponse;
        public Action<FuzzNetRequest> fuzznetRequestCompleteCallback;

        /// <summary>
        /// Requests answered without the game server (the licence server) set their own answer here;
        /// false means only the game server could answer.
        /// </summary>
        internal virtual bool AnswerWithoutGameServer()
        {
            return false;
        }

        internal void Complete(FuzzNetError pError, SelnoRelResponse pResponse)
        {
            fuzznetError = pError;
            fuzznetResponse = pResponse;
            if (fuzznetRequestCompleteCallback != null)
            {
                fuzznetRequestCompleteCallback(this);
            }
        }
    }
}
