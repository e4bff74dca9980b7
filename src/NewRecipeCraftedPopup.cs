/*
 * Popup announcing a newly crafted recipe. ShowForRecipe fills the heading, message and time
 * labels, builds a recipe tile and stores the confirm and cancel callbacks. It then shows the
 * screen and only afterwards marks the recipe discovered. Confirm and Cancel each hide the popup
 * before running their callback, so the callback runs with this popup already closed.
 */
using System;
using UnityEngine;
using BrivaRo.Crafting;

public class NewRecipeCraftedPopup : UISingletonScreen<NewRecipeCraftedPopup>
{
    [SerializeField]
    private UILabel m_HeadingLabel;

    [SerializeField]
    private UILabel m_Message1Label;

    [SerializeField]
    private UILabel m_TimeLabel;

    [SerializeField]
    private MiderelRecipeTile m_RecipeTilePrefab;

    [SerializeField]
    private Transform m_RecipeTilePlaceholder;

    private Action m_OnConfirm;

    private Action m_OnCancel;

    private MiderelRecipeTile m_RecipeTile;

    protected override string m_ScreenName
    {
        get
        {
            return "NewRecipeCraftedPopup";
        }
    }

    public void ShowForRecipe(CraftingRecipe lRecipe, Action lOnConfirm, Action lOnCancel)
    {
        m_HeadingLabel.text = string.Format(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.NewGeneric), LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Recipe));
        m_Message1Label.text = string.Format(LocalisationManager.Instance.GetLocalisation(LocalisationEnum.Crafting_NewRecipe_Message), MiderelCraftingManager.Instance.GetRecipeNameLocalised(lRecipe));
        // Seconds become a span; 90 gives 1 minute 30 seconds, and GetDurationString decides how
        // it reads.
        m_TimeLabel.text = MiderelCraftingManager.Instance.GetDurationString(new TimeSpan(0, 0, lRecipe.CraftingTimeSeconds), false);
        m_RecipeTile = GameObject.Instantiate(m_RecipeTilePrefab.gameObject).GetComponent<MiderelRecipeTile>();
        m_RecipeTile.Init(lRecipe);

        // The new tile is still unparented, so clearing the placeholder removes only earlier
        // tiles.
        Generic.DestroyChildren(m_RecipeTilePlaceholder);
        Generic.ObjectAttach(m_RecipeTile.transform, m_RecipeTilePlaceholder);

        // Overwrites callbacks from any previous showing; a null callback is simply skipped later.
        m_OnConfirm = lOnConfirm;
        m_OnCancel = lOnCancel;

        ShowMenu();
        MiderelCraftingManager.Instance.MarkAsDiscovered(lRecipe);
    }

    public void Confirm()
    {
        HideMenu();
        if (m_OnConfirm != null)
        {
            m_OnConfirm();
        }
    }

    public void Cancel()
    {
        HideMenu();
        if (m_OnCancel != null)
        {
            m_OnCancel();
        }
    }
}
