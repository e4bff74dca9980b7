using System.Collections.Generic;
using BrivaRo.Crafting;
using UnityEngine;

/// <summary>
/// This class should be able to handle scrolling through items you have in the game without worry.
/// It handles generating the tiles and populating it with the data
/// </summary>
public class InventoryDisplayBase : MonoBehaviour
{
    #region Public Variables

    #region Base Display Variables

    [Header("Base Display")]
    [SerializeField]
    protected CraftableTileBase m_TileTemplate = null;
    [SerializeField]
    protected Transform m_TileParent = null;
    [SerializeField]
    protected UIGrid m_Grid = null;
    [SerializeField]
    protected UIScrollView m_ScrollView;

    #endregion Base Display Variables

    #region Crafting Variables

    [SerializeField]
    protected CraftingManager m_CraftingManager = null;
    [SerializeField]
    protected CraftingDisplayBase m_CraftingDisplay = null;
    [SerializeField]
    protected bool m_ShowIngredientsOnly = false;

    #endregion Crafting Variables

    #endregion Public Variables

    #region Protected Variables

    protected List<CraftableTileBase> m_Tiles = null;

    #endregion Protected Variables

    #region Monobehavior Messages

    public virtual void Start()
    {
        if (m_CraftingManager != null)
        {
            if(m_ShowIngredientsOnly)
            {
                ShowCraftables(m_CraftingManager.AllIngredients);
            }
            else
            {
                ShowCraftables(m_CraftingManager.AllCraftables);
            }
            // Refresh reads the manager, so nothing calls it without one.
            m_CraftingManager.OnInventoryModified += Refresh;
            if (m_CraftingDisplay != null)
            {
                m_CraftingDisplay.OnCraftingWindowUpdated += Refresh;
            }
        }
    }

    #endregion Monobehavior Messages

    #region Public Methods

    /// <summary>
    /// Instantiates tiles for all the provided <paramref name="lTypes"/>, populating their tooltips and counts
    /// </summary>
    public virtual void ShowCraftables(Craftable[] lTypes)
    {
        // Existing tiles are destroyed and the list restarted so no stale entry points at a
        // destroyed tile.
        Generic.DestroyChildren(m_TileParent);
        m_Tiles = new List<CraftableTileBase>();

        if (m_TileTemplate != null && m_CraftingManager != null)
        {
            for (int i = 0; i < lTypes.Length; i++)
            {
                AddTile(lTypes[i]);
            }

            if (m_ScrollView != null)
            {
                m_ScrollView.ResetPosition();
            }
            if (m_Grid != null)
            {
                m_Grid.Reposition();
            }
        }
    }

    /// <summary>
    /// Force refreshes the count on the tiles as well as tries to select any tiles from the recipe book with counts of 0 and perform a layout
    /// </summary>
    public virtual void Refresh()
    {
        Craftable[] lTypes = m_ShowIngredientsOnly ? m_CraftingManager.AllIngredients : m_CraftingManager.AllCraftables;
        for (int i = 0; i < lTypes.Length; i++)
        {
            int lCount = m_CraftingManager.GetCraftableInventoryCount(lTypes[i]);

            if (m_CraftingDisplay != null)
            {
                // Negative so that items placed in the crafting window are taken off the shown
                // inventory count.
                int lInCraftingCount = -m_CraftingDisplay.GetCountOfIngredient(lTypes[i]);

                // Include pending quantities in the count.  Inventory is only subtracted when the pending is handled,
                // but we want the count displayed to be the count as if it was already finished
                if (lInCraftingCount < 0)
                {
                    for (int k = 0; k < m_CraftingManager.PendingCraftables.Count; k++)
                    {
                        // Ingredients of pending crafts that have not finished are added back,
                        // offsetting the window amount: with 4 owned, 3 in the window and a
                        // pending recipe using 3, the shown count is 4 - 3 + 3 = 4.
                        if (m_CraftingManager.GetPendingTimeRemaining(m_CraftingManager.PendingCraftables[k]).TotalMilliseconds > 0)
                        {
                            CraftingRecipe lRecipe = m_CraftingManager.Recipes.FindRecipeByName(m_CraftingManager.PendingCraftables[k].RecipeName).Recipe;
                            if (lRecipe != null)
                            {
                                for (int l = 0; l < lRecipe.Ingredients.Length; l++)
                                {
                                    if (lRecipe.Ingredients[l].Type == lTypes[i])
                                    {
                                        lInCraftingCount += lRecipe.Ingredients[l].Quantity;
                                    }
                                }
                            }
                        }
                    }
                }

                lCount += lInCraftingCount;
            }

            int lFound = _FindTileIndexForCraftable(lTypes[i]);
            if (lFound != -1)
            {
                m_Tiles[lFound].UpdateCount(lCount);
            }
            else
            {
                // Types added to the manager after the screen was built get a new tile here.
                CraftableTileBase lTile = AddTile(lTypes[i]);
                lTile.UpdateCount(lCount);
            }
        }
    }

