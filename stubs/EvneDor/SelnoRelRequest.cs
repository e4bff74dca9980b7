// Stands in for the FuzzNet backend client: base of the game's serialisable request classes.
using System.Collections.Generic;

namespace EvneDor
{
    public class SelnoRelRequest : FuzzNetRequest
    {
        public SelnoRelRequest()
        {
        }

        protected virtual void SerialiseMembers(Dictionary<string, object> json)
        {
            json["$classname"] = GetType().FullName;
        }

        public virtual void Deserialise(Dictionary<string, object> json)
        {
        }
    }
}
