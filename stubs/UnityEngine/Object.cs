// Stands in for UnityEngine.Object: identity, Unity's null rules, Instantiate, Destroy and object lookup.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextInstanceID = 1;

        readonly int m_InstanceID;
        string m_Name = "";
        internal bool m_Destroyed;

        public Object()
        {
            // IDs here count up from 1 for every object. Unity gives objects created at runtime
            // negative IDs, so a test on the sign of an ID behaves differently.
            m_InstanceID = s_NextInstanceID++;
        }

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return m_Name; }
        internal virtual void SetName(string pName) { m_Name = pName ?? ""; }

        public int GetInstanceID() { return m_InstanceID; }

        public override int GetHashCode() { return m_InstanceID; }

        public override bool Equals(object pOther)
        {
            if (pOther != null && !(pOther is Object))
                return false;
            return this == (Object)pOther;
        }

        public override string ToString()
        {
            return m_Destroyed ? "null" : name + " (" + GetType().FullName + ")";
        }

        static bool IsNull(Object pObject)
        {
            return (object)pObject == null || pObject.m_Destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool lXNull = IsNull(x), lYNull = IsNull(y);
            if (lXNull || lYNull)
                return lXNull && lYNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object pObject) { return !IsNull(pObject); }

        // Copies the asset-only state that is not held in serialized fields (Material properties ...).
        internal virtual void CopyStateFrom(Object pSource) { }

        public static Object Instantiate(Object original)
        {
            return ObjectCopier.Instantiate(original, null, false, null, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return ObjectCopier.Instantiate(original, parent, false, null, null);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return ObjectCopier.Instantiate(original, parent, instantiateInWorldSpace, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return ObjectCopier.Instantiate(original, null, true, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return ObjectCopier.Instantiate(original, parent, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, parent);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Instantiate((Object)original, parent, worldPositionStays);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation, parent);
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj))
                return;
            EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            if (IsNull(obj))
                return;
            // allowDestroyingAssets is ignored here. Unity refuses to destroy an asset unless it
            // is true, and logs an error instead.
            EngineLoop.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject lObject = target as GameObject;
            if (lObject == null && target is Component)
                lObject = ((Component)target).gameObject;
            // Here a child, or a component on a child, marks its root as kept. Unity only logs a
            // warning that DontDestroyOnLoad works for root GameObjects, and keeps nothing.
            if (lObject != null)
                lObject.transform.root.gameObject.m_DontDestroyOnLoad = true;
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object lObject in EngineLoop.SceneObjects(type, false))
                return lObject;
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            return new List<Object>(EngineLoop.SceneObjects(type, false)).ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> lResult = new List<T>();
            foreach (Object lObject in EngineLoop.SceneObjects(typeof(T), false))
                lResult.Add((T)lObject);
            return lResult.ToArray();
        }
    }
}
