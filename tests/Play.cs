// Plays the game through host/ as a player does: each test starts it on a fresh save folder,
// types the host's commands, and reads what the screen shows, what is saved and what was printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is one per process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Play
{
    public readonly string Folder;
    private readonly bool debug;
    private readonly int seed;

    /// <summary>Everything printed since the first start: the host's answers and Debug.Log lines.</summary>
    public readonly List<string> Printed = new List<string>();
    public GameHost Host { get; private set; }

    private Play(string folder, bool debug, int seed)
    {
        Folder = folder;
        this.debug = debug;
        this.seed = seed;
    }

    /// <summary>A first start on a fresh save folder that already holds the given prefs.</summary>
    public static Play FirstStart(bool debug = false, int seed = 1, params (string key, object value)[] prefs)
    {
        Play play = new Play(Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")), debug, seed);
        EngineHost.Reset(play.Folder);
        foreach ((string key, object value) in prefs)
        {
            switch (value)
            {
                case int i: PlayerPrefs.SetInt(key, i); break;
                case bool b: PlayerPrefs.SetInt(key, b ? 1 : 0); break;
                default: PlayerPrefs.SetString(key, value.ToString()); break;
            }
        }
        PlayerPrefs.Save();
        play.Start();
        return play;
    }

    /// <summary>A start with the tutorial done, so the main menu shows.</summary>
    public static Play Menu(bool debug = false, int seed = 1, params (string key, object value)[] prefs)
    {
        return FirstStart(debug, seed, prefs.Concat(new (string, object)[] { ("FirstStart", 0), ("Tutorial", false) }).ToArray());
    }

    private void Start()
    {
        Host = new GameHost(Folder, seed, debug) { Output = Printed.Add };
        EngineHost.Log = Printed.Add;
        Host.Start();
        EngineHost.RunFrames(5);
    }

    /// <summary>The game is closed and started again on the same save folder.</summary>
    public Play Restart()
    {
        Host.Quit();
        Start();
        return this;
    }

    /// <summary>Runs the host's typed commands, one a line.</summary>
    public void Do(params string[] commands)
    {
        foreach (string command in commands)
        {
            Host.Execute(command);
        }
    }

    /// <summary>Presses a button that must be pressable.</summary>
    public void Click(string path)
    {
        Assert.True(Host.Click(path), "could not click " + path + ": " + Printed.LastOrDefault());
        EngineHost.RunFrames(2);
    }

    public void Frames(int n)
    {
        EngineHost.RunFrames(n);
    }

    /// <summary>Runs frames until the condition holds, at most maxFrames of them.</summary>
    public void Until(Func<bool> condition, int maxFrames, string what)
    {
        for (int i = 0; i < maxFrames && !condition(); i++)
        {
            EngineHost.RunFrame();
        }
        Assert.True(condition(), what + " did not happen in " + maxFrames + " frames");
    }

    /// <summary>Whether the object at the path is shown.</summary>
    public bool Shown(string path)
    {
        GameObject go = GameHost.Find(path);
        return go != null && go.activeInHierarchy;
    }

    /// <summary>The text shown at the path.</summary>
    public string Text(string path)
    {
        Assert.True(Shown(path), path + " is not shown");
        return GameHost.Find(path).GetComponent<Text>().text;
    }

    public bool Logged(string fragment)
    {
        return Printed.Any(line => line.Contains(fragment));
    }

    public static GameSettings Settings
    {
        get { return GameSettings.Instance; }
    }

    /// <summary>
    /// From the main menu into a run: Play, the Loading scene (when it waits for the tap, first
    /// beforeLevel, which sets what the level scene should find, e.g. the stage a continue would
    /// hand over), and frames until the bus drives.
    /// </summary>
    public void Run(Action beforeLevel = null)
    {
        Click("Canvas/MenuMain/Play");
        Until(() => BusController.Instance != null || TapReady, 600, "the level or the tap to continue");
        if (BusController.Instance == null)
        {
            beforeLevel?.Invoke();
            Click("Canvas/TapToContinue");
        }
        Until(() => BusController.Instance != null && BusController.Instance.IsBusAlive, 600, "the level");
    }

    public void WaitForTap()
    {
        Until(() => TapReady, 600, "the tap to continue");
    }

    private bool TapReady
    {
        get { return Shown("Canvas/TapToContinue") && GameHost.Find("Canvas/TapToContinue").GetComponent<Button>().interactable; }
    }
}
