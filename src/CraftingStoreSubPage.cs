/*
 * Lists the "Crafting" store front's visible, unpurchased items as tiles in a scrolling table.
 * Tiles are built on the first Show after an open, with the table's slide-in turned on, and are
 * reused without slide-in when the tab is shown again. CraftingClosed destroys them so the next
 * open builds afresh. A tile's purchase callback opens the mineral reveal popup for the bought
 * item.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using EvneDor.Store.Core;

public class CraftingStoreSubPage : CraftingPage.CraftingSubPageBase
{
    #region Public Variables

    [SerializeField]
    private MiderelCraftingStoreTile  m_TileTemplate;
    [SerializeField]
    private UIScrollView           m_ScrollView;
    [SerializeField]
    private UITable                m_Table;

    #endregion

    #region Private Variables

    private List<MiderelCraftingStoreTile> m_Tiles;

    #endregion

    #region Public Methods

    public override void Show()
    {
        base.Show();
        // An empty list counts as unbuilt, so a store front with nothing to show is rebuilt on
        // every Show.
        if(m_Tiles == null || m_Tiles.Count == 0)
        {
            RefreshDisplay();
            m_Table.GetComponent<FFGrid>().m_SlideInOnInit = true;
        }
        else
        {
            m_Table.GetComponent<FFGrid>().m_SlideInOnInit = false;
        }
    }

    public override void CraftingClosed()
    {
        base.CraftingClosed();
        // Destroying the tiles and clearing the list sends the next Show down the rebuild path.
        m_Table.transform.DestroyChildren();
        if(m_Tiles != null)
        {
            m_Tiles.Clear();
        }
    }

    public void RefreshDisplay()
    {
        // If the template is missing or the store front is not found, nothing is rebuilt and any
        // existing tiles stay.
        if(m_TileTemplate != null)
        {
            StoreFront lFront = StoreManager.Instance.GetStoreFront("Crafting");
            if(lFront != null)
            {
                List<StoreItem> lItems = lFront.Items.Where(lItem => 
                {
                    return (ShopBase.IsItemVisible(lItem) && !ShopBase.IsItemPurchased(lItem));
                }).ToList();
                // Old children are removed before the list is replaced, so tiles do not pile up
                // across refreshes.
                m_Table.transform.DestroyChildren();
                m_Tiles = new List<MiderelCraftingStoreTile>();
                for(int i = 0 ; i < lItems.Count; i++)
                {
                    MiderelCraftingStoreTile lTile = NGUITools.AddChild(m_Table.gameObject, m_TileTemplate.gameObject).GetComponent<MiderelCraftingStoreTile>();
                    // Each clone is moved onto the table's layer.
                    lTile.gameObject.ForceLayer(m_Table.gameObject.layer);
                    lTile.Init(lItems[i], _CraftingItemPurchased);
                    // Activates the clone in case the template was saved inactive.
                    if(!lTile.gameObject.activeInHierarchy)
                    {
                        lTile.gameObject.SetActive(true);
                    }
                    m_Tiles.Add(lTile);
                }
                // Layout and scroll position are reset once, after every tile exists.
                m_Table.Reposition();
                m_ScrollView.ResetPosition();
            }
        }
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Pairs the bought item with the crafting manager's LastPurchasedIAPRewards. Initialise must
    /// run before ShowMenu because the popup reveals rewards from the queue that Initialise builds.
    /// </summary>
    private void _CraftingItemPurchased(StoreItem lItem)
    {
        UISingletonScreen<MineralRevealPopup>.Instance.Initialise(lItem, MiderelCraftingManager.Instance.LastPurchasedIAPRewards);
        UISingletonScreen<MineralRevealPopup>.Instance.ShowMenu();
    }

    #endregion
}
