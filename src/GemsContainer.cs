using UnityEngine;

/// <summary>
/// Marks where the end of run screen's gems land.
/// </summary>
public class GemsContainer : MonoBehaviour
{
}
