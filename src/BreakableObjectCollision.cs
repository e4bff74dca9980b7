using UnityEngine;

/// <summary>
/// Marks the collision part of a breakable track object.
/// </summary>
public class BreakableObjectCollision : MonoBehaviour
{
}
