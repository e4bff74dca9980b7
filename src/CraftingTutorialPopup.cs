/*
 * Shows a message-queue popup that introduces crafting and opens the crafting screen.
 * ReadyToDisplayMessage lets the message manager show it only after the main game tutorial is done
 * and while the crafting tutorial has neither started nor finished. Back only logs, so it never
 * closes the popup.
 */
using UnityEngine;
using MessageScreens;

public class CraftingTutorialPopup : UISingletonScreen<CraftingTutorialPopup>, IMessage
{
    #region Properties

    protected override string m_ScreenName
    {
        get { return name; }
    }

    #endregion

    #region MessageScreens.IMessage Implementation

    public void CreateMessage()
    {
        MessageScreens.MessageManager.Instance.CreateMessage("CraftingTutorialStart");
    }

    protected override void BackButton()
    {
        MoonBug.Log("Crafting Tutotorial popup disabled back button", Application.isEditor);
    }

    /// <summary>
    /// Hides itself first, then opens the crafting screen on its Crafting tab.
    /// </summary>
    public void OpenCrafting()
    {
        HideMenu();
        UISingletonScreen<CraftingPage>.Instance.ShowMenu(CraftingPage.Page.Crafting);
    }

    public void MessageSetup(MessageScreens.MessageManager.MessageData pMsg)
    {
        
    }

    bool IMessage.IsScreenActive { get { return IsScreenActive; } }

    public bool ReadyToDisplayMessage()
    {
        return (GameController.Instance.tutorialComplete
        && !CraftingTutorial.Instance.TutorialStarted && !CraftingTutorial.Instance.TutorialComplete);
    }

    public void OnMessageManagerWillShow()
    {
    }

    public void OnTestMessage(out object pMessageData)
    {
        pMessageData = null;
    }

    #endregion
}
