using UnityEngine;

/// <summary>
/// Chooses how an indestructible walker moves (walking or rolling; Random picks one) and plays the
/// matching animation.
/// </summary>
public class ElCrocoSplineWalker : MonoBehaviour
{
    [SerializeField]
    private Animation m_Animation;

    private eWalker m_Mode = eWalker.Walk;

    public eWalker Mode
    {
        get { return m_Mode; }
        set
        {
            m_Mode = value == eWalker.Random ? (Random.Range(0, 2) == 0 ? eWalker.Walk : eWalker.Roll) : value;
            if (m_Animation != null)
            {
                m_Animation.Play(m_Mode.ToString());
            }
        }
    }
}
