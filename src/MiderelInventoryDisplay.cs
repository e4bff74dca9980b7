/*
 * An inventory grid for the crafting page, laid out by an FFGridWrap. After each enable it waits
 * one frame, fetches the crafting display, rebuilds every tile from the manager's ingredient list
 * and subscribes Refresh to inventory and crafting-window changes. The grid layout is reset
 * whenever the number of tiles changes. Centring on a craftable can report completion once through
 * a stored callback.
 */
using UnityEngine;
using BrivaRo.Crafting;
using System.Collections;

public class MiderelInventoryDisplay : InventoryDisplayBase
{
    /*// FIELDS //*/
    [SerializeField]
    private FFGridWrap m_FFGrid;

    private bool m_FirstInit = true;
    private System.Action m_OnCenterCallback;

    /*// METHODS //*/
    public override void Start() { }
    private void OnEnable()
    {
        StartCoroutine(_PostEnableFrame());
    }

    private IEnumerator _PostEnableFrame()
    {
        // wait a frame so that the Crafting display can enable itself in advance of this enables
        yield return null;

        m_CraftingDisplay = UISingletonScreen<CraftingPage>.Instance.CraftingDisplay;

        // Obtain ingredients from the CraftingManager and display them
        ShowCraftables(m_CraftingManager.AllIngredients);

        m_FFGrid.ResetPosition();
        m_FFGrid.Init();

        // Removed first, as this runs on each enable; the display event drops duplicates itself.
        m_CraftingManager.OnInventoryModified -= this.Refresh;
        m_CraftingManager.OnInventoryModified += this.Refresh;

        if (m_CraftingDisplay != null)
        {
            m_CraftingDisplay.OnCraftingWindowUpdated += this.Refresh;
        }

        m_FFGrid.CenterOnChildCallback(_OnCenterCallback, null);
    }

    public override void Refresh()
    {
        // The tile count is compared before and after the base refresh, and only a change resets
        // and re-initialises the grid layout.
        int lActive = m_TileParent.childCount;
        base.Refresh();
        if(lActive != m_TileParent.childCount)
        {
            m_FFGrid.ResetPosition();
            m_FFGrid.Init();
        }
    }

    /// <summary>
    /// After the base click handling, a type with quantity 0 opens the top-up popup once the
    /// tutorial is complete, passing Refresh for the popup to call back.
    /// </summary>
    public override void _OnTileClicked(CraftableTileBase lTile)
    {
        base._OnTileClicked(lTile);

        // Open Need more Minerals popup if intended amount is more than available already
        if (lTile.Craftable.Quantity == 0 && SingletonMonoBehaviour<CraftingTutorial>.Instance.TutorialComplete)
        {
            UISingletonScreen<NeedMoreMineralsPopup>.Instance.Initialise((MiderelCraftable)lTile.Craftable.Type, Refresh);
            UISingletonScreen<NeedMoreMineralsPopup>.Instance.ShowMenu();
        }
    }

    public override void ShowCraftables(Craftable[] lTypes)
    {
        // Old tiles are destroyed and the grid reset before the base creates new ones, then the
        // grid is initialised over the new set.
        Generic.DestroyChildren(m_TileParent);
        m_FFGrid.ResetPosition();

        base.ShowCraftables(lTypes);

        m_FFGrid.Init();
    }

    public override void ClearAll()
    {
        base.ClearAll();
        m_FirstInit = true;
    }

    /// <summary>
    /// Returns the first tile showing lCraftable, or null when none does or when that tile is not a
    /// MiderelCraftableTile.
    /// </summary>
    public MiderelCraftableTile GetTile(Craftable lCraftable)
    {
        for (int i = 0; i < m_Tiles.Count; i++)
        {
            if (m_Tiles[i].Craftable != null && m_Tiles[i].Craftable.Type == lCraftable)
                return m_Tiles[i] as MiderelCraftableTile;
        }
        return null;
    }

    /// <summary>
    /// The callback is stored only when a matching tile is found. _OnCenterCallback, registered
    /// with the grid in _PostEnableFrame, runs it and then clears it so it fires once.
    /// </summary>
    public void CenterOnCraftable(Craftable lCraftable, System.Action lOnCentered = null)
    {
        for(int i = 0; i < m_Tiles.Count; i++)
        {
            if(m_Tiles[i].Craftable != null && m_Tiles[i].Craftable.Type == lCraftable)
            {
                m_OnCenterCallback = lOnCentered;
                Debug.LogWarning("Attempting to center grid on child: " + m_Tiles[i].name);
                m_FFGrid.CenterOnChild(m_Tiles[i].transform);
                break;
            }
        }
    }

    private void _OnCenterCallback()
    {
        if(m_OnCenterCallback != null)
        {
            m_OnCenterCallback();
            m_OnCenterCallback = null;
        }
    }
}
