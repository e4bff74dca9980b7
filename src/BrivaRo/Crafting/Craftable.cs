using UnityEngine;

namespace BrivaRo.Crafting
{
    /// <summary>
    /// Anything the crafting inventory can hold; it is stored and looked up by its Identifier.
    /// </summary>
    public class Craftable : ScriptableObject
    {
        public string Identifier;
    }
}
