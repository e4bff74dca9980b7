/*
 * Message popup announcing that the next pending crafting recipe has finished. The message manager
 * may show it only when a crafting manager exists, a recipe is pending and the static NeedToSee
 * flag is set. Showing clears the flag, so the popup appears once each time the flag is raised.
 * Continue hides it and opens the crafting page.
 */
using BrivaRo.Crafting;
using UnityEngine;
using MessageScreens;

public class CraftingCompletePopup : UIScreen, IMessage
{
    public static bool NeedToSee = false;

	[SerializeField]
	private UILabel m_MessageLabel;

	protected override string m_ScreenName
	{
		get
		{
			return "CraftingCompletePopup";
		}
	}

    public override void ShowMenu()
    {
        base.ShowMenu();

        NeedToSee = false;

        // NextPending must be non-null here, which ReadyToDisplayMessage checks before display.
        RecipeBook.RecipeLookupResult lReci = MiderelCraftingManager.Instance.Recipes.FindRecipeByName(MiderelCraftingManager.Instance.NextPending.RecipeName);
        m_MessageLabel.text = string.Format(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Crafting_Complete_Message), MiderelCraftingManager.Instance.GetRecipeNameLocalised(lReci.Recipe));
    }

    public void ContinueClicked()
    {
        HideMenu();

        UISingletonScreen<CraftingPage>.Instance.ShowMenu(CraftingPage.Page.Crafting);
    }

    #region IMessage
    public void MessageSetup(MessageManager.MessageData pMsg)
    {
    }

    public bool ReadyToDisplayMessage()
    {
        return MiderelCraftingManager.Instance != null
            && MiderelCraftingManager.Instance.NextPending != null
            && NeedToSee;
    }

    public void OnMessageManagerWillShow()
    {
    }

    public void OnTestMessage(out object pMessageData)
    {
        pMessageData = null;
    }

    bool IMessage.IsScreenActive
    {
        get
        {
            return this.IsScreenActive;
        }
    }

    #endregion
}
