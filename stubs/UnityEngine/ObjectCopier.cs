// Stands in for Unity's serializer: which fields are serialized, their default values, and Instantiate's copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050

namespace UnityEngine
{
    internal static class ObjectCopier
    {
        /// <summary>
        /// Nested serializable class instances are defaulted and copied only down to this depth
        /// here, while Unity's serializer stops at a depth limit of 10.
        /// </summary>
        const int kMaxDepth = 7;
        const BindingFlags kFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, bool> s_Serializable = new Dictionary<Type, bool>();

        // Public or [SerializeField], not static/readonly/[NonSerialized], of a serializable type;
        // base class fields first.
        internal static FieldInfo[] SerializedFields(Type pType)
        {
            FieldInfo[] lFields;
            if (s_Fields.TryGetValue(pType, out lFields))
                return lFields;
            List<Type> lChain = new List<Type>();
            for (Type lType = pType; lType != null && lType != typeof(object) && lType != typeof(Object); lType = lType.BaseType)
                lChain.Insert(0, lType);
            List<FieldInfo> lResult = new List<FieldInfo>();
            foreach (Type lType in lChain)
            {
                foreach (FieldInfo lField in lType.GetFields(kFlags))
                {
                    if (lField.IsStatic || lField.IsInitOnly || lField.IsLiteral || lField.IsNotSerialized)
                        continue;
                    if (!lField.IsPublic && !lField.IsDefined(typeof(SerializeField), true))
                        continue;
                    // IsSerializableType rejects abstract and interface field types, so a field of
                    // such a type is left out here even when marked [SerializeReference], which
                    // Unity serializes by reference.
                    if (IsSerializableType(lField.FieldType))
                        lResult.Add(lField);
                }
            }
            lFields = lResult.ToArray();
            s_Fields[pType] = lFields;
            return lFields;
        }

        internal static bool IsSerializableType(Type pType)
        {
            bool lResult;
            if (s_Serializable.TryGetValue(pType, out lResult))
                return lResult;
            if (pType.IsPrimitive || pType.IsEnum || pType == typeof(string) || typeof(Object).IsAssignableFrom(pType))
                lResult = true;
            else if (pType.IsArray)
                lResult = pType.GetArrayRank() == 1 && IsElementType(pType.GetElementType());
            else if (IsList(pType))
                lResult = IsElementType(pType.GetGenericArguments()[0]);
            else
                lResult = !pType.IsAbstract && !pType.IsInterface && !pType.IsGenericTypeDefinition && !pType.IsPointer
                    && !typeof(Delegate).IsAssignableFrom(pType)
                    && (pType.Namespace == null || !pType.Namespace.StartsWith("System"))
                    && (pType.Attributes & TypeAttributes.Serializable) != 0;
            s_Serializable[pType] = lResult;
            return lResult;
        }

        static bool IsElementType(Type pType)
        {
            return !pType.IsArray && !IsList(pType) && IsSerializableType(pType);
        }

        internal static bool IsList(Type pType)
        {
            return pType.IsGenericType && pType.GetGenericTypeDefinition() == typeof(List<>);
        }

        // Fields that the engine's own classes declare (enabled, renderer state ...): copied, but
        // never given defaults or placeholders.
        internal static bool IsEngineField(FieldInfo pField)
        {
            Type lType = pField.DeclaringType;
            return lType.Namespace != null && lType.Namespace.StartsWith("UnityEngine") && typeof(Object).IsAssignableFrom(lType);
        }

        internal static object New(Type pType)
        {
            try
            {
                return Activator.CreateInstance(pType, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(pType);
            }
        }

        // What Unity's serializer leaves in a null field: "" for strings, empty lists and arrays, a
        // new instance of a serializable class; null for object references.
        internal static object DefaultFor(Type pType, int pDepth)
        {
            if (pType == typeof(string))
                return "";
            if (pType.IsArray)
                return Array.CreateInstance(pType.GetElementType(), 0);
            if (IsList(pType))
                return Activator.CreateInstance(pType);
            if (pType.IsClass && !typeof(Object).IsAssignableFrom(pType) && IsSerializableType(pType) && pDepth < kMaxDepth)
            {
                object lValue = New(pType);
                InitDefaults(lValue, pDepth + 1);
                return lValue;
            }
            return null;
        }

        internal static void InitDefaults(object pTarget, int pDepth = 0)
        {
            foreach (FieldInfo lField in SerializedFields(pTarget.GetType()))
            {
                if (IsEngineField(lField))
                    continue;
                object lValue = lField.GetValue(pTarget);
                if (lValue == null)
                {
                    lValue = DefaultFor(lField.FieldType, pDepth);
                    if (lValue != null)
                        lField.SetValue(pTarget, lValue);
                }
                else if (IsNestedInstance(lValue) && pDepth < kMaxDepth)
                {
                    InitDefaults(lValue, pDepth + 1);
                }
            }
        }

        // A [Serializable] class instance held by value in a field (not a string, list or asset).
        internal static bool IsNestedInstance(object pValue)
        {
            Type lType = pValue.GetType();
            return lType.IsClass && !(pValue is string) && !(pValue is Object) && !(pValue is IList) && IsSerializableType(lType);
        }

