/*
 * A recipe list entry showing ingredients and rewards with dragging turned off, a crafting time
 * that reads ??? until the recipe has been crafted, and a description. Entries expand like an
 * accordion: a static field holds the single open entry. Toggling one entry closes any other
 * first, then enables or disables its buttons and runs its open or close event list.
 */
using System.Collections.Generic;
using UnityEngine;
using BrivaRo.Crafting;

public class MiderelRecipeTile : RecipeTileBase
{
    // Used to close the last opened entry, as only one shall be opened at a time.
    private static MiderelRecipeTile m_OpenTile;

    /*// PROPERTIES //*/
    [SerializeField]
    private UILabel m_TimeLabel;
    [SerializeField]
    private UILabel m_DescriptionLabel;

    [SerializeField][Header("-= Expansion =-")]
    private UIButton[] m_DisableIfClosed;
    [SerializeField]
    private List<EventDelegate> m_OnOpen;
    [SerializeField]
    private List<EventDelegate> m_OnClose;

    /*// ACCESSORS //*/
    public MiderelCraftingRecipe Recipe { get { return (MiderelCraftingRecipe)base.Recipe; } }

    public bool IsOpen
    {
        get
        {
            if (m_OpenTile == this)
                return true;
            return false;
        }
    }

    /*// METHODS //*/
    public override void Init(CraftingRecipe lRecipe)
    {
        base.Init(lRecipe);

        for(int i = 0; i < m_Ingredients.Length; i++)
        {
            (m_Ingredients[i] as MiderelCraftableTile).DisableDragging();
        }

        for(int i = 0; i < m_Rewards.Length; i++)
        {
            (m_Rewards[i] as MiderelCraftableTile).DisableDragging();
        }

        RefreshTime();
        if (m_DescriptionLabel != null)
        {
            m_DescriptionLabel.text = Recipe.GetDescriptionLocalised();
        }
    }

    public void RefreshTime()
    {
        if(m_TimeLabel != null)
        {
            bool lCrafted = MiderelCraftingManager.Instance.HasCraftedRecipe(Recipe);
            if (lCrafted)
            {
                m_TimeLabel.text = MiderelCraftingManager.Instance.GetDurationString(new System.TimeSpan(0, 0, Recipe.CraftingTimeSeconds), false);
            }
            else
            {
                m_TimeLabel.text = "???";
            }
        }
    }

    // Toggle expanded state, closing the open entry if necessary
    public void Toggle()
    {
        // Trace: with A open and B toggled, B calls A.Toggle, which finds itself open, sets the
        // field to null and runs A's close list; B then sees null and becomes the open entry.
        if (m_OpenTile != null && m_OpenTile != this)
        {
            m_OpenTile.Toggle();
        }

        if (m_OpenTile == null)
        {
            m_OpenTile = this;
        }
        else if (m_OpenTile == this)
        {
            m_OpenTile = null;
        }

        // ALLOW CRAFT BUTTON TO INTERACT ONLY IF OPENED. 
        for (int d = 0; d < m_DisableIfClosed.Length; d++)
        {
            // The button component and its BoxCollider2D both follow IsOpen, and the colour state
            // is reset to Normal immediately on every toggle.
            m_DisableIfClosed[d].enabled = IsOpen;
            m_DisableIfClosed[d].SetState(UIButtonColor.State.Normal, true);                     
            m_DisableIfClosed[d].GetComponent<BoxCollider2D>().enabled = IsOpen;
        }
        if (!IsOpen)
        {
            EventDelegate.Execute(m_OnClose);
        }
        else
        {
            EventDelegate.Execute(m_OnOpen);

        }        
    }

    /// <summary>
    /// Hides the whole entry when its recipe reports it is disabled, after the base refresh of
    /// hidden state.
    /// </summary>
    public override void RefreshHidden()
    {
        base.RefreshHidden();
        gameObject.SetActive(!Recipe.IsDisabled());
    }
}
