using System;
using UnityEngine;

/// <summary>
/// Walks the player through a first purchase one step at a time; each step brings its panel to the
/// front while the blackout covers the rest.
/// </summary>
public class PurchaseTutorial : UISingletonScreen<PurchaseTutorial>
{
    [Serializable]
    public class TutorialStep
    {
        public GameObject panel;
    }

    public GameObject blackoutPrefab;

    [SerializeField]
    private TutorialStep[] m_Steps;

    private int m_CurrentStep = -1;

    protected override string m_ScreenName
    {
        get { return "PurchaseTutorial"; }
    }

    public bool IsTutorialActive()
    {
        return m_CurrentStep >= 0 && m_CurrentStep < m_Steps.Length;
    }

    public void SetupTutorialUI()
    {
        m_CurrentStep = 0;
        ShowMenu();
        ShowStep();
    }

    public TutorialStep GetCurrentStep()
    {
        return IsTutorialActive() ? m_Steps[m_CurrentStep] : null;
    }

    /// <summary>
    /// Past the last step the tutorial ends and the screen closes.
    /// </summary>
    public void NextStep()
    {
        if (!IsTutorialActive())
        {
            return;
        }
        if (m_Steps[m_CurrentStep].panel != null)
        {
            m_Steps[m_CurrentStep].panel.SetActive(false);
        }
        m_CurrentStep++;
        if (IsTutorialActive())
        {
            ShowStep();
        }
        else
        {
            m_CurrentStep = -1;
            HideMenu();
        }
    }

    private void ShowStep()
    {
        if (IsTutorialActive() && m_Steps[m_CurrentStep].panel != null)
        {
            m_Steps[m_CurrentStep].panel.SetActive(true);
        }
    }
}
