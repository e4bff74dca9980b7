// Stands in for Unity's message dispatch: finds script methods by name through reflection and calls them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags kFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();

        // Nesting depth of script callbacks being run; placeholders are filled only outside them.
        internal static int s_CallbackDepth;

        // The most derived declaration with that name (any access), taking pArgCount parameters
        // (-1: none or one). Engine base classes are not searched.
        internal static MethodInfo Find(Type pType, string pName, int pArgCount)
        {
            var lKey = (pType, pName, pArgCount);
            MethodInfo lMethod;
            if (s_Cache.TryGetValue(lKey, out lMethod))
                return lMethod;
            for (Type lType = pType; lType != null && lType != typeof(MonoBehaviour) && lType != typeof(ScriptableObject) && lType != typeof(object); lType = lType.BaseType)
            {
                foreach (MethodInfo lCandidate in lType.GetMethods(kFlags))
                {
                    if (lCandidate.Name != pName || lCandidate.IsGenericMethodDefinition)
                        continue;
                    int lCount = lCandidate.GetParameters().Length;
                    if (pArgCount >= 0 ? lCount == pArgCount : lCount <= 1)
                    {
                        lMethod = lCandidate;
                        break;
                    }
                }
                if (lMethod != null)
                    break;
            }
            s_Cache[lKey] = lMethod;
            return lMethod;
        }

        internal static object Call(Object pTarget, MethodInfo pMethod, object[] pArgs)
        {
            s_CallbackDepth++;
            try
            {
                return pMethod.Invoke(pTarget, pArgs);
            }
            catch (TargetInvocationException lException)
            {
                Debug.LogException(lException.InnerException ?? lException, pTarget);
                return null;
            }
            catch (ArgumentException lException)
            {
                Debug.LogError("Failed to call " + pTarget.GetType().Name + "." + pMethod.Name + ": " + lException.Message);
                return null;
            }
            finally
            {
                s_CallbackDepth--;
            }
        }

        // Calls the parameterless message pName if the object's class has one; a Start that
        // returns an enumerator runs as a coroutine.
        internal static void Send(Object pTarget, string pName)
        {
            MethodInfo lMethod = Find(pTarget.GetType(), pName, 0);
            if (lMethod == null)
                return;
            object lResult = Call(pTarget, lMethod, null);
            if (lResult is System.Collections.IEnumerator && pTarget is MonoBehaviour)
                ((MonoBehaviour)pTarget).StartCoroutine((System.Collections.IEnumerator)lResult);
        }

        internal static void Send(Object pTarget, string pName, object pArg)
        {
            MethodInfo lMethod = Find(pTarget.GetType(), pName, 1);
            // The return value is dropped, so a one-argument message written as an iterator never
            // runs its body here. An example is OnCollisionEnter(Collision) with yield. Unity runs
            // collision and trigger messages written that way as coroutines.
            if (lMethod != null)
                Call(pTarget, lMethod, new object[] { pArg });
        }

        internal static bool Has(Type pType, string pName)
        {
            return Find(pType, pName, -1) != null;
        }

        // SendMessage to every script on the object; true when one had the method.
        internal static bool SendTo(GameObject pObject, string pName, object pValue)
        {
            bool lFound = false;
            foreach (Component lComponent in pObject.m_Components.ToArray())
            {
                if (lComponent.m_Destroyed || !(lComponent is MonoBehaviour))
                    continue;
                MethodInfo lMethod = Find(lComponent.GetType(), pName, -1);
                if (lMethod == null)
                    continue;
                lFound = true;
                ParameterInfo[] lParameters = lMethod.GetParameters();
                object[] lArgs = null;
                if (lParameters.Length == 1)
                {
                    Type lType = lParameters[0].ParameterType;
                    lArgs = new object[] { pValue ?? (lType.IsValueType ? Activator.CreateInstance(lType) : null) };
                }
                Call(lComponent, lMethod, lArgs);
            }
            return lFound;
        }

        internal static void CheckReceiver(bool pFound, string pName, SendMessageOptions pOptions)
        {
            if (!pFound && pOptions == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + pName + " has no receiver!");
        }
    }
}
