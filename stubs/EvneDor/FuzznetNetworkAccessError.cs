// Stands in for the FuzzNet backend client: the error of a request that could not reach the server.
namespace EvneDor
{
    public class FuzznetNetworkAccessError : FuzzNetError
    {
        public FuzznetNetworkAccessError(string pMessage) : base(pMessage)
        {
        }
    }
}
