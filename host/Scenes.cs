// The scenes that Unity's scene files hold, built in code: scene 0 boots, scene 1 is the race. Each
// object is built inactive, its inspector data is read from Resources/ and its scene references are
// set, and then the roots wake together, as a loaded scene does.
using System;
using System.Collections.Generic;
using System.Reflection;
using BrivaRo.FFBundleManager;
using BrivaRo.Store;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
    const BindingFlags kFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    static List<GameObject> s_Roots;

    public static void Register()
    {
        SceneManager.RegisterScene(0, BuildBoot);
        SceneManager.RegisterScene(1, BuildRace);
    }

    static void BuildBoot()
    {
        new GameObject("Landing").AddComponent<LandingSceneController>();
    }

    static void BuildRace()
    {
        s_Roots = new List<GameObject>();

        GameController lGame = Root<GameController>();
        Load(Get(lGame, "_themePackageSet"), "Themes/GameThemePackageSet");
        EndlessTrackControllerData lTrackData = (EndlessTrackControllerData)Get(lGame, "endlessTrackControllerData");
        Load(lTrackData, "Track/EndlessTrackControllerData");
        Load(lTrackData.timeSpeedCurve, "Track/SpeedTimeCurve");
        Load(lTrackData.endlessStateData, "Track/EndlessStateData");
        Load(lTrackData.themeTransitionStateData, "Track/ThemeSelectStateData");
        Load(lTrackData.themeLoadStateData, "Track/ThemeLoadStateData");
        Load(lTrackData.bossExitStateData, "Track/BossExitStateData");
        Root<User>();
        Root<AssetBundleManager>();
        Root<ThemeManager>();
        Root<LocalisationManager>();
        Root<HintManager>();
        Root<BadgeManager>();
        Root<HTR2GlobalConfig>();
        Root<MessageScreens.MessageManager>();
        Root<PerformanceDetector>();
        Root<MusicBehaviour>();
        Root<GarbageCollector>();
        Root<FFWindowManager>();
        // The streamer of reward sprites draws on its own panel.
        SpriteStreamer lStreamer = Root<SpriteStreamer>();
        lStreamer.gameObject.AddComponent<UIPanel>();
        Load(lStreamer, "Scene/SpriteStreamer");

        // The UI root; the screens under it stay inactive until shown
        GameObject lUIRoot = Root<UIRoot>().gameObject;
        UI lUI = Child<UI>(lUIRoot.transform, true);
        Transform lUITransform = lUI.transform;
        Child<UIPanel>(lUITransform, true, "Fade");
        Child<UISprite>(lUITransform, true, "ManagedSprite Fade").gameObject.AddComponent<TweenAlpha>();
        lUI.m_MainFade = Child<ScreenFade>(lUITransform, true);
        LoadingScreen lLoading = Child<LoadingScreen>(lUITransform);
        ClippedProgressBar lLoadingBar = Part<ClippedProgressBar>(lLoading.transform, "ProgressBar");
        Set(lLoadingBar, "m_Fill", Part<UISprite>(lLoadingBar.transform, "Fill"));
        // Fast enough to be full when the load's last steps come a few frames apart
        Set(lLoadingBar, "m_Speed", 5f);
        Set(lLoading, "progressBar", lLoadingBar);
        Child<MainMenuScreen>(lUITransform);
        // Shared by every area: the wait panel and the simple and yes/no messages.
        Part<UIPanel>(lUITransform, "Wait").gameObject.SetActive(false);
        Child<Message>(lUITransform);

        BuildRun(lGame, lUI);
        BuildBoss(lGame, lUI);
        BuildStore(lGame, lUI);
        BuildFront(lGame, lUI);
        BuildCrafting(lGame, lUI);
        BuildSystem(lGame, lUI);
        BuildWord(lGame, lUI);

        foreach (GameObject lRoot in s_Roots)
        {
            lRoot.SetActive(true);
        }
        s_Roots = null;
    }

    /// <summary>
    /// A scene root holding one component, woken with the others at the end of the build.
    /// </summary>
    static T Root<T>() where T : Component
    {
        GameObject lObject = new GameObject(typeof(T).Name);
        lObject.SetActive(false);
        s_Roots.Add(lObject);
        return lObject.AddComponent<T>();
    }

    /// <summary>
    /// A child object holding one component, active or (a screen) inactive until shown.
    /// </summary>
    static T Child<T>(Transform pParent, bool pActive = false, string pName = null) where T : Component
    {
        GameObject lObject = new GameObject(pName ?? typeof(T).Name);
        lObject.SetActive(pActive);
        lObject.transform.SetParent(pParent, false);
        return lObject.AddComponent<T>();
    }

    /// <summary>
    /// Inspector data: the JSON file under Resources/ overwrites the object's serialized fields.
    /// </summary>
    static T Load<T>(T pTarget, string pPath)
    {
        JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>(pPath).text, pTarget);
        return pTarget;
    }

    /// <summary>
    /// Prefab content: the object at the path under pParent (made where missing) with a T on it.
    /// </summary>
    static T Part<T>(Transform pParent, string pPath) where T : Component
    {
        foreach (string lName in pPath.Split('/'))
        {
            Transform lChild = pParent.Find(lName);
            if (lChild == null)
            {
                lChild = new GameObject(lName).transform;
                lChild.SetParent(pParent, false);
            }
            pParent = lChild;
        }
        return pParent.GetComponent<T>() ?? pParent.gameObject.AddComponent<T>();
    }

    static object Get(object pOwner, string pField)
    {
        return Field(pOwner, pField).GetValue(pOwner);
    }

    /// <summary>
    /// A scene reference, as the scene file holds it for a serialized field.
    /// </summary>
    static void Set(object pOwner, string pField, object pValue)
    {
        Field(pOwner, pField).SetValue(pOwner, pValue);
    }

    static FieldInfo Field(object pOwner, string pField)
    {
        for (Type lType = pOwner.GetType(); lType != null; lType = lType.BaseType)
        {
            FieldInfo lField = lType.GetField(pField, kFields | BindingFlags.DeclaredOnly);
            if (lField != null)
            {
                return lField;
            }
        }
        throw new MissingFieldException(pOwner.GetType().Name, pField);
    }
}
