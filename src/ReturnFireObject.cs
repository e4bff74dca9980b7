using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A walker the player can tap to send back at the boss: it flies to the target along the curve's
/// arc, reports the hit, then reports that it is done.
/// </summary>
public class ReturnFireObject : MonoBehaviour
{
    public MeshRenderer m_Mesh;
    public Transform m_Root;
    [SerializeField]
    private float m_ArcHeight = 3.0f;

    public bool started { get; private set; }

    public BossWalkerController SplineWalkerController
    {
        get { return GetComponent<BossWalkerController>(); }
    }

    public void ResetReturnFire()
    {
        started = false;
    }

    /// <summary>
    /// pCurve gives the height of the arc (times m_ArcHeight) over the normalised flight time.
    /// </summary>
    public void StartReturnFire(AnimationCurve pCurve, float pTime, Transform pTarget, Action<ReturnFireObject> pOnHit, Action<ReturnFireObject> pOnFinished)
    {
        started = true;
        StartCoroutine(Fly(pCurve, pTime, pTarget, pOnHit, pOnFinished));
    }

    private IEnumerator Fly(AnimationCurve pCurve, float pTime, Transform pTarget, Action<ReturnFireObject> pOnHit, Action<ReturnFireObject> pOnFinished)
    {
        Vector3 lFrom = transform.position;
        float lElapsed = 0.0f;
        while (lElapsed < pTime)
        {
            lElapsed += Time.deltaTime;
            float lT = Mathf.Clamp01(lElapsed / pTime);
            Vector3 lPosition = Vector3.Lerp(lFrom, pTarget.position, lT);
            lPosition.y += pCurve.Evaluate(lT) * m_ArcHeight;
            transform.position = lPosition;
            yield return null;
        }

        if (pOnHit != null)
        {
            pOnHit(this);
        }
        if (pOnFinished != null)
        {
            pOnFinished(this);
        }
    }
}
