// The race scene's run: the runner, its camera, input, pickups, missions, HUD and pause.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static void BuildRun(GameController pGame, UI pUI)
    {
        Load(Root<EffectsManager>(), "Runner/EffectsManager");
        Load(Root<CutsceneManager>(), "Runner/CutsceneManager");
        Load(Root<PickupManager>(), "Runner/Pickups");
        Load(Root<PlaceholderPickupMgr>(), "Runner/PlaceholderPickupMgr");
        Load(Root<MissionManager>(), "Runner/MissionManager");
        Root<TrackTintMgr>();
        Root<SwipeInterpreter>();
        Root<CharacterManager>();
        Root<ChallengeManager>();
        Root<LetterPickupManager>();
        Root<MiderelController>();
        Root<CameraController>();
        Set(pGame, "introController", Root<IntroController>());
        Root<FollowManager>();
        Root<OutfitPowerManager>();
        Load(Root<BoostPickupController>(), "Scene/BoostPickupController");
        Root<CraftedPickupController>();
        Root<CoinController>();
        Root<WeeklyHunt.WeeklyHuntMgr>();
        TrolleyGame lTrolley = (TrolleyGame)Get(Root<TrolleyManager>(), "m_TrolleyPrefab");
        Transform lFloor = (Transform)Get(lTrolley, "m_TrolleyFloorTransform");
        foreach (string lSpark in new string[] { "SparksLF", "SparksRF", "SparksLB", "SparksRB" })
        {
            Part<ParticleSystem>(lFloor, "WheelSparks/" + lSpark);
        }
        Child<HUDEndlessPage>(pUI.transform);
        Child<PauseMenu>(pUI.transform);
    }
}
