// Stands in for the platform achievements service (no player signed in): records every call and sends nothing.
using System.Collections.Generic;
using UnityEngine;

public class FFAchievementManager : MonoBehaviour
{
    private static FFAchievementManager s_Instance;

    public readonly List<string> Calls = new List<string>();

    public static FFAchievementManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType<FFAchievementManager>();
                if (s_Instance == null)
                {
                    s_Instance = new GameObject("FFAchievementManager").AddComponent<FFAchievementManager>();
                }
            }
            return s_Instance;
        }
    }

    public bool LoggedIn
    {
        get
        {
            return false;
        }
    }

    public void CompleteChallenge(string pChallenge)
    {
        Calls.Add("CompleteChallenge " + pChallenge);
    }

    /// <summary>
    /// pSetting names the counter the three ranks of pChallengeFormat ("Rank{0}_...") follow.
    /// </summary>
    public void CompleteChallengeTriple(string pSetting, string pChallengeFormat)
    {
        Calls.Add("CompleteChallengeTriple " + pSetting + " " + pChallengeFormat);
    }

    public void CompleteChallengeTriple(int pCount, string pChallengeFormat)
    {
        Calls.Add("CompleteChallengeTriple " + pCount + " " + pChallengeFormat);
    }
}
