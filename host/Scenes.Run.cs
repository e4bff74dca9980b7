// The race scene's run: the runner, its camera, input, pickups, missions, HUD and pause.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static void BuildRun(GameController pGame, UI pUI)
    {
        Load(Root<EffectsManager>(), "Runner/EffectsManager");
        Load(Root<CutsceneManager>(), "Runner/CutsceneManager");
        PickupManager lPickups = Load(Root<PickupManager>(), "Runner/Pickups");
        Load(Root<PlaceholderPickupMgr>(), "Runner/PlaceholderPickupMgr");
        Load(Root<MissionManager>(), "Runner/MissionManager");
        Root<TrackTintMgr>();
        Root<SwipeInterpreter>();
        Root<CharacterManager>();
        Root<ChallengeManager>();
        Root<LetterPickupManager>();
        MiderelController lRunner = Root<MiderelController>();
        Load(Root<CameraController>(), "Runner/CameraController");
        Set(pGame, "introController", Root<IntroController>());
        Root<FollowManager>();
        Root<OutfitPowerManager>();
        Load(Root<BoostPickupController>(), "Scene/BoostPickupController");
        Load(Root<CraftedPickupController>(), "Scene/CraftedPickups");
        Root<CoinController>();
        Root<WeeklyHunt.WeeklyHuntMgr>();
        TrolleyGame lTrolley = (TrolleyGame)Get(Root<TrolleyManager>(), "m_TrolleyPrefab");
        Transform lFloor = (Transform)Get(lTrolley, "m_TrolleyFloorTransform");
        foreach (string lSpark in new string[] { "SparksLF", "SparksRF", "SparksLB", "SparksRB" })
        {
            Part<ParticleSystem>(lFloor, "WheelSparks/" + lSpark);
        }
        // The trolleycopter's blades fold out and back
        NodeTween lBlades = Part<NodeTween>((Transform)Get(lTrolley, "m_RotorBlades"), "Blades");
        lBlades.m_NodeTweenType = NodeTween.eNodeTweenType.Scale;
        lBlades.m_Open_To = lBlades.m_Close_From = Vector3.one;
        lBlades.m_Open_Time = lBlades.m_Close_Time = 0.3f;

        // Each pickup's sound as it is picked up
        foreach (Pickup lPickup in lPickups.m_Pickups)
        {
            lPickup.m_AudioOnPickedUp = Child<AudioPoolClip>(lPickups.transform, true, lPickup.m_Name);
        }
        // Pickups are collected around the runner's character and fly to it
        Set(lPickups, "m_PickupCollection", lRunner.m_MiderelTransform);
        Set(lPickups, "m_MagnetTransform", lRunner.m_MiderelTransform);
        Set(lPickups, "m_DoubleJumpTransform", lRunner.m_MiderelTransform);

        BuildHud(pUI);
        PauseMenu lPause = Child<PauseMenu>(pUI.transform);
        Part<UIButton>(lPause.transform, "Exit").onClick.Add(new EventDelegate(lPause, "Callback_ExitGame"));
        BuildRunEnd(pUI);
    }

    /// <summary>
    /// Death, save me and the end-of-run pages.
    /// </summary>
    static void BuildRunEnd(UI pUI)
    {
        Child<DeathCutsceneScreen>(pUI.transform);
        SaveMeScreen lSaveMe = Child<SaveMeScreen>(pUI.transform);
        HudLabel(lSaveMe.transform, "SaveMe Gems Cost");
        Set(lSaveMe, "m_SaveMeGemsPopupNormal", Child<SaveMeGemsPopup>(pUI.transform, false, "SaveMeGemsPopup"));
        Set(lSaveMe, "m_SaveMeGemsPopupSale", Child<SaveMeGemsPopup>(pUI.transform, false, "SaveMeGemsPopupSale"));
        Child<GemTutorial>(pUI.transform);

        // The goals page pays the points of the missions completed in the run, card by card
        GoalsEndScreen lGoals = Child<GoalsEndScreen>(pUI.transform);
        MissionGroupDisplay lCompleted = Child<MissionGroupDisplay>(lGoals.transform, true, "Completed");
        Set(lCompleted, "m_CardPrefab", Resources.Load<MissionCard>("Scene/MissionCard"));
        Set(lGoals, "m_CompletedDisplay", lCompleted);
        Set(lGoals, "m_MissionPage", Child<MissionsPage>(lGoals.transform, true));
        // The completed cards slide in; at the slide's end the points are paid
        TweenPosition lIntro = Part<TweenPosition>(lGoals.transform, "CompletedSlide");
        lIntro.enabled = false;
        lIntro.onFinished.Add(new EventDelegate(lGoals, "IntroComplete"));
        Set(lGoals, "m_CompletedTween", lIntro);
        Child<VariableSegmentedProgress>(lGoals.transform, true);
        // Paying the goals' points may raise the speed level, which a popup announces with the
        // level's name, icon and gauge (the placeholders of its QuestSpeedLevel's fields)
        SpeedLevelUpgradePopup lSpeedUp = Child<SpeedLevelUpgradePopup>(pUI.transform);
        Set(lSpeedUp, "m_QuestSpeedLevel", Part<QuestSpeedLevel>(lSpeedUp.transform, "QuestSpeedLevel"));
        Child<HuntEndFlowPage>(pUI.transform);
        Child<BossUnlockEndScreen>(pUI.transform);
    }

    /// <summary>
    /// The in-run HUD: score, coins, distance, the pickup bars, the crafted pickup tiles and the
    /// boost gauge.
    /// </summary>
    static void BuildHud(UI pUI)
    {
        HUDEndlessPage lHud = Child<HUDEndlessPage>(pUI.transform);
        Transform lRight = lHud.m_rightUI;
        HudLabel(HudUnder(lHud.m_ScoreUI, lRight), "ManagedLabel HUDScore");
        HudLabel(HudUnder(lHud.m_ScoreUIBoost, lRight), "ManagedLabel HUDScoreBoost");
        HudLabel(HudUnder(lHud.m_CoinUI, lRight), "ManagedLabel HUDCoins");
        HudLabel(HudUnder(lHud.m_CoinUIMultiplier, lRight), "ManagedLabel HUDCoinsBooster");
        HudLabel(lRight, "ManagedLabel HUDDistance");
        HudLabel(lHud.m_centerUI, "ManagedLabel ScoreMultiplier");
        HudLabel(lHud.m_GemsAnchor.transform, "ManagedLabel HUDDiamonds");

        // The distance popup is a template the HUD copies: a label and a slide on its first child
        GameObject lPopup = lHud.m_distancePopup;
        lPopup.SetActive(false);
        Part<TweenPosition>(lPopup.transform, "Slide");
        HudLabel(lPopup.transform.Find("Slide"), "Label");

        lHud.m_pickupBar = PickupBarPrefab("PickupBar");
        lHud.m_StartPickupBar = PickupBarPrefab("StartPickupBar");

        // The crafted pickup tiles live outside the HUD screen: their display job starts before
        // the screen shows
        CraftedPickupHud lCrafting = Load(Child<CraftedPickupHud>(pUI.transform, true, "CraftingHud"), "Scene/CraftedPickups");
        Set(lCrafting, "m_TransitionTween", Part<TweenPosition>(lCrafting.transform, "Transition"));
        CraftedPickupHudTile lTile = Resources.Load<CraftedPickupHudTile>("Scene/CraftedPickupHudTile");
        foreach (string lLayout in new string[] { "m_LayoutAvailable", "m_LayoutUsed", "m_LayoutUnavailable" })
        {
            CraftingHudTileLayout lTileLayout = Part<CraftingHudTileLayout>(lTile.transform, lLayout);
            lTileLayout.m_Quantity = HudLabel(lTileLayout.transform, "Quantity");
            lTileLayout.m_Sprite = Part<UISprite>(lTileLayout.transform, "Icon");
            Set(lTile, lLayout, lTileLayout);
        }
        // A tap on the tile's available layout uses its pickup
        ((Component)Get(lTile, "m_LayoutAvailable")).gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(lTile, "OnButtonPressed"));
        Set(lCrafting, "m_TilePrefab", lTile);
        lHud.m_CraftingHud = lCrafting;
        MiderelCraftablePickup[] lOrder = (MiderelCraftablePickup[])Get(lCrafting, "m_PickupOrder");
        foreach (MiderelCraftablePickup lPickup in lOrder)
        {
            lPickup.name = lPickup.Identifier;
        }

        // After the crafting tutorial the next run shows how to use the crafted magnet
        CraftedPickupHudTutorial lTutorial = Root<CraftedPickupHudTutorial>();
        Set(lTutorial, "m_TutorialPickup", System.Array.Find(lOrder, p => p.Identifier == "StartMagnet1"));
        Set(lTutorial, "m_Hud", lCrafting);
        Set(lTutorial, "m_TutorialFadeOut", Child<UIPanel>(pUI.transform, false, "CraftedPickupTutorialFade"));

        // The boost gauge: three slots for start boosts and three for score boosts
        BoostStartUIController lBoosts = Root<BoostStartUIController>();
        Transform lGauge = Child<UIPanel>(pUI.transform, false, "BoostStartGauge").transform;
        List<GameObject> lStarts = new List<GameObject>();
        List<GameObject> lScores = new List<GameObject>();
        for (int i = 1; i <= 3; i++)
        {
            lStarts.Add(Part<TweenScale>(lGauge, "Start" + i + "/Pop").transform.parent.gameObject);
            lScores.Add(Part<TweenScale>(lGauge, "Score" + i + "/Pop").transform.parent.gameObject);
        }
        Set(lBoosts, "m_BoostStartGuages", lStarts.ToArray());
        Set(lBoosts, "m_BoostScoreGuages", lScores.ToArray());
    }

    static Transform HudUnder(GameObject pObject, Transform pParent)
    {
        pObject.transform.SetParent(pParent, false);
        return pObject.transform;
    }

    static UILabel HudLabel(Transform pParent, string pName)
    {
        return Part<UILabel>(pParent, pName);
    }

    /// <summary>
    /// A pickup bar prefab: its fill, icon, and the slide and fade it plays.
    /// </summary>
    static PickupBar PickupBarPrefab(string pName)
    {
        PickupBar lBar = Resources.Load<PickupBar>("Scene/" + pName);
        Set(lBar, "progressBar", Part<UISprite>(lBar.transform, "Progress"));
        lBar.icon = Part<UISprite>(lBar.transform, "Icon");
        lBar.quantity = HudLabel(lBar.transform, "Quantity");
        lBar.tweenPosition = Part<TweenPosition>(lBar.transform, "Slide");
        lBar.tweenAlpha = Part<TweenAlpha>(lBar.transform, "Slide");
        Part<UIWidget>(lBar.transform, "Slide");
        return lBar;
    }
}
