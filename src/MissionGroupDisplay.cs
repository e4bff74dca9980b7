using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A column of mission cards. Only the first cards up to the visible limit show; popping the top card
/// slides the others up and reports when the slide is done.
/// </summary>
public class MissionGroupDisplay : MonoBehaviour
{
    [SerializeField]
    private MissionCard m_CardPrefab;
    [SerializeField]
    private float m_CardSpacing = 120.0f;
    [SerializeField]
    private float m_SlideTime = 0.3f;

    private List<MissionCard> m_Cards = new List<MissionCard>();
    /// <summary>
    /// int.MaxValue shows every card until SetVisibleLimit is called.
    /// </summary>
    private int m_VisibleLimit = int.MaxValue;

    public event Action OnCardSlideComplete;

    public MissionCard TopCard
    {
        get { return m_Cards.Count > 0 ? m_Cards[0] : null; }
    }

    public void SetVisibleLimit(int pLimit)
    {
        m_VisibleLimit = pLimit;
        Layout();
    }

    public void Init(Mission[] pMissions, bool pShowProgress, bool pCompleted)
    {
        // An entry may already be destroyed and read as null; it is skipped rather than destroyed
        // twice.
        for (int i = 0; i < m_Cards.Count; ++i)
        {
            if (m_Cards[i] != null)
            {
                Destroy(m_Cards[i].gameObject);
            }
        }
        m_Cards.Clear();

        for (int i = 0; i < pMissions.Length; ++i)
        {
            MissionCard lCard = Instantiate(m_CardPrefab) as MissionCard;
            Generic.ObjectAttach(lCard.transform, transform);
            lCard.Init(pMissions[i], pShowProgress, pCompleted);
            m_Cards.Add(lCard);
        }
        Layout();
    }

    public void PopTop()
    {
        if (m_Cards.Count == 0)
        {
            return;
        }

        if (m_Cards[0] != null)
        {
            Destroy(m_Cards[0].gameObject);
        }
        m_Cards.RemoveAt(0);
        Layout();
        // Invoke finds the method by name, so renaming SlideComplete_Invoke stops the event. It
        // fires m_SlideTime seconds after every pop.
        Invoke("SlideComplete_Invoke", m_SlideTime);
    }

    public void SlideComplete_Invoke()
    {
        if (OnCardSlideComplete != null)
        {
            OnCardSlideComplete();
        }
    }

    private void Layout()
    {
        for (int i = 0; i < m_Cards.Count; ++i)
        {
            // With m_CardSpacing 120, the card at index 2 sits at y = -240.
            m_Cards[i].transform.localPosition = new Vector3(0.0f, -i * m_CardSpacing, 0.0f);
            // Cards past the limit are only hidden, so popping the top one brings the next one
            // into view.
            m_Cards[i].gameObject.SetActive(i < m_VisibleLimit);
        }
    }
}
