// Stands in for the FuzzNet backend client: the registry of named netters.
using System.Collections.Generic;

namespace EvneDor
{
    public class FuzzNetterManager
    {
        public const string DefaultName = "Default";

        private static FuzzNetterManager s_Instance;

        private readonly Dictionary<string, AuthenticatedFuzzNetter> m_Netters = new Dictionary<string, AuthenticatedFuzzNetter>();

        public static FuzzNetterManager Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new FuzzNetterManager();
                }
                return s_Instance;
            }
        }

        /// <summary>
        /// Names the server that cached data came from.
        /// </summary>
        public string ServerType = DefaultName;

        public AuthenticatedFuzzNetter this[string pName]
        {
            get
            {
                AuthenticatedFuzzNetter lNetter;
                if (!m_Netters.TryGetValue(pName, out lNetter))
                {
                    lNetter = new AuthenticatedFuzzNetter(pName);
                    m_Netters.Add(pName, lNetter);
                }
                return lNetter;
            }
        }

        /// <summary>
        /// A null name gives the default netter.
        /// </summary>
        public BasicFuzzNetter GetFuzzNetter(string pName)
        {
            return this[pName ?? DefaultName];
        }
    }
}
