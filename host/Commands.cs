// The start's commands: each runs frames of game time on the engine stand-in.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Commands
{
    public const float kFrameTime = 1f / 30f;
    const float kSwipePixels = 200f;

    TextWriter m_Out;

    public Commands(TextWriter pOut)
    {
        m_Out = pOut;
    }

    public void Boot()
    {
        Scenes.Register();
        SceneManager.LoadScene(0);
        Step(1);
    }

    public void Step(int pFrames)
    {
        for (int i = 0; i < pFrames && !EngineLoop.QuitRequested; i++)
        {
            EngineLoop.Step(kFrameTime);
        }
    }

    public void Wait(float pSeconds)
    {
        Step(Mathf.Max(1, Mathf.RoundToInt(pSeconds / kFrameTime)));
    }

    /// <summary>
    /// Runs one command line; false once the program should end.
    /// </summary>
    public bool Run(string pLine)
    {
        string[] lWords = pLine.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (lWords.Length == 0 || lWords[0].StartsWith("#"))
        {
            return true;
        }
        switch (lWords[0])
        {
            case "wait":
                Wait(float.Parse(lWords[1], System.Globalization.CultureInfo.InvariantCulture));
                break;
            case "press":
                if (lWords[1].Contains("."))
                {
                    Press(lWords[1], lWords.Length > 2 ? string.Join(" ", lWords.Skip(2)) : null);
                }
                else
                {
                    PressWidget(string.Join(" ", lWords.Skip(1)));
                }
                break;
            case "tap":
                Touch(TouchPhase.Began, Vector2.zero);
                Touch(TouchPhase.Ended, Vector2.zero);
                break;
            case "drag":
                Drag(lWords[1], lWords[2]);
                break;
            case "swipe":
                Swipe(lWords[1]);
                break;
            case "key":
                Input.SimulateKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), lWords[1], true));
                Step(2);
                break;
            case "pause":
            case "resume":
                EngineLoop.SendApplicationPause(lWords[0] == "pause");
                Step(1);
                break;
            case "screen":
                PrintScreen();
                break;
            case "quit":
                EngineLoop.SendApplicationQuit();
                return false;
            default:
                m_Out.WriteLine("Unknown command: " + pLine);
                break;
        }
        return !EngineLoop.QuitRequested;
    }

    /// <summary>
    /// As a prefab's UIButton.onClick would: an EventDelegate on the object of the type.
    /// </summary>
    void Press(string pHandler, string pArg)
    {
        int lDot = pHandler.LastIndexOf('.');
        string lTypeName = pHandler.Substring(0, lDot);
        // The game's own type first: a library may have a type of the same name.
        Type lType = new[] { typeof(GameController).Assembly, typeof(EventDelegate).Assembly }.SelectMany(a => a.GetTypes())
            .FirstOrDefault(t => t.Name == lTypeName || t.FullName == lTypeName);
        // The button's target: the live object of the type, else the scene's inactive one (a screen
        // not shown yet).
        MonoBehaviour lTarget = lType == null ? null : (UnityEngine.Object.FindObjectOfType(lType)
            ?? Resources.FindObjectsOfTypeAll(lType).FirstOrDefault()) as MonoBehaviour;
        if (lTarget == null)
        {
            m_Out.WriteLine("press: no active " + lTypeName);
            return;
        }
        EventDelegate lDelegate = new EventDelegate(lTarget, pHandler.Substring(lDot + 1));
        if (pArg != null && lDelegate.parameters != null && lDelegate.parameters.Length > 0)
        {
            EventDelegate.Parameter lParameter = lDelegate.parameters[0];
            Type lExpected = lParameter.expectedType;
            lParameter.value = lExpected.IsEnum ? Enum.Parse(lExpected, pArg, true)
                : lExpected == typeof(string) || lExpected == typeof(object) ? pArg
                : Convert.ChangeType(pArg, lExpected, System.Globalization.CultureInfo.InvariantCulture);
        }
        lDelegate.Execute();
        Step(1);
    }

    /// <summary>
    /// A button that runs no named handler (a list's item, a tile): the live widget at the object
    /// path gets NGUI's OnClick, as the UI camera sends it on a tap, and, where it has a collider,
    /// Unity's mouse messages for a touch on it.
    /// </summary>
    void PressWidget(string pPath)
    {
        string[] lParts = pPath.Split(new char[] { '/' }, 2);
        GameObject lObject = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
            .FirstOrDefault(g => g.name == lParts[0]);
        Transform lWidget = lObject == null ? null : lParts.Length > 1 ? lObject.transform.Find(lParts[1]) : lObject.transform;
        if (lWidget == null || !lWidget.gameObject.activeInHierarchy)
        {
            m_Out.WriteLine("press: no active " + pPath);
            return;
        }
        if (lWidget.GetComponent<Collider>() != null || lWidget.GetComponent<Collider2D>() != null)
        {
            foreach (string lMessage in new string[] { "OnMouseDown", "OnMouseUp", "OnMouseUpAsButton" })
            {
                lWidget.gameObject.SendMessage(lMessage, null, SendMessageOptions.DontRequireReceiver);
            }
        }
        lWidget.gameObject.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
        Step(1);
    }

    /// <summary>
    /// As NGUI turns a drag: the UIDragDropItem on the live object named pItem is picked up, the
    /// pointer moves over the live object named pTarget (through the deepest camera that draws its
    /// layer) and the item is released there.
    /// </summary>
    void Drag(string pItem, string pTarget)
    {
        GameObject lItemObject = GameObject.Find(pItem);
        GameObject lTarget = GameObject.Find(pTarget);
        UIDragDropItem lItem = lItemObject == null ? null : lItemObject.GetComponent<UIDragDropItem>();
        if (lItem == null || lTarget == null)
        {
            m_Out.WriteLine("drag: no active " + (lItem == null ? pItem : pTarget));
            return;
        }
        Camera lCamera = Camera.allCameras.Where(c => (c.cullingMask & (1 << lTarget.layer)) != 0)
            .OrderByDescending(c => c.depth).FirstOrDefault();
        lItem.StartDragging();
        Step(1);
        if (lCamera != null)
        {
            Input.SimulateMouse(lCamera.WorldToScreenPoint(lTarget.transform.position), false);
        }
        Step(1);
        lItem.StopDragging(lTarget);
        Step(1);
    }

    void Swipe(string pDirection)
    {
        Vector2 lDirection = pDirection == "left" ? Vector2.left : pDirection == "right" ? Vector2.right
            : pDirection == "up" ? Vector2.up : Vector2.down;
        Touch(TouchPhase.Began, Vector2.zero);
        Touch(TouchPhase.Moved, lDirection * (kSwipePixels * 0.5f));
        Touch(TouchPhase.Ended, lDirection * kSwipePixels);
    }

    void Touch(TouchPhase pPhase, Vector2 pOffset)
    {
        Vector2 lCentre = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
        UnityEngine.Touch lTouch = new UnityEngine.Touch();
        lTouch.phase = pPhase;
        lTouch.position = lCentre + pOffset;
        lTouch.tapCount = 1;
        Input.SimulateTouches(lTouch);
        Step(1);
    }

    /// <summary>
    /// The renderer's stand-in: the screen stack and the text of every active UILabel.
    /// </summary>
    void PrintScreen()
    {
        m_Out.WriteLine("state: " + (GameController.Instance != null ? GameController.Instance.state.ToString() : "-"));
        m_Out.WriteLine("screens: " + string.Join(" > ", UIScreen.Stack.Select(s => s.ScreenName)));
        foreach (UILabel lLabel in UnityEngine.Object.FindObjectsOfType<UILabel>())
        {
            if (!string.IsNullOrEmpty(lLabel.text))
            {
                m_Out.WriteLine("  " + lLabel.name + ": " + lLabel.text);
            }
        }
    }
}
