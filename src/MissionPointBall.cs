using System.Collections;
using UnityEngine;

/// <summary>
/// A mission point (or gem) that flies off its card to the level bar; the callback runs when it
/// arrives.
/// </summary>
public class MissionPointBall : MonoBehaviour
{
    [SerializeField]
    private float m_TweenTime = 0.4f;
    [SerializeField]
    private Vector3 m_TargetOffset = new Vector3(0.0f, 200.0f, 0.0f);

    public void TweenPoint(EventDelegate pOnFinished)
    {
        StartCoroutine(Tween(pOnFinished));
    }

    private IEnumerator Tween(EventDelegate pOnFinished)
    {
        Vector3 lFrom = transform.localPosition;
        Vector3 lTo = lFrom + m_TargetOffset;
        float lElapsed = 0.0f;
        while (lElapsed < m_TweenTime)
        {
            lElapsed += Time.deltaTime;
            transform.localPosition = Vector3.Lerp(lFrom, lTo, Mathf.Clamp01(lElapsed / m_TweenTime));
            yield return null;
        }

        gameObject.SetActive(false);
        if (pOnFinished != null)
        {
            pOnFinished.Execute();
        }
    }
}
