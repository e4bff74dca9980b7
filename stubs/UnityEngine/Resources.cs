// Stands in for UnityEngine.Resources: text files under Resources/ beside the program; other assets are blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    // Resources/<path>.json, .txt or .bytes is a TextAsset (a ScriptableObject type asked for is
    // created and filled from the .json by JsonUtility). Any other type is a blank placeholder
    // named after the path (GameObjects and components as prefab assets); one per path and type.
    public static class Resources
    {
        static readonly string[] kTextExtensions = { ".json", ".txt", ".bytes" };
        static readonly Dictionary<KeyValuePair<string, Type>, Object> s_Loaded = new Dictionary<KeyValuePair<string, Type>, Object>();

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            KeyValuePair<string, Type> lKey = new KeyValuePair<string, Type>(path, systemTypeInstance);
            Object lAsset;
            if (s_Loaded.TryGetValue(lKey, out lAsset) && lAsset != null)
                return lAsset;
            lAsset = Create(path, systemTypeInstance);
            if (lAsset != null)
                s_Loaded[lKey] = lAsset;
            return lAsset;
        }

        static Object Create(string pPath, Type pType)
        {
            string lFile = FindTextFile(pPath);
            string lName = Path.GetFileName(pPath);
            if (pType.IsAssignableFrom(typeof(TextAsset)))
                return lFile == null ? null : new TextAsset(File.ReadAllBytes(lFile)) { name = lName };
            if (typeof(ScriptableObject).IsAssignableFrom(pType))
            {
                ScriptableObject lAsset = ScriptableObject.Create(pType, a =>
                {
                    if (lFile != null)
                        JsonUtility.FromJsonOverwrite(new TextAsset(File.ReadAllBytes(lFile)).text, a);
                });
                if (lAsset != null)
                    lAsset.name = lName;
                return lAsset;
            }
            if (pType == typeof(GameObject) || typeof(Component).IsAssignableFrom(pType))
                return Placeholders.Prefab(pType, lName);
            Type lType = pType == typeof(Texture) ? typeof(Texture2D) : pType;
            if (lType.IsAbstract)
                return null;
            Object lBlank = (Object)ObjectCopier.New(lType);
            lBlank.name = lName;
            return lBlank;
        }

        static string FindTextFile(string pPath)
        {
            string lBase = Path.Combine(AppContext.BaseDirectory, "Resources", pPath);
            foreach (string lExtension in kTextExtensions)
                if (File.Exists(lBase + lExtension))
                    return lBase + lExtension;
            return null;
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            return new List<Object>(EngineLoop.SceneObjects(type, true)).ToArray();
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            List<T> lResult = new List<T>();
            foreach (Object lObject in EngineLoop.SceneObjects(typeof(T), true))
                lResult.Add((T)lObject);
            return lResult.ToArray();
        }

        /// <summary>
        /// Only drops this asset from the cache, so the next Load of its path and type creates a
        /// new object.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (KeyValuePair<string, Type> lKey in new List<KeyValuePair<string, Type>>(s_Loaded.Keys))
                if (ReferenceEquals(s_Loaded[lKey], assetToUnload))
                    s_Loaded.Remove(lKey);
        }

        /// <summary>
        /// Releases nothing and hands back an operation that is already complete; Unity's call
        /// unloads assets that nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation lOperation = new AsyncOperation();
            lOperation.Complete();
            return lOperation;
        }

        internal static void ClearCache() { s_Loaded.Clear(); }
    }
}
