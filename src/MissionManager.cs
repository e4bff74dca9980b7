using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps m_ActiveCount missions active out of m_Missions (offered in order), counts their progress
/// from the game's events and lists the ones completed during the run. The end of run screen pays
/// their points towards the mission level; each level raises the speed level the next run starts at.
/// Single-run missions lose their progress when a run ends; the others keep it between runs.
/// </summary>
public class MissionManager : SingletonMonoBehaviour<MissionManager>
{
    [Serializable]
    public class SpeedLevel
    {
        [UILocalisation]
        public string m_Name;
        [Tooltip("Seconds of the speed ramp a run skips at its start")]
        public float m_SpeedIncrease;
    }

    [SerializeField]
    private Mission[] m_Missions = new Mission[0];
    [SerializeField]
    private int m_ActiveCount = 3;
    [Tooltip("Points needed to pass each level; the last entry repeats for every later level")]
    [SerializeField]
    private int[] m_PointsPerLevel = new int[] { 3 };
    [SerializeField]
    private SpeedLevel[] m_SpeedLevels = new SpeedLevel[0];

    /// <summary>
    /// Null until EnsureLoaded runs; every public method that reads it calls EnsureLoaded first.
    /// </summary>
    private List<Mission> m_Active;
    private List<Mission> m_CompletedThisRun = new List<Mission>();
    /// <summary>
    /// Cleared only by ResetSessionProgress, at the start of the next run.
    /// </summary>
    private bool m_NoGoldFailed;

    public int CurrentLevel
    {
        get { return GetInt("MissionLevel", 1); }
    }

    public int CurrentScore
    {
        get { return GetInt("MissionManager_CurrentScore", 0); }
    }

    public int PointsForCurrentLevel
    {
        get
        {
            if (m_PointsPerLevel.Length == 0)
            {
                // An empty table makes every level cost one point.
                return 1;
            }
            // With {3, 5}, level 1 needs 3 points and level 2 and every later level need 5; a
            // level below 1 uses the first entry.
            return m_PointsPerLevel[Mathf.Clamp(CurrentLevel - 1, 0, m_PointsPerLevel.Length - 1)];
        }
    }

    public int SpeedLevelIndex
    {
        // Clamped so a saved value out of range still indexes the table; with no speed levels this
        // is 0 and the getters below check the length.
        get { return Mathf.Clamp(GetInt("MissionSpeedLevel", 0), 0, Mathf.Max(0, m_SpeedLevels.Length - 1)); }
    }

    public string SpeedLevelName
    {
        get { return m_SpeedLevels.Length > 0 ? m_SpeedLevels[SpeedLevelIndex].m_Name : string.Empty; }
    }

    public float SpeedLevelIncrease
    {
        get { return m_SpeedLevels.Length > 0 ? m_SpeedLevels[SpeedLevelIndex].m_SpeedIncrease : 0.0f; }
    }

    public void IncrementMissionScore(Mission.EObjectiveType pObjective, int pAmount)
    {
        if (pObjective == Mission.EObjectiveType.k_noGoldRun && m_NoGoldFailed)
        {
            return;
        }

        EnsureLoaded();
        for (int i = 0; i < m_Active.Count; ++i)
        {
            // Every active mission with this objective advances, not just the first.
            if (m_Active[i].m_Objective == pObjective)
            {
                AddProgress(m_Active[i], pAmount);
            }
        }
    }

    public void UsedPickup(ePickups pPickup)
    {
        EnsureLoaded();
        for (int i = 0; i < m_Active.Count; ++i)
        {
            if (m_Active[i].m_Objective == Mission.EObjectiveType.k_usePickup && m_Active[i].m_Pickup == pPickup)
            {
                AddProgress(m_Active[i], 1);
            }
        }
    }

    /// <summary>
    /// Picking up gold ends any no-gold mission for the rest of the run.
    /// </summary>
    public void FailNoGoldRun()
    {
        EnsureLoaded();
        m_NoGoldFailed = true;
        for (int i = 0; i < m_Active.Count; ++i)
        {
            if (m_Active[i].m_Objective == Mission.EObjectiveType.k_noGoldRun && !m_Active[i].IsComplete)
            {
                m_Active[i].m_Progress = 0;
            }
        }
    }

    private void AddProgress(Mission pMission, int pAmount)
    {
        // A complete mission takes no more progress, so it is added to m_CompletedThisRun only
        // once. Zero or negative amounts are ignored.
        if (pMission.IsComplete || pAmount <= 0)
        {
            return;
        }

        pMission.m_Progress += pAmount;
        if (pMission.IsComplete)
        {
            m_CompletedThisRun.Add(pMission);
            // Saved only when a mission completes; other progress is saved by ResetSessionProgress
            // or ClearSessionList.
            Save();
        }
    }

    /// <summary>
    /// Copies, so the end screen may rename and remove them freely.
    /// </summary>
    public List<Mission> GetCompletedLastRun()
    {
        EnsureLoaded();
        List<Mission> lCompleted = new List<Mission>();
        for (int i = 0; i < m_CompletedThisRun.Count; ++i)
        {
            lCompleted.Add(m_CompletedThisRun[i].Clone());
        }
        return lCompleted;
    }

