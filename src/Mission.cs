using System;

/// <summary>
/// A goal the player works towards: reach m_Target of an objective, within one run or over many.
/// Completing it earns m_Points towards the mission level and m_GemBonus gems.
/// </summary>
[Serializable]
public class Mission
{
    public enum EObjectiveType
    {
        k_collectCoins,
        k_coinMagnet,
        k_collectPoints,
        k_collectPickups,
        k_collectStarBags,
        k_flyThroughRings,
        k_boostStart,
        k_spendCoins,
        k_triggerRevivals,
        k_visit,
        k_defeatScylla,
        k_bossMiderel,
        k_bossHugolina,
        k_completeDailyChallenge,
        k_distance,
        k_noGoldRun,
        k_usePickup,
    }

    public string m_Name;
    [UILocalisation]
    public string m_Description;
    public EObjectiveType m_Objective;
    public int m_Target = 1;
    public bool m_SingleRun;
    public ePickups m_Pickup = ePickups.None;
    public int m_Points = 1;
    public int m_GemBonus;

    [NonSerialized]
    public int m_Progress;

    public bool IsComplete
    {
        get { return m_Progress >= m_Target; }
    }

    public int GetPoints()
    {
        return m_Points;
    }

    public Mission Clone()
    {
        return (Mission)MemberwiseClone();
    }
}
