// Stands in for the FuzzNet backend client: an error that ended a request.
namespace EvneDor
{
    public class FuzzNetError
    {
        public string message;

        public FuzzNetError(string pMessage)
        {
            message = pMessage;
        }

        public override string ToString()
        {
            return GetType().Name + ": " + message;
        }
    }
}
