// Stands in for UnityEngine.GameObject: components, active state, tags, layers, messages and lookup.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        // Root of a prefab asset: neither it nor its children are in the scene or the loop.
        internal bool m_IsAsset;
        internal bool m_DontDestroyOnLoad;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false, null) { }

        public GameObject(string name, params Type[] components) : this(name, false, null)
        {
            foreach (Type lType in components)
                AddComponent(lType);
        }

        internal GameObject(string pName, bool pAsset, Transform pParent)
        {
            SetName(pName);
            m_IsAsset = pAsset;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (pParent != null)
                m_Transform.AttachTo(pParent);
            EngineLoop.s_GameObjects.Add(this);
        }

        public GameObject gameObject { get { return this; } }

        public Transform transform { get { return m_Transform; } }

        /// <summary>
        /// Any int is stored here, while Unity accepts only layers 0 to 31 and reports an error for
        /// any other value.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get { return m_Tag; }
            // Any tag string is accepted here, and null or empty becomes "Untagged". Unity instead
            // throws for a tag that is not defined in its Tag Manager.
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public bool CompareTag(string tag) { return m_Tag == tag; }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf)
                    return false;
                Transform lParent = m_Transform.m_Parent;
                return lParent == null || lParent.m_GameObject.activeInHierarchy;
            }
        }

        internal bool IsAssetPart
        {
            get { return m_Transform.root.m_GameObject.m_IsAsset; }
        }

        // Active in the scene and so in the player loop (prefab assets never are).
        internal bool IsLive
        {
            get { return activeInHierarchy && !IsAssetPart; }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed)
                return;
            m_ActiveSelf = value;
            EngineLoop.SyncHierarchy(this);
        }

        public Component AddComponent(Type componentType)
        {
            return EngineLoop.AddComponent(this, componentType);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component lComponent in m_Components)
                if (!lComponent.m_Destroyed && type.IsInstanceOfType(lComponent))
                    return lComponent;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component lComponent in m_Components)
                if (!lComponent.m_Destroyed && lComponent.GetType().Name == type)
                    return lComponent;
            return null;
        }

        public T GetComponent<T>()
        {
            Component lComponent = GetComponent(typeof(T));
            return lComponent == null ? default(T) : (T)(object)lComponent;
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> lResult = new List<Component>();
            CollectOwn(type, lResult);
            return lResult.ToArray();
        }

        public T[] GetComponents<T>()
        {
            List<T> lResult = new List<T>();
            GetComponents(lResult);
            return lResult.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component lComponent in m_Components)
                if (!lComponent.m_Destroyed && lComponent is T)
                    results.Add((T)(object)lComponent);
        }

        void CollectOwn(Type pType, List<Component> pResult)
        {
            foreach (Component lComponent in m_Components)
                if (!lComponent.m_Destroyed && pType.IsInstanceOfType(lComponent))
                    pResult.Add(lComponent);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            Component[] lFound = GetComponentsInChildren(type, includeInactive);
            return lFound.Length > 0 ? lFound[0] : null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            Component lComponent = GetComponentInChildren(typeof(T), includeInactive);
            return lComponent == null ? default(T) : (T)(object)lComponent;
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> lResult = new List<Component>();
            CollectInChildren(type, includeInactive, lResult);
            return lResult.ToArray();
        }

        void CollectInChildren(Type pType, bool pIncludeInactive, List<Component> pResult)
        {
            if (!pIncludeInactive && !activeInHierarchy)
                return;
            CollectOwn(pType, pResult);
            foreach (Transform lChild in m_Transform.m_Children.ToArray())
                lChild.m_GameObject.CollectInChildren(pType, pIncludeInactive, pResult);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> lResult = new List<T>();
            GetComponentsInChildren(includeInactive, lResult);
            return lResult.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            foreach (Component lComponent in GetComponentsInChildren(typeof(T), includeInactive))
                result.Add((T)(object)lComponent);
        }

        public void GetComponentsInChildren<T>(List<T> results)
        {
            GetComponentsInChildren(false, results);
        }

        public Component GetComponentInParent(Type type, bool includeInactive = false)
        {
            for (Transform lCurrent = m_Transform; lCurrent != null; lCurrent = lCurrent.m_Parent)
            {
                GameObject lObject = lCurrent.m_GameObject;
                if (!includeInactive && !lObject.activeInHierarchy)
                    continue;
                Component lComponent = lObject.GetComponent(type);
                if (lComponent != null)
                    return lComponent;
            }
            return null;
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            Component lComponent = GetComponentInParent(typeof(T), includeInactive);
            return lComponent == null ? default(T) : (T)(object)lComponent;
        }

        public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
        {
            List<Component> lResult = new List<Component>();
            for (Transform lCurrent = m_Transform; lCurrent != null; lCurrent = lCurrent.m_Parent)
                if (includeInactive || lCurrent.m_GameObject.activeInHierarchy)
                    lCurrent.m_GameObject.CollectOwn(type, lResult);
            return lResult.ToArray();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> lResult = new List<T>();
            foreach (Component lComponent in GetComponentsInParent(typeof(T), includeInactive))
                lResult.Add((T)(object)lComponent);
            return lResult.ToArray();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool lFound = Messages.SendTo(this, methodName, value);
            Messages.CheckReceiver(lFound, methodName, options);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool lFound = false;
            for (Transform lCurrent = m_Transform; lCurrent != null; lCurrent = lCurrent.m_Parent)
                lFound |= Messages.SendTo(lCurrent.m_GameObject, methodName, value);
            Messages.CheckReceiver(lFound, methodName, options);
        }

        public void SendMessageUpwards(string methodName, SendMessageOptions options)
        {
            SendMessageUpwards(methodName, null, options);
        }

        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool lFound = Broadcast(methodName, parameter);
            Messages.CheckReceiver(lFound, methodName, options);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options)
        {
            BroadcastMessage(methodName, null, options);
        }

        bool Broadcast(string pMethodName, object pValue)
        {
            if (!activeInHierarchy)
                return false;
            bool lFound = Messages.SendTo(this, pMethodName, pValue);
            foreach (Transform lChild in m_Transform.m_Children.ToArray())
                lFound |= lChild.m_GameObject.Broadcast(pMethodName, pValue);
            return lFound;
        }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string lPath = name.TrimStart('/');
                int lSlash = lPath.IndexOf('/');
                string lRootName = lSlash < 0 ? lPath : lPath.Substring(0, lSlash);
                foreach (GameObject lRoot in EngineLoop.SceneRoots())
                {
                    if (lRoot.name != lRootName)
                        continue;
                    Transform lFound = lSlash < 0 ? lRoot.m_Transform : lRoot.m_Transform.Find(lPath.Substring(lSlash + 1));
                    if (lFound != null && lFound.m_GameObject.IsLive)
                        return lFound.m_GameObject;
                }
                return null;
            }
            foreach (GameObject lObject in EngineLoop.s_GameObjects.ToArray())
                if (lObject.name == name && lObject.IsLive)
                    return lObject;
            return null;
        }
    }
}
