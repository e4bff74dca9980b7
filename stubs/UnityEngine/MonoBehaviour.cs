// Stands in for UnityEngine.MonoBehaviour: script components with coroutines and Invoke.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Live;
        internal bool m_Started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // A null routine gives null here with no error, while Unity throws a
            // NullReferenceException.
            if (routine == null)
                return null;
            return Coroutines.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            System.Reflection.MethodInfo lMethod = Messages.Find(GetType(), methodName, value == null ? 0 : 1);
            if (lMethod == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator lRoutine = Messages.Call(this, lMethod, value == null ? null : new object[] { value }) as IEnumerator;
            return lRoutine == null ? null : Coroutines.Start(this, lRoutine, methodName);
        }

        public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, c => c.m_Routine == routine); }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                Coroutines.Stop(this, c => c == routine);
        }

        public void StopCoroutine(string methodName) { Coroutines.Stop(this, c => c.m_MethodName == methodName); }

        public void StopAllCoroutines() { Coroutines.Stop(this, c => true); }

        public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, 0f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineLoop.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke() { EngineLoop.CancelInvokes(this, null); }

        public void CancelInvoke(string methodName) { EngineLoop.CancelInvokes(this, methodName); }

        public bool IsInvoking() { return EngineLoop.IsInvoking(this, null); }

        public bool IsInvoking(string methodName) { return EngineLoop.IsInvoking(this, methodName); }
    }
}
