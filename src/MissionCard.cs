using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one mission: its description and progress, one point ball per point it is worth and a gem
/// when it pays a gem bonus. The balls are handed out one at a time to fly to the level bar.
/// </summary>
public class MissionCard : MonoBehaviour
{
    [SerializeField]
    private UILabel m_Description;
    [SerializeField]
    private UILabel m_Progress;
    [SerializeField]
    private float m_BallSpacing = 30.0f;

    private List<GameObject> m_Balls = new List<GameObject>();
    private GameObject m_Gem;
    private int m_NextBall;

    public Mission MissionData { get; private set; }

    public void Init(Mission pMission, bool pShowProgress, bool pCompleted)
    {
        MissionData = pMission;
        m_NextBall = 0;

        if (m_Description != null)
        {
            m_Description.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(pMission.m_Description), pMission.m_Target);
        }
        if (m_Progress != null)
        {
            m_Progress.gameObject.SetActive(pShowProgress && !pCompleted);
            m_Progress.text = Mathf.Min(pMission.m_Progress, pMission.m_Target) + "/" + pMission.m_Target;
        }

        for (int i = 0; i < pMission.GetPoints(); ++i)
        {
            m_Balls.Add(CreateBall("PointBall" + i, i));
        }
        if (pMission.m_GemBonus > 0)
        {
            m_Gem = CreateBall("Gem", pMission.GetPoints());
        }
    }

    private GameObject CreateBall(string pName, int pIndex)
    {
        GameObject lBall = new GameObject(pName);
        Generic.ObjectAttach(lBall.transform, transform);
        lBall.transform.localPosition = new Vector3(pIndex * m_BallSpacing, 0.0f, 0.0f);
        lBall.AddComponent<MissionPointBall>();
        return lBall;
    }

    /// <summary>
    /// The next point ball still on the card, or null when all have gone.
    /// </summary>
    public GameObject GetPointBall()
    {
        if (m_NextBall >= m_Balls.Count)
        {
            return null;
        }
        return m_Balls[m_NextBall++];
    }

    public GameObject GetGem()
    {
        return m_Gem;
    }
}
