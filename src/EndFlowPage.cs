/*
 * Base for end-of-flow pages. Showing enables an optional full-screen button, and both that button
 * and the back button route into Next, which by default only hides the page.
 */
using UnityEngine;
using System.Collections.Generic;

public class EndFlowPage<T> : UISingletonScreen<T> where T : class
{
    [SerializeField]
    private UIButton m_FullScreenButton;

    public override void ShowMenu()
    {    
		base.ShowMenu ();
		
		if (m_FullScreenButton != null)
		{
			m_FullScreenButton.gameObject.SetActive(true);
            // Replacing the whole list keeps repeated showings from stacking handlers.
            m_FullScreenButton.onClick = new List<EventDelegate>{new EventDelegate(Next)};
		}
    }
    
    public override void HideMenu()
    {
        base.HideMenu();

        if (m_FullScreenButton != null)
		{
			m_FullScreenButton.gameObject.SetActive(false);
		}
    }

    public virtual void Next()
    {
        HideMenu();
    }

    protected override void BackButton()
    {
        Next();
    }

    public virtual bool NeedToShow()
    {
        return true;
    }
}
