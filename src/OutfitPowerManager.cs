/*
 * Maps outfit item names to numeric power values and feeds them to gameplay. Each ItemOutfitPower
 * pairs an item name with power entries (type plus integer value). The manager looks up the
 * current outfit from CharacterManager, then the requested power type, and returns 0 when either
 * lookup misses. SetupPowers sends the score multiplier value to the HUD, and PickupPowerSeconds
 * turns a pickup kind into its timer power.
 */
using UnityEngine;
using System;

[Serializable]
[AdvancedInspector.Expandable]
public class ItemOutfitPower
{
    public string m_ItemName;

    [AdvancedInspector.Collection(ExpandElements=true)]
    public OutfitPower[] m_Powers;

    /// <summary>
    /// Linear scan that returns the first entry with the requested type, so a duplicate type is
    /// shadowed by the earlier one; null when absent.
    /// </summary>
    public OutfitPower GetPower(eOutfitPower lType)
    {
        for ( int iLoop = 0; iLoop<m_Powers.Length; iLoop++)
        {
            if (m_Powers[iLoop].m_PowerType == lType)
                return m_Powers[iLoop];
        }
        return null;
    }
}

[Serializable]
[AdvancedInspector.Expandable]
public class OutfitPower
{
    public eOutfitPower m_PowerType;
    public int m_Value;
}

[AdvancedInspector.AdvancedInspector(inherit = true, direct = true)]
public class OutfitPowerManager : SingletonMonoBehaviour<OutfitPowerManager>
{
    public ItemOutfitPower[] m_OutfitPowers;

    [AdvancedInspector.Collection(EnumType = typeof(eOutfitPower), Sortable = false)]
    public string[] m_Icons;

    private HUDEndlessPage m_HUDEndlessPage;

    public void SetupPowers()
    {
        UISingletonScreen<HUDEndlessPage>.Instance.AddToScoreMultiplier(ScoreMultiplierPower());
    }

    public float PickupPowerSeconds(ePickups lPickup)
    {
        // Pickups not listed in the switch keep None, which makes FindPower return 0.
        eOutfitPower lPower = eOutfitPower.None;
        switch (lPickup)
        {
            case ePickups.Magnet:
                lPower = eOutfitPower.MagnetTimer;
                break;
            case ePickups.DoubleJump:
                lPower = eOutfitPower.DoubleJumpTimer;
                break;
            case ePickups.Trollcopter:
                lPower = eOutfitPower.TrollcopterTimer;
                break;
            case ePickups.Invincibility:
                lPower = eOutfitPower.InvincibilityTimer;
                break;
        }
        // The integer power value widens to float, so a value of 8 reads as 8 seconds.
        return FindPower(SingletonMonoBehaviour<CharacterManager>.Instance.CurrentOutfit, lPower);
    }

    private int ScoreMultiplierPower()
    {
        return FindPower(SingletonMonoBehaviour<CharacterManager>.Instance.CurrentOutfit, eOutfitPower.ScoreMultiplier);
    }

    private int FindPower(string lItem, eOutfitPower lPower)
    {
        // None skips the lookup and yields 0.
        if (lPower != eOutfitPower.None)
        {
            ItemOutfitPower lOutfitPower = FindItem(lItem);
            if (lOutfitPower != null)
            {
                OutfitPower lValue = lOutfitPower.GetPower(lPower);
                if (lValue != null)
                {
                    return lValue.m_Value;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Exact, case-sensitive name match; the first matching entry wins, and null comes back when
    /// none matches.
    /// </summary>
    public ItemOutfitPower FindItem(string lName)
    {
        for (int iLoop = 0; iLoop < m_OutfitPowers.Length; iLoop++)
        {
            if (m_OutfitPowers[iLoop].m_ItemName == lName)
                return m_OutfitPowers[iLoop];
        }
        return null;
    }

    public string FindIcon(eOutfitPower lItem)
    {
        // Indexed by the enum's integer value, so m_Icons must follow the enum order; a value past
        // the array end throws.
        return m_Icons[(int)lItem];
    }
}