        internal static void CopyFields(object pSource, object pTarget, Dictionary<Object, Object> pMap, int pDepth)
        {
            foreach (FieldInfo lField in SerializedFields(pSource.GetType()))
                lField.SetValue(pTarget, CopyValue(lField.GetValue(pSource), lField.FieldType, pMap, pDepth));
        }

        static object CopyValue(object pValue, Type pDeclared, Dictionary<Object, Object> pMap, int pDepth)
        {
            if (pValue == null)
                return DefaultFor(pDeclared, pDepth);
            Object lObject = pValue as Object;
            if ((object)lObject != null)
            {
                Object lMapped;
                return pMap != null && pMap.TryGetValue(lObject, out lMapped) ? lMapped : lObject;
            }
            Type lType = pValue.GetType();
            if (lType.IsPrimitive || lType.IsEnum || pValue is string || (lType.IsValueType && lType.Namespace == "UnityEngine"))
                return pValue;
            if (lType.IsArray)
            {
                Array lSource = (Array)pValue;
                Type lElement = lType.GetElementType();
                Array lCopy = Array.CreateInstance(lElement, lSource.Length);
                for (int i = 0; i < lSource.Length; i++)
                    lCopy.SetValue(CopyValue(lSource.GetValue(i), lElement, pMap, pDepth + 1), i);
                return lCopy;
            }
            if (IsList(lType))
            {
                Type lElement = lType.GetGenericArguments()[0];
                IList lCopy = (IList)Activator.CreateInstance(lType);
                foreach (object lItem in (IList)pValue)
                    lCopy.Add(CopyValue(lItem, lElement, pMap, pDepth + 1));
                return lCopy;
            }
            if (pDepth >= kMaxDepth || !IsSerializableType(lType))
                return lType.IsValueType ? pValue : null;
            object lResult = New(lType);
            CopyFields(pValue, lResult, pMap, pDepth + 1);
            return lResult;
        }

        internal static Object Instantiate(Object pOriginal, Transform pParent, bool pWorldSpace, Vector3? pPosition, Quaternion? pRotation)
        {
            if (pOriginal == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject lSourceObject = pOriginal as GameObject;
            if (lSourceObject == null && pOriginal is Component)
                lSourceObject = ((Component)pOriginal).gameObject;
            if (lSourceObject == null)
                return CopyAsset(pOriginal);

            Dictionary<Object, Object> lMap = new Dictionary<Object, Object>();
            List<Component> lSources = new List<Component>();
            Transform lSource = lSourceObject.transform;
            GameObject lRoot = CopyTree(lSource, null, lMap, lSources);
            foreach (Component lComponent in lSources)
            {
                Component lCopy = (Component)lMap[lComponent];
                CopyFields(lComponent, lCopy, lMap, 0);
                lCopy.CopyStateFrom(lComponent);
            }
            lRoot.name = lSourceObject.name + "(Clone)";
            Transform lTransform = lRoot.transform;
            if (pParent != null)
                lTransform.AttachTo(pParent);
            if (pPosition.HasValue)
            {
                lTransform.position = pPosition.Value;
                lTransform.rotation = pRotation.Value;
            }
            else if (pParent == null || pWorldSpace)
            {
                lTransform.position = lSource.position;
                lTransform.rotation = lSource.rotation;
            }
            foreach (Component lComponent in lSources)
                if (lMap[lComponent] is MonoBehaviour)
                    EngineLoop.s_Behaviours.Add((MonoBehaviour)lMap[lComponent]);
            EngineLoop.SyncHierarchy(lRoot);
            return lMap[pOriginal];
        }

        static GameObject CopyTree(Transform pSource, Transform pParent, Dictionary<Object, Object> pMap, List<Component> pSources)
        {
            GameObject lSourceObject = pSource.gameObject;
            GameObject lCopy = new GameObject(lSourceObject.name, false, pParent);
            lCopy.m_ActiveSelf = lSourceObject.m_ActiveSelf;
            lCopy.tag = lSourceObject.tag;
            lCopy.layer = lSourceObject.layer;
            Transform lTransform = lCopy.transform;
            lTransform.m_LocalPosition = pSource.m_LocalPosition;
            lTransform.m_LocalRotation = pSource.m_LocalRotation;
            lTransform.m_LocalScale = pSource.m_LocalScale;
            pMap[lSourceObject] = lCopy;
            pMap[pSource] = lTransform;
            foreach (Component lComponent in lSourceObject.m_Components)
            {
                if (lComponent is Transform || lComponent.m_Destroyed)
                    continue;
                Component lNew = (Component)New(lComponent.GetType());
                lNew.m_GameObject = lCopy;
                lCopy.m_Components.Add(lNew);
                pMap[lComponent] = lNew;
                pSources.Add(lComponent);
            }
            foreach (Transform lChild in pSource.m_Children)
                CopyTree(lChild, lTransform, pMap, pSources);
            return lCopy;
        }

        static Object CopyAsset(Object pOriginal)
        {
            Object lCopy = (Object)New(pOriginal.GetType());
            CopyFields(pOriginal, lCopy, null, 0);
            lCopy.CopyStateFrom(pOriginal);
            lCopy.name = pOriginal.name + "(Clone)";
            if (lCopy is ScriptableObject)
            {
                Messages.Send(lCopy, "Awake");
                Messages.Send(lCopy, "OnEnable");
            }
            return lCopy;
        }
    }
}
