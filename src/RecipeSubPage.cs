/*
 * Crafting sub-page listing one tile per manager recipe in a table. Tiles are built only when the
 * list is null or empty, so a fresh list slides in while a reused one is only refreshed.
 * CraftingClosed destroys the tiles and empties the list, so the next Show rebuilds with the
 * slide-in.
 */
using System.Collections.Generic;
using UnityEngine;
using BrivaRo.Crafting;

public class RecipeSubPage : CraftingPage.CraftingSubPageBase
{
    [SerializeField]
    private MiderelRecipeTile m_TileTemplate, m_TileTemplatePromo;

    [SerializeField]
    private UIScrollView m_ScrollView;

    [SerializeField]
    private UITable m_Table;

    private List<MiderelRecipeTile> m_Tiles;

    public override void Show()
    {
        base.Show();
        if (m_Tiles == null || m_Tiles.Count == 0)
        {
            RefreshDisplay();
            m_Table.GetComponent<FFGrid>().m_SlideInOnInit = true;
        }
        else
        {
            m_Table.GetComponent<FFGrid>().m_SlideInOnInit = false;
        }
        
        // Runs on every showing, whether the tiles are reused or rebuilt, so their time and hidden
        // state stay current.
        for (int i = 0; i < m_Tiles.Count; i++)
        {
            m_Tiles[i].RefreshTime();
            m_Tiles[i].RefreshHidden();
        }
        
        m_Table.Reposition();
    }

    public override void CraftingClosed()
    {
        base.CraftingClosed();
        Generic.DestroyChildren(m_Table.transform);
        if (m_Tiles != null)
        {
            m_Tiles.Clear();
        }
    }

    public void RefreshDisplay()
    {
        Generic.DestroyChildren(m_Table.transform);
        m_Tiles = new List<MiderelRecipeTile>();
        // Clones take the template's inactive state and are switched on one by one below.
        m_TileTemplate.gameObject.SetActive(false);
        for (int i = 0; i < MiderelCraftingManager.Instance.Recipes.Count; i++)
        {
            // The cast throws if any recipe is not a MiderelCraftingRecipe.
            var recipe = (MiderelCraftingRecipe) MiderelCraftingManager.Instance.Recipes[i];
            // Recipes flagged UsePromoTile get the promo template.
            var tyleTemplate = recipe.UsePromoTile ? m_TileTemplatePromo : m_TileTemplate;
            var tile = NGUITools.AddChild(m_Table.gameObject, tyleTemplate.gameObject).GetComponent<MiderelRecipeTile>();
            // Matches the clone's layer to the table's.
            Generic.ForceLayer(tile.gameObject, m_Table.gameObject.layer);
            tile.Init(MiderelCraftingManager.Instance.Recipes[i]);
            tile.gameObject.SetActive(true);
            m_Tiles.Add(tile);
        }
        m_Table.Reposition();
        // The scroll position resets because the content was rebuilt.
        m_ScrollView.ResetPosition();
    }
}
