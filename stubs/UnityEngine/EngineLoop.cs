// Stands in for Unity's player loop: the object registry, the component life cycle and one call per frame.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal class InvokeEntry
        {
            public MonoBehaviour m_Owner;
            public string m_Method;
            public double m_Due;
            public float m_Repeat;
        }

        internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, double>> s_PendingDestroy = new List<KeyValuePair<Object, double>>();

        // True once Application.Quit was called; the host ends when it sees it.
        public static bool QuitRequested { get; internal set; }

        // Runs one frame of pDeltaTime seconds (unscaled).
        public static void Step(float pDeltaTime)
        {
            Time.BeginFrame(pDeltaTime);
            Input.BeginFrame();
            RunPendingStarts();
            Physics.SendMouseEvents();
            float lFixedStep = Time.fixedDeltaTime;
            while (lFixedStep > 0f && Time.s_FixedTime + lFixedStep <= Time.s_Time + 1e-7)
            {
                Time.s_FixedTime += lFixedStep;
                Time.s_InFixedStep = true;
                try
                {
                    RunMessage("FixedUpdate", true);
                    Physics.CheckTriggers();
                    Coroutines.Resume(Coroutines.Phase.FixedUpdate);
                }
                finally
                {
                    Time.s_InFixedStep = false;
                }
            }
            RunMessage("Update", true);
            Coroutines.Resume(Coroutines.Phase.Update);
            RunInvokes();
            RunMessage("LateUpdate", false);
            Camera.RenderAll();
            // OnGUI is sent once a frame here, whereas Unity calls it once per GUI event, so
            // several times a frame.
            RunMessage("OnGUI", false);
            Coroutines.Resume(Coroutines.Phase.EndOfFrame);
            // Destroys queued by ScheduleDestroy during Update are carried out only here, after
            // LateUpdate, rendering and OnGUI, whereas Unity completes such destruction before
            // rendering.
            RunDestroys();
            SceneManager.RunPendingLoad();
            PlayerPrefs.SaveIfDirty();
            Input.EndFrame();
        }

        // Destroys every object (DontDestroyOnLoad ones and assets too) and clears all pending work,
        // time, input, loaded PlayerPrefs, log handler and recorded analytics. Registered scenes stay.
        public static void Reset()
        {
            for (int lPass = 0; lPass < 3 && s_GameObjects.Count > 0; lPass++)
                DestroyGameObjects(s_GameObjects.FindAll(o => !o.m_Destroyed && o.transform.parent == null));
            foreach (GameObject lObject in s_GameObjects.ToArray())
                MarkDestroyed(lObject);
            s_GameObjects.Clear();
            s_Behaviours.Clear();
            s_PendingStart.Clear();
            s_Invokes.Clear();
            s_PendingDestroy.Clear();
            Coroutines.Clear();
            Physics.Clear();
            SceneManager.ClearState();
            Resources.ClearCache();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Drop();
            Debug.unityLogger.logHandler = new ConsoleLogHandler();
            Application.targetFrameRate = -1;
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
            Messages.s_CallbackDepth = 0;
            Placeholders.Clear();
            QuitRequested = false;
        }

        public static void SendApplicationPause(bool pPaused) { Broadcast("OnApplicationPause", pPaused); }

        public static void SendApplicationQuit()
        {
            Broadcast("OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        static void Broadcast(string pMessage, object pArg)
        {
            foreach (MonoBehaviour lBehaviour in s_Behaviours.ToArray())
            {
                if (lBehaviour.m_Destroyed || !lBehaviour.m_Awoken || !lBehaviour.m_GameObject.IsLive)
                    continue;
                if (pArg == null)
                    Messages.Send(lBehaviour, pMessage);
                else
                    Messages.Send(lBehaviour, pMessage, pArg);
            }
        }

        static void RunPendingStarts()
        {
            while (s_PendingStart.Count > 0)
            {
                MonoBehaviour lBehaviour = s_PendingStart[0];
                s_PendingStart.RemoveAt(0);
                if (!lBehaviour.m_Destroyed && lBehaviour.m_Live)
                    RunStart(lBehaviour);
            }
        }

        static void RunStart(MonoBehaviour pBehaviour)
        {
            if (pBehaviour.m_Started)
                return;
            pBehaviour.m_Started = true;
            s_PendingStart.Remove(pBehaviour);
            Messages.Send(pBehaviour, "Start");
        }

        static void RunMessage(string pMessage, bool pStartFirst)
        {
            foreach (MonoBehaviour lBehaviour in s_Behaviours.ToArray())
            {
                if (lBehaviour.m_Destroyed || !lBehaviour.m_Live)
                    continue;
                if (!lBehaviour.m_Started)
                {
                    if (!pStartFirst)
                        continue;
                    RunStart(lBehaviour);
                    if (lBehaviour.m_Destroyed || !lBehaviour.m_Live)
                        continue;
                }
                Messages.Send(lBehaviour, pMessage);
            }
        }

        internal static Component AddComponent(GameObject pObject, Type pType)
        {
            if (pObject == null)
                throw new MissingReferenceException("The object you want to add a component to has been destroyed.");
            if (pType == null || !typeof(Component).IsAssignableFrom(pType) || pType.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + pType);
                return null;
            }
            if (pType == typeof(Transform))
                return pObject.transform;
            foreach (RequireComponent lRequire in pType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type lRequired in new Type[] { lRequire.m_Type0, lRequire.m_Type1, lRequire.m_Type2 })
                {
                    if (lRequired != null && !lRequired.IsAbstract && pObject.GetComponent(lRequired) == null)
                        AddComponent(pObject, lRequired);
                }
            }
            Component lComponent = (Component)Activator.CreateInstance(pType, true);
            lComponent.m_GameObject = pObject;
            pObject.m_Components.Add(lComponent);
            ObjectCopier.InitDefaults(lComponent);
            if (Placeholders.Enabled)
                Placeholders.Fill(lComponent);
            Register(lComponent);
            return lComponent;
        }

        internal static void Register(Component pComponent)
        {
            MonoBehaviour lBehaviour = pComponent as MonoBehaviour;
            if (lBehaviour == null)
                return;
            s_Behaviours.Add(lBehaviour);
            Sync(lBehaviour);
        }

        // Brings a script's life cycle in line with its object's state: Awake once its object is
        // live, OnEnable/OnDisable as it becomes enabled-and-live or not, Start queued.
        internal static void Sync(MonoBehaviour pBehaviour)
        {
            if (pBehaviour.m_Destroyed || pBehaviour.m_GameObject == null)
                return;
            bool lLive = pBehaviour.m_GameObject.IsLive;
            if (lLive && !pBehaviour.m_Awoken)
            {
                pBehaviour.m_Awoken = true;
                Messages.Send(pBehaviour, "Awake");
                if (pBehaviour.m_Destroyed)
                    return;
                lLive = pBehaviour.m_GameObject.IsLive;
            }
            bool lWant = lLive && pBehaviour.m_Enabled;
            if (lWant && !pBehaviour.m_Live)
            {
                pBehaviour.m_Live = true;
                if (!pBehaviour.m_Started && !s_PendingStart.Contains(pBehaviour))
                    s_PendingStart.Add(pBehaviour);
                Messages.Send(pBehaviour, "OnEnable");
            }
            else if (!lWant && pBehaviour.m_Live)
            {
                pBehaviour.m_Live = false;
                Messages.Send(pBehaviour, "OnDisable");
            }
            if (!pBehaviour.m_GameObject.IsLive)
                Coroutines.Stop(pBehaviour, c => true);
        }

        internal static void SyncHierarchy(GameObject pRoot)
        {
            foreach (GameObject lObject in Subtree(pRoot))
            {
                foreach (Component lComponent in lObject.m_Components.ToArray())
                {
                    if (lComponent is MonoBehaviour)
                        Sync((MonoBehaviour)lComponent);
                }
            }
        }

        internal static List<GameObject> Subtree(GameObject pRoot)
        {
            List<GameObject> lResult = new List<GameObject>();
            AddSubtree(pRoot.transform, lResult);
            return lResult;
        }

        static void AddSubtree(Transform pTransform, List<GameObject> pResult)
        {
            pResult.Add(pTransform.m_GameObject);
            foreach (Transform lChild in pTransform.m_Children.ToArray())
                AddSubtree(lChild, pResult);
        }

        internal static void ScheduleDestroy(Object pObject, float pDelay)
        {
            s_PendingDestroy.Add(new KeyValuePair<Object, double>(pObject, Time.s_Time + Math.Max(0f, pDelay)));
        }

        static void RunDestroys()
        {
            foreach (KeyValuePair<Object, double> lPending in s_PendingDestroy.ToArray())
            {
                if (lPending.Value > Time.s_Time + 1e-7)
                    continue;
                s_PendingDestroy.Remove(lPending);
                if (lPending.Key)
                    DestroyNow(lPending.Key);
            }
        }

        internal static void DestroyNow(Object pObject)
        {
            if (pObject is GameObject)
                DestroyGameObject((GameObject)pObject);
            else if (pObject is Transform)
                Debug.LogError("Destroying the Transform component is not permitted: destroy the GameObject instead.");
            else if (pObject is Component)
                DestroyComponent((Component)pObject);
            else
            {
                if (pObject is ScriptableObject)
                {
                    Messages.Send(pObject, "OnDisable");
                    Messages.Send(pObject, "OnDestroy");
                }
                pObject.m_Destroyed = true;
            }
        }

        static void DestroyGameObject(GameObject pObject)
        {
            DestroyGameObjects(new List<GameObject> { pObject });
        }

        // Destroys the hierarchies as one, as a scene unloads: every script is disabled and told
        // OnDestroy while the others still stand, and then all are gone.
        internal static void DestroyGameObjects(List<GameObject> pRoots)
        {
            List<GameObject> lObjects = new List<GameObject>();
            foreach (GameObject lRoot in pRoots)
                if (!lRoot.m_Destroyed)
                    lObjects.AddRange(Subtree(lRoot));
            foreach (GameObject lObject in lObjects)
                foreach (Component lComponent in lObject.m_Components.ToArray())
                    Disable(lComponent as MonoBehaviour);
            foreach (GameObject lObject in lObjects)
                foreach (Component lComponent in lObject.m_Components.ToArray())
                    if (lComponent is MonoBehaviour && ((MonoBehaviour)lComponent).m_Awoken && !lComponent.m_Destroyed)
                        Messages.Send(lComponent, "OnDestroy");
            foreach (GameObject lRoot in pRoots)
                lRoot.transform.AttachTo(null);
            foreach (GameObject lObject in lObjects)
                MarkDestroyed(lObject);
        }

        static void MarkDestroyed(GameObject pObject)
        {
            foreach (Component lComponent in pObject.m_Components)
                Forget(lComponent);
            pObject.m_Destroyed = true;
            s_GameObjects.Remove(pObject);
        }

        static void DestroyComponent(Component pComponent)
        {
            if (pComponent.m_Destroyed)
                return;
            MonoBehaviour lBehaviour = pComponent as MonoBehaviour;
            Disable(lBehaviour);
            if (lBehaviour != null && lBehaviour.m_Awoken)
                Messages.Send(lBehaviour, "OnDestroy");
            pComponent.m_GameObject.m_Components.Remove(pComponent);
            Forget(pComponent);
        }

        static void Disable(MonoBehaviour pBehaviour)
        {
            if (pBehaviour == null || !pBehaviour.m_Live)
                return;
            pBehaviour.m_Live = false;
            Messages.Send(pBehaviour, "OnDisable");
        }

        static void Forget(Component pComponent)
        {
            pComponent.m_Destroyed = true;
            MonoBehaviour lBehaviour = pComponent as MonoBehaviour;
            // A reference test: the component already counts as destroyed, so it equals null
            if ((object)lBehaviour == null)
                return;
            lBehaviour.m_Live = false;
            s_Behaviours.Remove(lBehaviour);
            s_PendingStart.Remove(lBehaviour);
            s_Invokes.RemoveAll(e => e.m_Owner == lBehaviour);
            Coroutines.Stop(lBehaviour, c => true);
        }

        // Scene objects (no prefab assets) of pType: GameObjects and components, live ones only
        // unless pIncludeInactive.
        internal static IEnumerable<Object> SceneObjects(Type pType, bool pIncludeInactive)
        {
            bool lWantObjects = pType.IsAssignableFrom(typeof(GameObject));
            foreach (GameObject lObject in s_GameObjects.ToArray())
            {
                if (lObject.m_Destroyed || lObject.IsAssetPart || (!pIncludeInactive && !lObject.IsLive))
                    continue;
                if (lWantObjects)
                    yield return lObject;
                foreach (Component lComponent in lObject.m_Components.ToArray())
                    if (!lComponent.m_Destroyed && pType.IsInstanceOfType(lComponent))
                        yield return lComponent;
            }
        }

        internal static List<GameObject> SceneRoots()
        {
            List<GameObject> lResult = new List<GameObject>();
            foreach (GameObject lObject in s_GameObjects)
                if (!lObject.m_Destroyed && lObject.transform.parent == null && !lObject.m_IsAsset)
                    lResult.Add(lObject);
            return lResult;
        }

        internal static void AddInvoke(MonoBehaviour pOwner, string pMethod, float pTime, float pRepeat)
        {
            if (Messages.Find(pOwner.GetType(), pMethod, 0) == null)
            {
                Debug.LogError("Trying to Invoke method: " + pOwner.GetType().Name + "." + pMethod + " couldn't be called.");
                return;
            }
            s_Invokes.Add(new InvokeEntry { m_Owner = pOwner, m_Method = pMethod, m_Due = Time.s_Time + pTime, m_Repeat = pRepeat });
        }

        internal static void CancelInvokes(MonoBehaviour pOwner, string pMethod)
        {
            s_Invokes.RemoveAll(e => e.m_Owner == pOwner && (pMethod == null || e.m_Method == pMethod));
        }

        internal static bool IsInvoking(MonoBehaviour pOwner, string pMethod)
        {
            return s_Invokes.Exists(e => e.m_Owner == pOwner && (pMethod == null || e.m_Method == pMethod));
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry lEntry in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(lEntry) || lEntry.m_Due > Time.s_Time + 1e-7 || !lEntry.m_Owner.m_GameObject.IsLive)
                    continue;
                if (lEntry.m_Repeat > 0f)
                    lEntry.m_Due += lEntry.m_Repeat;
                else
                    s_Invokes.Remove(lEntry);
                Messages.Send(lEntry.m_Owner, lEntry.m_Method);
            }
        }
    }
}
