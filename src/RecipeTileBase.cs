/*
 * Shows one crafting recipe by cloning an ingredient tile template and a reward tile template onto
 * placement markers, then filling the clones from the recipe's ingredient and reward lists. Tiles
 * pair with recipe entries by position, so marker order sets display order. Init stores the recipe
 * and builds the tile arrays that RefreshHidden reads, so RefreshHidden does nothing until Init
 * has run.
 */
using BrivaRo.Crafting;
using UnityEngine;

/// <summary>
/// A view for a recipe that contains all the ingredients and all the rewards for the receipe
/// </summary>
public class RecipeTileBase : MonoBehaviour
{
    #region Public Variables

    [SerializeField]
    protected CraftableTileBase m_IngredientTemplate = null;
    [SerializeField]
    protected CraftableTileBase m_RewardTemplate = null;
    [SerializeField]
    protected Transform[] m_IngredientMarkers = null;
    [SerializeField]
    protected Transform[] m_RewardMarkers = null;
    [SerializeField]
    protected bool m_ShowItemCounts = false;

    #endregion Public Variables

    #region Protected Variables

    protected CraftableTileBase[] m_Ingredients = null;
    protected CraftableTileBase[] m_Rewards = null;

    #endregion Protected Variables

    #region Properties

    public CraftingRecipe Recipe { get; private set; }

    #endregion Properties

    #region Public Methods

    /// <summary>
    /// Initializes this recipe tile to the data in the recipe
    /// </summary>
    /// <param name="lRecipe">The recipe to represent</param>
    public virtual void Init(CraftingRecipe lRecipe)
    {
        this.Recipe = lRecipe;
        m_Ingredients = _PopulateMarkers(m_IngredientTemplate, m_IngredientMarkers);
        m_Rewards = _PopulateMarkers(m_RewardTemplate, m_RewardMarkers);
        _InitializeTiles(m_Ingredients, lRecipe.Ingredients);
        _InitializeTiles(m_Rewards, lRecipe.Rewards);
    }

    private void _InitializeTiles(CraftableTileBase[] lTiles, CraftableInstance[] lData)
    {
        for (int i = 0; i < lTiles.Length; i++)
        {
            // With 2 ingredients and 3 markers, tiles 0 and 1 show data and tile 2 is cleared;
            // entries past the marker count are not shown.
            if (i < lData.Length)
            {
                lTiles[i].Init(lData[i]);
            }
            else
            {
                lTiles[i].ClearDisplay();
            }
            // This also runs for cleared tiles, so every tile follows the same count setting.
            lTiles[i].SetCountVisible(m_ShowItemCounts);
        }
    }

    private CraftableTileBase[] _PopulateMarkers(CraftableTileBase lTemplate, Transform[] lMarkers)
    {
        CraftableTileBase[] lResult = new CraftableTileBase[lMarkers.Length];
        // Clones copy the template's inactive state, so each clone's Awake waits until the clone
        // is layered and attached below.
        lTemplate.gameObject.SetActive(false);
        for (int i = 0; i < lMarkers.Length; i++)
        {
            CraftableTileBase lTile = Instantiate(lTemplate) as CraftableTileBase;
            Generic.ForceLayer(lTile.gameObject, lMarkers[i].gameObject.layer);
            Generic.ObjectAttach(lTile.transform, lMarkers[i]);
            lTile.gameObject.SetActive(true);
            lResult[i] = lTile;
        }
        return lResult;
    }

    public virtual void RefreshHidden()
    {
        if (m_Ingredients != null)
        {
            for (int i = 0; i < m_Ingredients.Length; ++i)
            {
                // Hidden flags are copied by position; tiles past the recipe's ingredient count
                // keep their current state.
                if (i < Recipe.Ingredients.Length)
                {
                    m_Ingredients[i].SetHidden(Recipe.Ingredients[i].Hidden);
                }
            }
        }
    }
    #endregion Public Methods
}
