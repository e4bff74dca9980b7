// Stands in for Unity's coroutines: the Coroutine handle and the scheduler that resumes them each frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal Coroutines.Phase m_Phase;
        internal int m_YieldFrame;
        internal double m_ResumeTime;
        internal Func<bool> m_Ready;

        internal Coroutine() { }
    }

    internal static class Coroutines
    {
        internal enum Phase { Update, FixedUpdate, EndOfFrame }

        static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour pOwner, IEnumerator pRoutine, string pMethodName)
        {
            if (pOwner.m_Destroyed || !pOwner.m_GameObject.IsLive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + pOwner.name + "' is inactive!");
                return null;
            }
            Coroutine lCoroutine = new Coroutine { m_Owner = pOwner, m_Routine = pRoutine, m_MethodName = pMethodName };
            lCoroutine.m_Stack.Push(pRoutine);
            s_Running.Add(lCoroutine);
            Advance(lCoroutine);
            return lCoroutine;
        }

        internal static void Stop(MonoBehaviour pOwner, Predicate<Coroutine> pMatch)
        {
            foreach (Coroutine lCoroutine in s_Running.ToArray())
                if (lCoroutine.m_Owner == pOwner && pMatch(lCoroutine))
                    Finish(lCoroutine);
        }

        internal static void Clear()
        {
            foreach (Coroutine lCoroutine in s_Running)
                lCoroutine.m_Done = true;
            s_Running.Clear();
        }

        static void Finish(Coroutine pCoroutine)
        {
            pCoroutine.m_Done = true;
            pCoroutine.m_Stack.Clear();
            s_Running.Remove(pCoroutine);
        }

        internal static void Resume(Phase pPhase)
        {
            foreach (Coroutine lCoroutine in s_Running.ToArray())
            {
                if (lCoroutine.m_Done || lCoroutine.m_Phase != pPhase)
                    continue;
                if (pPhase == Phase.Update)
                {
                    if (Time.frameCount <= lCoroutine.m_YieldFrame || Time.s_Time + 1e-7 < lCoroutine.m_ResumeTime)
                        continue;
                    if (lCoroutine.m_Ready != null && !Ready(lCoroutine))
                        continue;
                }
                Advance(lCoroutine);
            }
        }

        static bool Ready(Coroutine pCoroutine)
        {
            try
            {
                return pCoroutine.m_Ready();
            }
            catch (Exception lException)
            {
                Debug.LogException(lException);
                Finish(pCoroutine);
                return false;
            }
        }

        // Runs the coroutine up to its next yield that waits.
        static void Advance(Coroutine pCoroutine)
        {
            while (!pCoroutine.m_Done)
            {
                IEnumerator lTop = pCoroutine.m_Stack.Peek();
                bool lMoved;
                Messages.s_CallbackDepth++;
                try
                {
                    lMoved = lTop.MoveNext();
                }
                catch (Exception lException)
                {
                    Debug.LogException(lException, pCoroutine.m_Owner);
                    Finish(pCoroutine);
                    return;
                }
                finally
                {
                    Messages.s_CallbackDepth--;
                }
                if (pCoroutine.m_Done)
                    return;
                if (!lMoved)
                {
                    pCoroutine.m_Stack.Pop();
                    if (pCoroutine.m_Stack.Count == 0)
                    {
                        Finish(pCoroutine);
                        return;
                    }
                    continue;
                }
                if (Wait(pCoroutine, lTop.Current))
                    return;
            }
        }

        // Sets what the coroutine waits for; false when it goes on at once (a nested enumerator).
        static bool Wait(Coroutine pCoroutine, object pYield)
        {
            pCoroutine.m_YieldFrame = Time.frameCount;
            pCoroutine.m_Phase = Phase.Update;
            pCoroutine.m_ResumeTime = 0;
            pCoroutine.m_Ready = null;
            if (pYield is WaitForSeconds)
                pCoroutine.m_ResumeTime = Time.s_Time + ((WaitForSeconds)pYield).m_Seconds;
            else if (pYield is WaitForEndOfFrame)
                pCoroutine.m_Phase = Phase.EndOfFrame;
            else if (pYield is WaitForFixedUpdate)
                pCoroutine.m_Phase = Phase.FixedUpdate;
            else if (pYield is CustomYieldInstruction)
            {
                CustomYieldInstruction lInstruction = (CustomYieldInstruction)pYield;
                pCoroutine.m_Ready = () => !lInstruction.keepWaiting;
                if (!lInstruction.keepWaiting)
                    return false;
            }
            else if (pYield is Coroutine)
            {
                Coroutine lOther = (Coroutine)pYield;
                pCoroutine.m_Ready = () => lOther.m_Done;
            }
            else if (pYield is AsyncOperation)
            {
                AsyncOperation lOperation = (AsyncOperation)pYield;
                pCoroutine.m_Ready = () => lOperation.isDone;
            }
            else if (pYield is IEnumerator)
            {
                pCoroutine.m_Stack.Push((IEnumerator)pYield);
                return false;
            }
            return true;
        }
    }
}
