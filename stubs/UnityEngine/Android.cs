// Stands in for UnityEngine.AndroidJavaClass/AndroidJavaObject: there is no Java VM off Android, so creating one throws.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw new InvalidOperationException("AndroidJavaObject " + className + ": Java classes are only available on Android.");
        }

        public T GetStatic<T>(string fieldName) { throw new InvalidOperationException("Java classes are only available on Android."); }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
