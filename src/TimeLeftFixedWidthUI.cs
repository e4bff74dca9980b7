/*
 * Shows remaining time either as one localised label or, when a day or less remains, split into a
 * counter label and a separate text label.
 */
using UnityEngine;

public class TimeLeftFixedWidthUI : MonoBehaviour 
{
    [Header("Full label - non-fixed font")]
    [SerializeField]
    private UILabel m_FullLabel;



    [SerializeField, Header("Split label")]
    private UILabel m_splitCounter;

    [SerializeField]
    private UILabel m_SplitText;


    [ContextMenu("Test")]
    void Test()
    {
        UpdateTimeLeft(new System.TimeSpan(3, 0, 59));
    }

    public void UpdateTimeLeft(System.TimeSpan lSpan)
    {
        // TotalDays ≤ 1 selects the split layout; the Test span of 3 h 0 m 59 s is about 0.125
        // days, so it takes the split path.
        bool lShowSeconds = lSpan.TotalDays <= 1;

        m_FullLabel.gameObject.SetActive(!lShowSeconds);
        m_splitCounter.gameObject.SetActive(lShowSeconds);
        m_SplitText.gameObject.SetActive(lShowSeconds);

        string lCounterLabel = lSpan.ToReadableString(true, true);
        
        if (!lShowSeconds)
        {
            m_FullLabel.text = string.Format(SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Time_X_Left), lCounterLabel);
        }
        else
        {
            // The text part is the first non-empty piece of the localised format split around {0};
            // a format of "{0} left" would give "left" after trimming.
            string lText = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.Time_X_Left).Split(new string[]{"{0}"}, System.StringSplitOptions.RemoveEmptyEntries)[0];
            lText = lText.Trim();

            m_splitCounter.text = lCounterLabel;
            m_SplitText.text = lText;
        }


    }
}
