// Stands in for UnityEngine.ScriptableObject: data assets that get Awake/OnEnable when created.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type) { return Create(type, null); }

        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        // pLoad fills the new instance (as a loaded asset's data) before its Awake.
        internal static ScriptableObject Create(Type pType, Action<ScriptableObject> pLoad)
        {
            if (pType == null || pType.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(pType))
            {
                Debug.LogError("Instance of " + pType + " couldn't be created: the type is not a concrete ScriptableObject.");
                return null;
            }
            ScriptableObject lInstance = (ScriptableObject)Activator.CreateInstance(pType, true);
            ObjectCopier.InitDefaults(lInstance);
            if (pLoad != null)
                pLoad(lInstance);
            Messages.Send(lInstance, "Awake");
            Messages.Send(lInstance, "OnEnable");
            return lInstance;
        }
    }
}
