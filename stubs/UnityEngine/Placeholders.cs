// Stands in for scene and prefab data: fills the still-null object references of components that a scene builder adds.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // GameObject/Transform -> a new child named after the field; engine or NGUI component -> that
    // component on a new active child; game MonoBehaviour -> a prefab asset holding it (only
    // Instantiate brings it to life); ScriptableObject -> CreateInstance; other assets -> a blank
    // instance. Placeholders are filled the same way, at most kMaxDepth deep, no type twice on a path.
    internal static class Placeholders
    {
        const int kMaxDepth = 3;
        internal static int s_BuilderDepth;
        static int s_Explicit;
        static int s_Depth;
        static readonly List<Type> s_Path = new List<Type>();

        internal static bool Enabled
        {
            get { return (s_BuilderDepth > 0 || s_Explicit > 0) && Messages.s_CallbackDepth == 0; }
        }

        internal static void Fill(Object pTarget)
        {
            if (s_Depth >= kMaxDepth)
                return;
            s_Depth++;
            s_Path.Add(pTarget.GetType());
            try
            {
                FillFields(pTarget, pTarget is Component ? ((Component)pTarget).gameObject : null, 0);
            }
            finally
            {
                s_Depth--;
                s_Path.RemoveAt(s_Path.Count - 1);
            }
        }

        static void FillFields(object pTarget, GameObject pOwner, int pNesting)
        {
            foreach (FieldInfo lField in ObjectCopier.SerializedFields(pTarget.GetType()))
            {
                if (ObjectCopier.IsEngineField(lField))
                    continue;
                object lValue = lField.GetValue(pTarget);
                if (lValue == null)
                {
                    // Unlike Unity, which leaves a reference null when no scene or prefab data
                    // sets it, this gives the field a new object; a plain class or value field
                    // gets ObjectCopier.DefaultFor instead.
                    lValue = Make(lField.FieldType, lField.Name, pOwner);
                    if (lValue != null)
                        lField.SetValue(pTarget, lValue);
                }
                else if (ObjectCopier.IsNestedInstance(lValue) && pNesting < kMaxDepth)
                {
                    FillFields(lValue, pOwner, pNesting + 1);
                }
            }
        }

        static object Make(Type pType, string pName, GameObject pOwner)
        {
            if (!typeof(Object).IsAssignableFrom(pType))
                return ObjectCopier.DefaultFor(pType, 0);
            if (pType == typeof(GameObject))
                return NewObject(pName, pOwner);
            if (pType == typeof(Transform))
                return NewObject(pName, pOwner).transform;
            Type lType = Concrete(pType);
            if (lType == null || s_Path.Contains(lType))
                return null;
            if (typeof(Component).IsAssignableFrom(lType))
            {
                if (lType.Assembly == typeof(Object).Assembly)
                    return NewObject(pName, pOwner).AddComponent(lType);
                return new GameObject(pName, true, null).AddComponent(lType);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(lType))
            {
                ScriptableObject lAsset = ScriptableObject.CreateInstance(lType);
                lAsset.name = pName;
                Fill(lAsset);
                return lAsset;
            }
            Object lBlank = (Object)ObjectCopier.New(lType);
            lBlank.name = pName;
            return lBlank;
        }

        static GameObject NewObject(string pName, GameObject pOwner)
        {
            return new GameObject(pName, pOwner == null, pOwner == null ? null : pOwner.transform);
        }

        static Type Concrete(Type pType)
        {
            if (pType == typeof(Texture))
                return typeof(Texture2D);
            if (pType == typeof(Collider))
                return typeof(BoxCollider);
            if (pType == typeof(Collider2D))
                return typeof(BoxCollider2D);
            if (pType == typeof(Renderer))
                return typeof(MeshRenderer);
            if (pType.IsAbstract || pType == typeof(Object) || pType == typeof(Component) || pType == typeof(Behaviour) || pType == typeof(MonoBehaviour) || pType == typeof(ScriptableObject))
                return null;
            return pType;
        }

        // A prefab asset of the given component type (or a bare one for GameObject), filled as a
        // scene builder would fill it.
        internal static Object Prefab(Type pType, string pName)
        {
            s_Explicit++;
            // Prefab sets the callback depth to zero for the duration of the call, so any filling
            // it triggers stays enabled even when it is called from inside a message callback; the
            // finally block restores the caller's depth.
            int lCallbackDepth = Messages.s_CallbackDepth;
            Messages.s_CallbackDepth = 0;
            try
            {
                GameObject lPrefab = new GameObject(pName, true, null);
                if (pType == typeof(GameObject))
                    return lPrefab;
                if (pType == typeof(Transform))
                    return lPrefab.transform;
                Type lType = Concrete(pType);
                return lType == null ? null : lPrefab.AddComponent(lType);
            }
            finally
            {
                s_Explicit--;
                Messages.s_CallbackDepth = lCallbackDepth;
            }
        }

        internal static void Clear()
        {
            s_Depth = 0;
            s_Explicit = 0;
            s_BuilderDepth = 0;
            s_Path.Clear();
        }
    }
}