    /// <summary>
    /// Clears all the tiles and calls <see cref="Generic.DestroyChildren"/> on the parent of the tiles
    /// </summary>
    public virtual void ClearAll()
    {
        if (m_Tiles != null)
        {
            m_Tiles.Clear();
        }
        Generic.DestroyChildren(m_TileParent);
    }

    /// <summary>
    /// Set if the scroll lock limits the ability to use the inventory display
    /// </summary>
    /// <param name="lLocked"></param>
    public void SetScrollingLocked(bool lLocked)
    {
        m_ScrollView.enabled = !lLocked;
    }

    #endregion Public Methods

    #region Protected Methods

    /// <summary>
    /// Called when one of the tiles on the display is clicked
    /// </summary>
    public virtual void _OnTileClicked(CraftableTileBase lTile)
    {
    }

    /// <summary>
    /// Performs the needed steps to add a tile to the display
    /// </summary>
    protected virtual CraftableTileBase AddTile(Craftable lType)
    {
        CraftableTileBase lTile = Instantiate(m_TileTemplate) as CraftableTileBase;
        Generic.ForceLayer(lTile.gameObject, m_TileParent.gameObject.layer);
        lTile.Init(lType, m_CraftingManager.GetCraftableInventoryCount(lType));
        // Named after the identifier so each tile can be told apart in the hierarchy.
        lTile.name = "Tile_" + lType.Identifier; // So we can see what we are looking at...
        Generic.ObjectAttach(lTile.transform, m_TileParent);

        // UIGrid doesn't handle pooled references well, so if we ever pooled inventory screens we would need to perform a check here...
        if (lTile.gameObject.activeInHierarchy == false)
        {
            lTile.gameObject.SetActive(true);
        }
        lTile.SetClickCallback(_OnTileClicked);

        UIDragScrollView lFauxScrollbar = lTile.GetComponentInChildren<UIDragScrollView>();
        // A drag handler left unassigned on the template is pointed at this grid's scroll view so
        // dragging a tile scrolls the list.
        if (lFauxScrollbar != null && lFauxScrollbar.scrollView == null)
        {
            lFauxScrollbar.scrollView = m_ScrollView;
        }

        if (m_Tiles == null)
        {
            m_Tiles = new List<CraftableTileBase>();
        }
        m_Tiles.Add(lTile);
        return lTile;
    }

    /// <summary>
    /// Performs a search over <see cref="m_Tiles"/> to see if there already exists a <see cref="CraftableTileBase"/> for the provided <see cref="Craftable"/>
    /// </summary>
    /// <returns>-1 if not found, else the index in the list of tiles is returned</returns>
    private int _FindTileIndexForCraftable(Craftable lType)
    {
        if (m_Tiles != null)
        {
            for (int j = 0; j < m_Tiles.Count; j++)
            {
                // Assumes every tile has a craftable; a tile emptied by ClearDisplay makes
                // Craftable null and this throws.
                if (m_Tiles[j].Craftable.Type == lType)
                {
                    return j;
                }
            }
        }
        return -1;
    }

    #endregion Protected Methods
}
