// Stands in for UnityEngine.Analytics: the game imports the namespace and calls none of it.
namespace UnityEngine.Analytics
{
    public static class Analytics
    {
    }
}
