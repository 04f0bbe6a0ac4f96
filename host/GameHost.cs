// The start: does the engine's part for one start of the game on the stand-in. It registers the
// resources and scenes (built in code by CoreContent, MenuContent and LevelContent), loads scene 0
// as the engine does, and turns typed commands into frames, taps, keys, drags and application
// events, printing what the player would see.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

public class GameHost
{
    public readonly string SaveFolder;
    private readonly int? seed;
    private readonly bool debug;
    private readonly string gpu;

    /// <summary>Where the host's answers go (Debug.Log lines go to EngineHost.Log).</summary>
    public Action<string> Output = Console.WriteLine;

    public GameHost(string saveFolder, int? seed = null, bool debug = false, string gpu = null)
    {
        SaveFolder = saveFolder;
        this.seed = seed;
        this.debug = debug;
        this.gpu = gpu;
    }

    /// <summary>Starts the game: a fresh engine on the save folder, then scene 0, "Menu".</summary>
    public void Start()
    {
        EngineHost.Reset(SaveFolder);
        EngineHost.IsDebugBuild = debug;
        if (gpu != null)
        {
            EngineHost.GraphicsDeviceName = gpu;
        }
        if (seed.HasValue)
        {
            UnityEngine.Random.InitState(seed.Value);
        }
        CoreContent.Register();
        MenuContent.Register();
        LevelContent.Register();
        EngineHost.LoadSceneNow(0);
        // The device hands the game the focus once it runs.
        EngineHost.RunFrame();
        EngineHost.SendApplicationFocus(true);
    }

    /// <summary>Runs one typed command; false once the session is over.</summary>
    public bool Execute(string line)
    {
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return true;
        }
        string argument = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "frames":
                EngineHost.RunFrames(int.Parse(argument, CultureInfo.InvariantCulture));
                break;
            case "click":
                Click(argument);
                break;
            case "key":
                Key((KeyCode)Enum.Parse(typeof(KeyCode), argument, true));
                break;
            case "drag":
                Drag(float.Parse(argument, CultureInfo.InvariantCulture));
                break;
            case "show":
                Output(Screen());
                break;
            case "net":
                EngineHost.InternetReachability = OnOff(argument) ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
                break;
            case "pause":
                EngineHost.SendApplicationPause(OnOff(argument));
                break;
            case "focus":
                EngineHost.SendApplicationFocus(OnOff(argument));
                break;
            case "quit":
                Quit();
                return false;
            default:
                Output("unknown command: " + words[0] + " (frames N, click PATH, key NAME, drag DX, show, net on|off, pause on|off, focus on|off, quit)");
                break;
        }
        if (EngineHost.QuitRequested)
        {
            // Application.Quit closes the game as quitting does.
            Quit();
            Output("the game quit");
            return false;
        }
        return true;
    }

    /// <summary>The application closes: OnApplicationQuit, and the prefs are written.</summary>
    public void Quit()
    {
        EngineHost.SendApplicationQuit();
    }

    private static bool OnOff(string argument)
    {
        if (argument != "on" && argument != "off")
        {
            throw new ArgumentException("expected on or off, got '" + argument + "'");
        }
        return argument == "on";
    }

    /// <summary>Presses the button at the path, or says why it can't be pressed.</summary>
    public bool Click(string path)
    {
        EngineHost.RunPendingStarts();
        GameObject go = Find(path);
        Selectable control = go != null ? go.GetComponent<Selectable>() : null;
        string refusal = go == null ? "nothing at " + path
            : control == null ? path + " is not a button"
            : !go.activeInHierarchy ? path + " is not shown"
            : !control.interactable ? path + " is disabled"
            : !EngineHost.CanClick(control) ? path + " takes no input now"
            : null;
        if (refusal != null)
        {
            Output("can't click: " + refusal);
            return false;
        }
        return EngineHost.Click(control);
    }

    /// <summary>A key pressed for one frame.</summary>
    public void Key(KeyCode key)
    {
        EngineHost.PressKey(key);
        EngineHost.RunFrame();
        EngineHost.ReleaseKey(key);
        EngineHost.RunFrame();
    }

    /// <summary>A drag of dx pixels across the middle of the screen, over a few frames.</summary>
    public void Drag(float dx)
    {
        const int steps = 5;
        Vector3 start = new Vector3(EngineHost.ScreenWidth / 2f, EngineHost.ScreenHeight / 2f, 0);
        EngineHost.MousePosition = start;
        EngineHost.PressMouse(0);
        EngineHost.RunFrame();
        for (int i = 1; i <= steps; i++)
        {
            EngineHost.MousePosition = start + new Vector3(dx * i / steps, 0, 0);
            EngineHost.RunFrame();
        }
        EngineHost.ReleaseMouse(0);
        EngineHost.RunFrame();
    }

    /// <summary>The object at a path such as "Canvas/MenuMain/Play", or null.</summary>
    public static GameObject Find(string path)
    {
        string[] parts = path.Split('/', 2);
        foreach (GameObject root in EngineHost.RootObjects())
        {
            if (root.name == parts[0])
            {
                Transform found = parts.Length == 1 ? root.transform : root.transform.Find(parts[1]);
                if (found != null)
                {
                    return found.gameObject;
                }
            }
        }
        return null;
    }

    /// <summary>Every shown Text as "path: text" and every shown Button as "[path]".</summary>
    public static string Screen()
    {
        StringBuilder screen = new StringBuilder();
        foreach (GameObject root in EngineHost.RootObjects())
        {
            Describe(root.transform, screen);
        }
        return screen.ToString().TrimEnd();
    }

    private static void Describe(Transform t, StringBuilder screen)
    {
        if (!t.gameObject.activeInHierarchy)
        {
            return;
        }
        string path = EngineHost.PathOf(t);
        Text text = t.GetComponent<Text>();
        if (text != null && text.enabled)
        {
            screen.AppendLine(path + ": " + text.text);
        }
        Button button = t.GetComponent<Button>();
        if (button != null && button.enabled)
        {
            screen.AppendLine("[" + path + "]" + (EngineHost.CanClick(button) ? "" : " (disabled)"));
        }
        foreach (Transform child in t)
        {
            Describe(child, screen);
        }
    }
}
