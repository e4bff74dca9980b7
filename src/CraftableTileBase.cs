using System;
using UnityEngine;
using BrivaRo.Crafting;
using UnityEngine.UI;

/// <summary>
/// Represents some Craftable
/// <seealso cref="Craftable"/>
/// </summary>
public class CraftableTileBase : MonoBehaviour
{
    #region Public Variables

    #region Base Display Variables

    [Header("Base Display")]
    [SerializeField]
    private UILabel m_CountLabel = null;
    [SerializeField]
    private GameObject m_HiddenGroup = null;
    [SerializeField]
    private GameObject m_VisibleGroup = null;

    #endregion Base Display Variables

    #endregion Public Variables

    #region Private Variables

    /// <summary>
    /// Callback for on click
    /// </summary>
    private Action<CraftableTileBase> m_OnClick = null;

    [SerializeField]
    private CraftableInstance m_Craftable = null;
    public CraftableInstance Craftable
    {
        get
        {
            // A serialized instance whose Type is unset counts as empty, so callers see null
            // rather than a typeless instance.
            if (m_Craftable == null || m_Craftable.Type == null)
            {
                return null;
            }
            return m_Craftable;
        }
        private set
        {
            m_Craftable = value;
        }
    }

    /// <summary>
    /// Have we performed our init process yet
    /// </summary>
    private bool m_FirstInit = true;

    #endregion Private Variables

    #region MonoBehavior Messages 

    public virtual void Awake()
    {
        if (Craftable != null && m_Craftable.Type != null)
        {
            if (m_FirstInit)
            {
                // Only tiles that were given a craftable in the inspector and not yet initialized
                // from code get set up here.
                Init(m_Craftable.Type, m_Craftable.Quantity, m_Craftable.Hidden);
            }
        }
    }

    #endregion MonoBehavior Messages

    #region Public Methods

    public virtual void Init(CraftableInstance lCraftable)
    {
        Init(lCraftable.Type, lCraftable.Quantity, lCraftable.Hidden);
    }

    /// <summary>
    /// Initializes the tile tp display the graphic for the <paramref name="lCraftable"/>
    /// </summary>
    public virtual void Init(Craftable lCraftable, int lCount, bool lHidden = false)
    {
        if (lCount < 0)
        {
            Debug.LogWarning(string.Format("Craftable displying with negative count: {0} > {1}", lCraftable.Identifier, lCount));
        }
        // Always builds a fresh instance with Hidden false; SetHidden then copies the real hidden
        // flag onto it, so the order of these two lines matters.
        Craftable = new CraftableInstance(lCraftable, lCount, false);
        SetHidden(lHidden);
        UpdateCount(lCount);
        // Marks the tile as initialized so a later Awake does not overwrite data set by a caller
        // before activation.
        m_FirstInit = false;
    }

    /// <summary>
    /// Clears the current display of this tile
    /// </summary>
    public virtual void ClearDisplay()
    {
        if (m_CountLabel != null)
        {
            // The count label reads zero and the tile becomes empty; Craftable returns null from
            // now on.
            m_CountLabel.text = "0"; ;
        }
        Craftable = null;
    }

    /// <summary>
    /// Updates the craftable count on this tile
    /// <para>Should handle the logic already, since the group system handles the iamge</para>
    /// </summary>
    /// <param name="lCount">The current count for this craftable type</param>
    public virtual void UpdateCount(int lCount)
    {
        if (lCount < 0)
        {
            Debug.LogWarning(string.Format("Craftable displying with negative count: {0} > {1}", Craftable.Type.Identifier, lCount));
        }
        // Craftable must be non-null here; callers only reach this after Init or on tiles with a
        // type set, otherwise this throws.
        Craftable.Quantity = lCount;

        if (m_CountLabel != null)
        {
            m_CountLabel.text = lCount.ToString();
        }
    }

    /// <summary>
    /// Refreshs the display of the tile
    /// </summary>
    public void Refresh()
    {
        if (m_Craftable != null && m_Craftable.Type != null)
        {
            // Re-runs Init with the stored values, which reapplies the hidden state and count
            // label after the quantity changed.
            Init(m_Craftable);
        }
        else
        {
            ClearDisplay();
        }
    }

    /// <summary>
    /// Sets if the count label is visible
    /// </summary>
    /// <param name="lVisible">If it is visible</param>
    public void SetCountVisible(bool lVisible)
    {
        if (m_CountLabel != null)
        {
            m_CountLabel.gameObject.SetActive(lVisible);
        }
    }

    /// <summary>
    /// Sets the hidden state of the tile
    /// </summary>
    /// <param name="lHidden"></param>
    public void SetHidden(bool lHidden)
    {
        if (m_HiddenGroup != null)
        {
            m_HiddenGroup.SetActive(lHidden);
        }

        if (m_VisibleGroup != null)
        {
            m_VisibleGroup.SetActive(!lHidden);
        }

        if (m_Craftable != null)
        {
            // Keeps the stored hidden flag in step with the shown group so Refresh restores the
            // same state.
            m_Craftable.Hidden = lHidden;
        }
    }

    /// <summary>
    /// Called when this tile is clicked
    /// </summary>
    public virtual void TileClicked()
    {
        if (m_OnClick != null)
        {
            m_OnClick(this);
        }
    }

    /// <summary>
    /// sets the callback for when this tile is clicked
    /// </summary>
    /// <param name="lCallback"></param>
    public void SetClickCallback(Action<CraftableTileBase> lCallback)
    {
        m_OnClick = lCallback;
    }

    #endregion Public Methods
}
