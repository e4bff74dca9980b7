using System;
using UnityEngine;

/// <summary>
/// A boss lane walker: moves along its lane at speed (units a second, negative for backwards) until it
/// has covered its maximum distance, then reports itself finished. It knocks the runner down when they
/// meet in a lane, unless it has been sent back at the boss.
/// </summary>
public class BossWalkerController : MonoBehaviour
{
    public float speed;

    [SerializeField]
    private float m_HitDepth = 0.8f;
    [SerializeField]
    private float m_HitHeight = 1.0f;

    private float m_MaxDistance;
    private float m_Travelled;
    private Action<BossWalkerController> m_OnFinished;
    private ReturnFireObject m_ReturnFire;

    public void Initialise(float pMaxDistance, Action<BossWalkerController> pOnFinished)
    {
        m_MaxDistance = pMaxDistance;
        m_OnFinished = pOnFinished;
        m_Travelled = 0.0f;
        m_ReturnFire = GetComponent<ReturnFireObject>();
        if (m_ReturnFire != null)
        {
            m_ReturnFire.ResetReturnFire();
        }
    }

    private void Update()
    {
        if (m_OnFinished == null || (m_ReturnFire != null && m_ReturnFire.started))
        {
            return;
        }

        float lStep = speed * Time.deltaTime;
        transform.position += new Vector3(0.0f, 0.0f, lStep);
        m_Travelled += Mathf.Abs(lStep);

        CheckHitRunner();

        if (m_Travelled >= m_MaxDistance)
        {
            Action<BossWalkerController> lOnFinished = m_OnFinished;
            m_OnFinished = null;
            lOnFinished(this);
        }
    }

    private void CheckHitRunner()
    {
        MiderelController lMiderel = SingletonMonoBehaviour<MiderelController>.Instance;
        Vector3 lRunner = lMiderel.transform.position;
        Vector3 lPosition = transform.position;
        if (Mathf.Abs(lRunner.z - lPosition.z) < m_HitDepth
            && Mathf.Abs(lRunner.x - lPosition.x) < lMiderel.LaneWidth * 0.5f
            && lRunner.y - lPosition.y < m_HitHeight)
        {
            lMiderel.Crash();
        }
    }
}
