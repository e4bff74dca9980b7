// Stands in for the FuzzNet backend client: base of the game's serialisable response classes.
using System.Collections.Generic;

namespace EvneDor
{
    public class SelnoRelResponse
    {
        public SelnoRelResponse()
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