    /// <summary>
    /// Completed missions make way for the next ones on offer.
    /// </summary>
    public void ClearSessionList()
    {
        EnsureLoaded();
        for (int i = 0; i < m_Active.Count; ++i)
        {
            if (m_Active[i].IsComplete)
            {
                // i-- makes the loop check the mission that shifts into this slot.
                m_Active.RemoveAt(i--);
            }
        }
        m_CompletedThisRun.Clear();
        // Completed missions are removed first so FillActive fills the freed slots with the next
        // ones in order.
        FillActive();
        Save();
    }

    public void ResetSessionProgress()
    {
        EnsureLoaded();
        m_NoGoldFailed = false;
        for (int i = 0; i < m_Active.Count; ++i)
        {
            if (m_Active[i].m_SingleRun && !m_Active[i].IsComplete)
            {
                // Completed single-run missions keep their progress so they stay complete until
                // ClearSessionList.
                m_Active[i].m_Progress = 0;
            }
        }
        Save();
    }

    public void IncreaseMissionScore(int pPoints)
    {
        SingletonMonoBehaviour<User>.Instance.SetSettingCloud("MissionManager_CurrentScore", CurrentScore + pPoints);
    }

    public void AwardBonus(Mission pMission)
    {
        if (pMission.m_GemBonus > 0)
        {
            SingletonMonoBehaviour<User>.Instance.IncrementSettingCloud("Currency_Gems", pMission.m_GemBonus);
        }
    }

    /// <summary>
    /// Passes every level the saved points pay for; each one also raises the speed level. True when at
    /// least one level was passed.
    /// </summary>
    public bool UpdateUserLevel()
    {
        bool lLevelledUp = false;
        User lUser = SingletonMonoBehaviour<User>.Instance;
        // Entries of m_PointsPerLevel must be above zero or this loop never ends. Example with
        // {3}: score 7 at level 1 gives level 2 with 4, then level 3 with 1, and returns true.
        while (CurrentScore >= PointsForCurrentLevel)
        {
            // Computed before the level is raised, so it uses the cost of the level being passed.
            int lScore = CurrentScore - PointsForCurrentLevel;
            lUser.SetSettingCloud("MissionLevel", CurrentLevel + 1);
            lUser.SetSettingCloud("MissionManager_CurrentScore", lScore);
            // Capped at the last speed level.
            lUser.SetSettingCloud("MissionSpeedLevel", Mathf.Min(GetInt("MissionSpeedLevel", 0) + 1, Mathf.Max(0, m_SpeedLevels.Length - 1)));
            lLevelledUp = true;
        }
        return lLevelledUp;
    }

    #region Saving
    private int GetInt(string pKey, int pDefault)
    {
        int lValue;
        if (!SingletonMonoBehaviour<User>.Instance.GetSetting(pKey, out lValue))
        {
            lValue = pDefault;
        }
        return lValue;
    }

    /// <summary>
    /// Each active mission is saved in its slot as "index:progress"; the next index on offer is the
    /// complete count.
    /// </summary>
    private void EnsureLoaded()
    {
        if (m_Active != null)
        {
            return;
        }

        m_Active = new List<Mission>();
        for (int i = 0; i < m_ActiveCount; ++i)
        {
            string lSlot;
            if (!SingletonMonoBehaviour<User>.Instance.GetSetting("MissionGroup_" + i, out lSlot) || string.IsNullOrEmpty(lSlot))
            {
                continue;
            }

            string[] lParts = lSlot.Split(':');
            int lIndex;
            int lProgress;
            // A malformed slot or one whose index is outside m_Missions is dropped; FillActive
            // refills the gap.
            if (lParts.Length == 2 && int.TryParse(lParts[0], out lIndex) && int.TryParse(lParts[1], out lProgress) && lIndex >= 0 && lIndex < m_Missions.Length)
            {
                Mission lMission = m_Missions[lIndex].Clone();
                lMission.m_Progress = lProgress;
                m_Active.Add(lMission);
                // A mission saved complete but not yet cleared is listed again so the end screen
                // can still pay it.
                if (lMission.IsComplete)
                {
                    m_CompletedThisRun.Add(lMission);
                }
            }
        }
        FillActive();
    }

    private void FillActive()
    {
        // Index of the next mission to offer; once it reaches m_Missions.Length no new missions
        // are added.
        int lNext = GetInt("MissionManager_CompleteCount", 0);
        while (m_Active.Count < m_ActiveCount && lNext < m_Missions.Length)
        {
            Mission lMission = m_Missions[lNext++].Clone();
            lMission.m_Progress = 0;
            m_Active.Add(lMission);
        }
        SingletonMonoBehaviour<User>.Instance.SetSettingCloud("MissionManager_CompleteCount", lNext);
    }

    private void Save()
    {
        User lUser = SingletonMonoBehaviour<User>.Instance;
        for (int i = 0; i < m_ActiveCount; ++i)
        {
            // Unused slots are saved empty, which EnsureLoaded skips.
            string lSlot = string.Empty;
            if (i < m_Active.Count)
            {
                // The index is found by name, so mission names must be unique; an unknown name
                // saves -1, which loading drops.
                lSlot = IndexOf(m_Active[i]) + ":" + m_Active[i].m_Progress;
            }
            lUser.SetSettingCloud("MissionGroup_" + i, lSlot);
        }
    }

    private int IndexOf(Mission pMission)
    {
        for (int i = 0; i < m_Missions.Length; ++i)
        {
            if (m_Missions[i].m_Name == pMission.m_Name)
            {
                return i;
            }
        }
        return -1;
    }
    #endregion
}
