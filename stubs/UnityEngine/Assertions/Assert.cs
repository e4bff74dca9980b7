// Stands in for UnityEngine.Assertions: the game imports the namespace and calls none of it.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
