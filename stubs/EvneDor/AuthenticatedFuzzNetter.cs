// Stands in for the FuzzNet backend client: the netter of the signed-in player's session.
namespace EvneDor
{
    public class AuthenticatedFuzzNetter : BasicFuzzNetter
    {
        public AuthenticatedFuzzNetter(string pName) : base(pName)
        {
        }
    }
}
