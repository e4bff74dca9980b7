using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the game as the start does: the same scenes, the same commands, frames of game time. Each
/// test gets its own data folder and a clean engine.
/// </summary>
public abstract class StartTest : IDisposable
{
    /// <summary>
    /// What the game logged and the commands printed.
    /// </summary>
    protected readonly StringWriter m_Out = new StringWriter();
    readonly TextWriter m_ConsoleOut = Console.Out;
    protected Commands m_Commands;
    protected readonly string m_DataDir;

    protected StartTest()
    {
        m_DataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(m_DataDir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", m_DataDir);
        Console.SetOut(m_Out);
        EngineLoop.Reset();
        FreshProcess();
        m_Commands = new Commands(m_Out);
    }

    /// <summary>
    /// What a new process of the game starts with: the static parts that outlive a scene as
    /// first loaded.
    /// </summary>
    static void FreshProcess()
    {
        typeof(StoreManager).GetProperty("Instance").SetValue(null, new StoreManager());
        BrivaRo.Store.UnityIAPProvider.UnityPurchasingInitialised = false;
        typeof(ShopBaseSingleton<ShopMain>).GetField("m_Instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        foreach (string lEvent in new string[] { "OnThemeSelected", "OnBossSelected" })
        {
            typeof(ThemeSelectTrigger).GetField(lEvent, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        }
        typeof(ThemeTunnelPlaceholder).GetField("GetTunnelEntranceModelPrefabFunc", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
    }

    /// <summary>
    /// Boots from scene 0 and waits until the main menu shows.
    /// </summary>
    protected void Boot()
    {
        m_Commands.Boot();
        for (int i = 0; i < 600 && (GameController.Instance == null || GameController.Instance.state != GameController.State.MainMenu); i++)
        {
            m_Commands.Step(1);
        }
        Assert.Equal(GameController.State.MainMenu, GameController.Instance.state);
        m_Commands.Step(2);
    }

    /// <summary>
    /// Ends this run of the game as the quit command does and boots it again on the same data.
    /// </summary>
    protected void Restart()
    {
        Run("quit");
        EngineLoop.Reset();
        FreshProcess();
        m_Commands = new Commands(m_Out);
        Boot();
    }

    protected void Run(params string[] pLines)
    {
        foreach (string lLine in pLines)
        {
            m_Commands.Run(lLine);
        }
    }

    protected static MiderelController Runner { get { return MiderelController.Instance; } }
    protected static GameController Game { get { return GameController.Instance; } }

    /// <summary>
    /// Frames until pDone, at most pMaxFrames.
    /// </summary>
    protected void Until(Func<bool> pDone, int pMaxFrames)
    {
        for (int i = 0; i < pMaxFrames && !pDone(); i++)
        {
            m_Commands.Step(1);
        }
        Assert.True(pDone(), "timed out in " + Game.state);
    }

    /// <summary>
    /// Presses start and runs frames until the intro is over (the track's pools are built in
    /// slices of real time, so the number of frames varies).
    /// </summary>
    protected void StartRun()
    {
        Run("press MainMenuScreen.Callback_StartGame");
        Until(() => Game.state == GameController.State.Endless, 600);
        // The track past the tutorial and the special pickups' lanes are drawn at random
        UnityEngine.Random.InitState(3);
    }

    protected static int Setting(string pKey)
    {
        int lValue;
        User.Instance.GetSetting(pKey, out lValue);
        return lValue;
    }

    /// <summary>
    /// What the screen command prints now.
    /// </summary>
    protected string Screen()
    {
        StringWriter lOut = new StringWriter();
        new Commands(lOut).Run("screen");
        return lOut.ToString();
    }

    /// <summary>
    /// A serialized or private field, as the inspector shows it.
    /// </summary>
    protected static T Field<T>(object pOwner, string pName)
    {
        for (Type lType = pOwner.GetType(); lType != null; lType = lType.BaseType)
        {
            System.Reflection.FieldInfo lField = lType.GetField(pName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            if (lField != null)
            {
                return (T)lField.GetValue(pOwner);
            }
        }
        throw new MissingFieldException(pOwner.GetType().Name, pName);
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        Console.SetOut(m_ConsoleOut);
        try
        {
            Directory.Delete(m_DataDir, true);
        }
        catch (IOException)
        {
        }
    }
}
