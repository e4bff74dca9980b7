/*
 * Resets the object's scale uniformly every LateUpdate, overriding any scale set earlier in the
 * frame.
 */
using UnityEngine;

public class BigHeadMode : MonoBehaviour
{
    public float scale = 2;
    public void LateUpdate()
    {
        transform.localScale = new Vector3(scale, scale, scale);
    }
}
