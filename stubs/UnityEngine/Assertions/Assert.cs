// Stands in for UnityEngine.Assertions.Assert: a failed check throws AssertionException.
using System;

namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
