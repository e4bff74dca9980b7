// Stands in for UnityEngine.Assertions.Assert: a failed check throws AssertionException.
using System;

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage) : base(userMessage == null ? message : message + "\n" + userMessage) { }
    }

    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition)
                throw new AssertionException("Value was False", message);
        }

        public static void IsFalse(bool condition, string message = null)
        {
            if (condition)
                throw new AssertionException("Value was True", message);
        }

        public static void IsNotNull(object value, string message = null)
        {
            if (value == null || (value is Object && !(Object)value))
                throw new AssertionException("Value was Null", message);
        }
    }
}
