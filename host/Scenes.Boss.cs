// The race scene's boss and the theme change in a run.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static void BuildBoss(GameController pGame, UI pUI)
    {
        // The boss's tracks, then its battle data on top
        Scylla lScylla = Load(Load(Root<Scylla>(), "Track/ScyllaTracks"), "Runner/Scylla");

        // Each spell's bolt, hand glow and explosions: the chase's lightning (0), the sky cast (1)
        Transform lSpells = Part<Transform>(lScylla.transform, "Spells");
        for (int i = 0; i < lScylla.m_Spells.Length; i++)
        {
            Scylla.ScyllaSpell lSpell = lScylla.m_Spells[i];
            lSpell.m_LightningBolt = BossPart(lSpells, "Spell" + i + "/Bolt");
            lSpell.m_HandSpell = BossPart(lSpells, "Spell" + i + "/Hand");
            lSpell.m_Explosions = new GameObject[] { BossPart(lSpells, "Spell" + i + "/Explosion1"), BossPart(lSpells, "Spell" + i + "/Explosion2") };
        }
        // Where the chase's bolts strike: one place a lane ahead of her
        List<GameObject> lPositions = new List<GameObject>();
        for (int i = 0; i < 3; i++)
        {
            Transform lPosition = Part<Transform>(lScylla.transform, "Positions/Lane" + i);
            lPosition.localPosition = new Vector3((i - 1) * 2.5f, 0f, 10f);
            lPositions.Add(lPosition.gameObject);
        }
        lScylla.m_Positions = lPositions.ToArray();

        // The boss HUD: her life, a target over each destructible walker and the tap tutorial's
        // marker for each lane
        Transform lBoss = Child<UIPanel>(pUI.transform, false, "Boss").transform;
        lScylla.m_ScyllaLifeUI = Part<UISlider>(lBoss, "Life");
        List<Transform> lTutorial = new List<Transform>();
        for (int i = 1; i <= 3; i++)
        {
            Part<UISprite>(lBoss, "ManagedSprite Target" + i).gameObject.SetActive(false);
            Transform lMarker = Part<UISprite>(lBoss, "Tutorial" + i).transform;
            lMarker.gameObject.SetActive(false);
            lTutorial.Add(lMarker);
        }
        lScylla.m_TutorialUI = lTutorial.ToArray();
        Child<UIPanel>(pUI.transform, false, "Tutorial_TapTarget");
        // The HUD's ring of life segments, one for each of her lives at the hardest level
        Transform lSegments = pUI.GetComponentInChildren<HUDEndlessPage>(true).m_BossSegmentTransfrom;
        for (int i = 1; i <= 4; i++)
        {
            Part<UISprite>(lSegments, "Segment" + i);
        }
    }

    static GameObject BossPart(Transform pParent, string pPath)
    {
        GameObject lPart = Part<Transform>(pParent, pPath).gameObject;
        lPart.SetActive(false);
        return lPart;
    }
}
