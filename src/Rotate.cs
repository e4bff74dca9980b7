/*
 * Spins its game object every frame by rotateSpeed degrees per second, after an optional random
 * turn when enabled.
 */
using UnityEngine;

/// <summary>
/// Rotate this GameObject 
/// </summary>
public class Rotate : MonoBehaviour
{
    public Vector3 rotateSpeed;
    public Vector3 randomEnableOffset;

    public void OnEnable()
    {
        if(randomEnableOffset.sqrMagnitude > 0)
        {
            transform.Rotate(Random.Range(0f,1f) * randomEnableOffset);
        }
    }

    void Update()
    {
        transform.Rotate(rotateSpeed * Time.deltaTime);
    }
}
