/*
 * One HUD button for a craftable pickup. A press consumes one item through
 * CraftedPickupController. The pickup then activates at once, or, while delayed, the press is
 * counted and all counted presses activate later in SetDelayedPickups. The visible layout follows
 * inventory count and remaining uses, and it is refreshed on each press and whenever PickupManager
 * reports a change for this pickup type.
 */
using UnityEngine;

public class CraftedPickupHudTile : MonoBehaviour
{
    [SerializeField]
    private CraftingHudTileLayout m_LayoutAvailable;
    [SerializeField]
    private CraftingHudTileLayout m_LayoutUsed;
    [SerializeField]
    private CraftingHudTileLayout m_LayoutUnavailable;

    [HideInInspector]
    [SerializeField]
    private Pickup m_PickupData;
    [HideInInspector]
    [SerializeField]
    private int m_RemainingUses;
    [HideInInspector]
    [SerializeField]
    private MiderelCraftablePickup m_CraftablePickup;
    [HideInInspector]
    [SerializeField]
    private CraftingHudTileLayout m_ActiveLayout;

    [HideInInspector]
    [SerializeField]
    private bool m_DelayPickups;
    [HideInInspector]
    [SerializeField]
    private int m_PendingPickupCount;
    [HideInInspector]
    [SerializeField]
    private bool m_PausedPickups;

    public MiderelCraftablePickup CraftablePickup
    {
        get
        {
            return m_CraftablePickup;
        }
    }

    /// <summary>
    /// Tiles start paused, so activations before SetPickupUnPaused are also paused in
    /// PickupManager. The delegate registered here is removed again in OnDestroy.
    /// </summary>
    public void Initialise(MiderelCraftablePickup lCraftable, bool lDelayPickups, int lRemainingUses)
    {
        m_CraftablePickup = lCraftable;
        m_PickupData = SingletonMonoBehaviour<PickupManager>.Instance.GetPickupFromTag(lCraftable.PickupManagerName);
        m_RemainingUses = lRemainingUses;
        m_DelayPickups = lDelayPickups;
        m_PausedPickups = true;
        UpdateActiveLayout();

        SingletonMonoBehaviour<PickupManager>.Instance.AddPickupEventDelegate(m_PickupData.m_Type, OnPickup);
    }

    private void OnDestroy()
    {
        SingletonMonoBehaviour<PickupManager>.Instance.RemovePickupEventDelegate(m_PickupData.m_Type, OnPickup);
    }

    private void OnPickup(ePickups pPickup, bool pNewState)
    {
        UpdateActiveLayout();
    }

    public void UpdateActiveLayout()
    {
        int iInventoryCount = SingletonMonoBehaviour<CraftedPickupController>.Instance.GetPickupQuantity(m_CraftablePickup);
        // Being out of stock takes priority over uses left. For example, a count of 2 with 0 uses
        // left shows the used layout, while a count of 0 shows unavailable whatever the uses.
        if (iInventoryCount <= 0)
        {
            m_ActiveLayout = m_LayoutUnavailable;
        }
        else if (m_RemainingUses > 0)
        {
            m_ActiveLayout = m_LayoutAvailable;
        }
        else
        {
            m_ActiveLayout = m_LayoutUsed;
        }

        // Exactly one of the three layouts ends up active.
        m_LayoutUnavailable.gameObject.SetActive(m_LayoutUnavailable == m_ActiveLayout);
        m_LayoutAvailable.gameObject.SetActive(m_LayoutAvailable == m_ActiveLayout);
        m_LayoutUsed.gameObject.SetActive(m_LayoutUsed == m_ActiveLayout);

        // Both layout fields are optional, and each is updated only when assigned.
        if (m_ActiveLayout.m_Quantity)
        {
            m_ActiveLayout.m_Quantity.text = iInventoryCount.ToString();
        }
        if (m_ActiveLayout.m_Sprite)
        {
            SingletonMonoBehaviour<UI>.Instance.SetSprite(m_ActiveLayout.m_Sprite, string.Format("Icon_Graphic_{0}", m_PickupData.m_Type));
        }
    }

    /// <summary>
    /// Turning the delay off activates once per queued press; for example, three queued presses
    /// give three activations and leave the count at 0.
    /// </summary>
    public void SetDelayedPickups(bool lDelayed)
    {
        m_DelayPickups = lDelayed;
        if (!m_DelayPickups)
        {
            while (m_PendingPickupCount > 0)
            {
                ActivatePickup();
                m_PendingPickupCount--;
            }
        }
    }

    public void SetPickupUnPaused()
    {
        m_PausedPickups = false;
        SingletonMonoBehaviour<PickupManager>.Instance.PausePickup(m_PickupData.m_Type, false);
    }

    /// <summary>
    /// Inventory is consumed before the pickup activates or is queued. Remaining uses then drop by
    /// one and the layout is refreshed.
    /// </summary>
    public void OnButtonPressed()
    {
        SingletonMonoBehaviour<CraftedPickupController>.Instance.ConsumePickup(m_CraftablePickup);

        if (m_DelayPickups)
        {
            m_PendingPickupCount++;

			// Play sound for increasing pickup count.
			m_PickupData.m_AudioOnPickedUp.PlayClip(null);
        }
        else
        {
            ActivatePickup();
        }
        
        m_RemainingUses--;
        UpdateActiveLayout();
    }

    private void ActivatePickup()
    {
        SingletonMonoBehaviour<CraftedPickupController>.Instance.ActivatePickup(m_CraftablePickup);
        if (m_PausedPickups)
        {
            SingletonMonoBehaviour<PickupManager>.Instance.PausePickup(m_PickupData.m_Type, true);
        }
    }
}
