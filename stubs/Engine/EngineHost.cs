// The host-facing side of the engine stand-in (not part of the engine's API): what the start
// program (host/) and the tests use to reset the engine, set the machine's facts, register assets
// and scenes, run frames, press keys, buttons and mouse buttons, send the application events and
// look at the scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class EngineHost
    {
        private static NetworkReachability reachability = NetworkReachability.ReachableViaLocalAreaNetwork;

        // ---- Start ----

        // A fresh engine: every object (scene, DontDestroyOnLoad, assets) dropped, resources and
        // scenes unregistered, time and input reset, the machine's facts back to their defaults,
        // and PlayerPrefs read from the save folder (created if missing).
        public static void Reset(string saveFolder)
        {
            Starts++;
            Runtime.Clear();
            SceneManager.Clear();
            Resources.registry.Clear();
            Shader.Clear();
            Time.Reset();
            Input.Reset();
            Application.targetFrameRate = -1;
            reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            GraphicsDeviceName = "Adreno (TM) 330";
            DeviceModel = "Stand-in Phone";
            OperatingSystem = "Android OS 9 / API-28";
            ScreenWidth = 1080;
            ScreenHeight = 1920;
            IsDebugBuild = false;
            Language = SystemLanguage.English;
            QuitRequested = false;
            SaveFolder = saveFolder;
            PlayerPrefs.LoadFrom(saveFolder);
        }

        // Where PlayerPrefs (and the SDK stand-ins' files) are kept.
        public static string SaveFolder { get; private set; }

        // How many starts (Resets) there have been; state kept "for this run only" compares it.
        public static int Starts { get; private set; }

        // ---- The machine's facts ----

        public static event Action ReachabilityChanged;

        public static NetworkReachability InternetReachability
        {
            get { return reachability; }
            set
            {
                if (reachability == value)
                {
                    return;
                }
                reachability = value;
                ReachabilityChanged?.Invoke();
            }
        }

        public static string GraphicsDeviceName { get; set; } = "Adreno (TM) 330";
        public static string DeviceModel { get; set; } = "Stand-in Phone";
        public static string OperatingSystem { get; set; } = "Android OS 9 / API-28";
        public static int ScreenWidth { get; set; } = 1080;
        public static int ScreenHeight { get; set; } = 1920;
        public static bool IsDebugBuild { get; set; }
        public static SystemLanguage Language { get; set; } = SystemLanguage.English;

        // Where Debug.Log, LogWarning and LogError (and logged script exceptions) go.
        public static Action<string> Log = Console.WriteLine;

        // Set by Application.Quit.
        public static bool QuitRequested { get; internal set; }

        // ---- Assets and scenes ----

        // Everything created inside build is an asset: outside any scene, never sent messages.
        // Instantiate copies it into the scene.
        public static GameObject Prefab(Func<GameObject> build)
        {
            Runtime.AssetDepth++;
            try
            {
                return build();
            }
            finally
            {
                Runtime.AssetDepth--;
            }
        }

        // Resources.Load(path) returns it.
        public static void RegisterResource(string path, Object asset)
        {
            Resources.registry[path] = asset;
        }

        // build creates the scene's objects; their messages wait until it returns, then active
        // ones wake (Awake, OnEnable) and get Start before their first Update.
        public static void RegisterScene(string name, int buildIndex, Action build)
        {
            SceneManager.Register(name, buildIndex, build);
        }

        // Loads a scene at once (the first one at start-up); the game's loads wait for the frame's end.
        public static void LoadSceneNow(int buildIndex)
        {
            SceneManager.LoadNow(buildIndex);
        }

        // ---- Frames ----

        public static float FrameLength { get; set; } = 1f / 60f;

        public static void RunFrame()
        {
            Runtime.RunFrame(FrameLength);
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                RunFrame();
            }
        }

        // ---- Input ----

        public static void PressKey(KeyCode k)
        {
            Input.PressKey(k);
        }

        public static void ReleaseKey(KeyCode k)
        {
            Input.ReleaseKey(k);
        }

        public static void PressMouse(int button)
        {
            Input.PressMouse(button);
        }

        public static void ReleaseMouse(int button)
        {
            Input.ReleaseMouse(button);
        }

        public static Vector3 MousePosition
        {
            get { return Input.mousePos; }
            set { Input.mousePos = value; }
        }

        // Whether a tap would reach the control: active in the hierarchy, enabled, interactable,
        // and no CanvasGroup above it that blocks raycasts or is not interactable.
        public static bool CanClick(Selectable control)
        {
            if (!control || !control.isActiveAndEnabled || !control.interactable)
            {
                return false;
            }
            for (Transform t = control.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && (!group.blocksRaycasts || !group.interactable))
                {
                    return false;
                }
            }
            return true;
        }

        // Input reaches the game only after the Starts of scripts new since the last frame (e.g. of
        // a scene just loaded), as in a frame: the host runs them before it looks at a control.
        public static void RunPendingStarts()
        {
            Runtime.RunPendingStarts();
        }

        // Taps a Button (invokes onClick) or a Toggle (flips isOn) when CanClick allows; an exception
        // from a listener is logged, as the engine's event system does.
        public static bool Click(Selectable control)
        {
            if (!CanClick(control))
            {
                return false;
            }
            try
            {
                if (control is Button button)
                {
                    button.onClick.Invoke();
                }
                else if (control is Toggle toggle)
                {
                    toggle.isOn = !toggle.isOn;
                }
            }
            catch (Exception e)
            {
                Runtime.LogException(e, "onClick of " + PathOf(control.transform), null);
            }
            return true;
        }

        // A listener saved with the event: Instantiate copies it and RemoveAllListeners keeps it.
        // (AddListener during a scene or prefab build does the same.)
        public static void AddPersistentListener(UnityEvent unityEvent, UnityAction call)
        {
            unityEvent.AddPersistentListener(call);
        }

        // ---- Application events ----

        public static void SendApplicationPause(bool paused)
        {
            Runtime.Broadcast(Message.OnApplicationPause, paused, false);
        }

        public static void SendApplicationFocus(bool focused)
        {
            Runtime.Broadcast(Message.OnApplicationFocus, focused, false);
        }

        // OnApplicationQuit to every script, then PlayerPrefs are written, as the engine does on quitting.
        public static void SendApplicationQuit()
        {
            Runtime.Broadcast(Message.OnApplicationQuit, null, false);
            PlayerPrefs.Save();
        }

        // ---- Looking at the scene ----

        // Roots of the loaded scene and of DontDestroyOnLoad, in creation order.
        public static IEnumerable<GameObject> RootObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in Runtime.Objects)
            {
                if (go && go.transform.parent == null)
                {
                    roots.Add(go);
                }
            }
            return roots;
        }

        // "Root/Child/Grandchild".
        public static string PathOf(Transform t)
        {
            StringBuilder path = new StringBuilder(t.name);
            for (Transform p = t.parent; p != null; p = p.parent)
            {
                path.Insert(0, p.name + "/");
            }
            return path.ToString();
        }

        // ---- Animation and audio assets ----

        // Declares an Animator state (HasState finds it, Play enters it). The menu fades
        // "menufade_in" / "menufade_out" also call OnAnimationFinised when they end, as the game's
        // fade clips do through their animation event.
        public static void AddState(Animator animator, string stateName, float length = 1f)
        {
            animator.Declare(stateName, length);
            if (stateName == "menufade_in" || stateName == "menufade_out")
            {
                AddStateEvent(animator, stateName, length, "OnAnimationFinised");
            }
        }

        // An event on a declared state: when the state's time passes `time`, functionName is
        // called on the Animator's object.
        public static void AddStateEvent(Animator animator, string stateName, float time, string functionName)
        {
            animator.AddStateEvent(stateName, new AnimationEvent { time = time, functionName = functionName });
        }

        public static AudioClip Clip(string name, float length)
        {
            return new AudioClip(name, length);
        }

        // The snapshot the mixer last transitioned to (null before any).
        public static AudioMixerSnapshot CurrentSnapshot(AudioMixer mixer)
        {
            return mixer.current;
        }
    }
}
