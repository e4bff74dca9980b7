// The scenes that Unity's scene files hold, built in code: scene 0 boots, scene 1 is the race.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Scenes
{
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
    }
}
