/*
 * Crafting-failure popup that runs an optional callback when it is hidden. The callback is cleared
 * after running, so a later plain ShowMenu does not call it again.
 */
using System;
using UnityEngine;

public class CraftingFailedPopup : UISingletonScreen<CraftingFailedPopup>
{
    private Action m_OnDismiss;

    protected override string m_ScreenName
    {
        get
        {
            return "CraftingFailedPopup";
        }
    }

    public void ShowMenu(Action lOnDismiss)
    {
        m_OnDismiss = lOnDismiss;
        ShowMenu();
    }

    public override void HideMenu()
    {
        base.HideMenu();
        if (m_OnDismiss != null)
        {
            m_OnDismiss();
        }
        m_OnDismiss = null;
    }
}
