// Stands in for Unity IAP: a product's store-specific ids, keyed by store name.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> m_IdsByStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            for (int i = 0; i < stores.Length; i++)
            {
                m_IdsByStore[stores[i]] = id;
            }
        }

        /// <summary>
        /// Null when the store has no id of its own.
        /// </summary>
        public string GetStoreSpecificId(string pStore)
        {
            string lId;
            return m_IdsByStore.TryGetValue(pStore, out lId) ? lId : null;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return m_IdsByStore.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
