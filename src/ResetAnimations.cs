/*
 * On each enable, puts every Animation under this object back at the first frame of its clip by
 * rewinding it, sampling that pose and stopping it.
 */
using UnityEngine;

public class ResetAnimations : MonoBehaviour
{
    void OnEnable()
    {
        DoReset();
    }

    public void DoReset()
    {
        Animation[] chestAnims = GetComponentsInChildren<Animation>();
        for (int i = 0; i < chestAnims.Length; ++i)
        {
            chestAnims[i].Rewind();
            chestAnims[i].Play();
            chestAnims[i].Sample();
            chestAnims[i].Stop();
        }
    }

}
