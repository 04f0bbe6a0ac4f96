// Stand-in for the Unity engine's platform services: Time (driven by the host's frames), Input
// (keys and mouse buttons the host presses), Application, Screen, SystemInfo (facts the host sets
// through EngineHost; the platform is always Android) and Debug (printed through EngineHost.Log).
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public static class Time
    {
        // Kept in double so that long runs and WaitForSeconds comparisons stay exact enough.
        internal static double timeD;
        internal static double fixedTimeD;
        internal static float delta;
        internal static float unscaledDelta;

        // During FixedUpdate, time and deltaTime read as the fixed step's, as in the engine.
        internal static bool inFixedStep;

        private static float scale = 1f;

        public static float time
        {
            get { return (float)(inFixedStep ? fixedTimeD : timeD); }
        }

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : delta; }
        }

        public static float unscaledDeltaTime
        {
            get { return unscaledDelta; }
        }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        // 0 freezes scaled time, the fixed steps and WaitForSeconds.
        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0f ? 0f : value; }
        }

        public static int frameCount { get; private set; }

        internal static void BeginFrame(float length)
        {
            frameCount++;
            unscaledDelta = length;
            // The frame length is used as given, with no upper limit. Unity caps deltaTime at
            // Time.maximumDeltaTime, a third of a second by default. So here a long host frame
            // gives a larger step, and RunFrame then runs more fixed steps to catch up.
            delta = length * scale;
            timeD += delta;
        }

        internal static void Reset()
        {
            timeD = 0;
            fixedTimeD = 0;
            delta = 0f;
            unscaledDelta = 0f;
            inFixedStep = false;
            scale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325,
    }

    // Presses from the host count from the next frame: "down" in that frame only, "held" until
    // released, "up" in the frame after the release.
    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> released = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        private static readonly bool[] mouseHeld = new bool[3];
        private static readonly bool[] mousePressed = new bool[3];
        private static readonly bool[] mouseReleased = new bool[3];
        private static readonly bool[] mouseDown = new bool[3];
        private static readonly bool[] mouseUp = new bool[3];

        internal static Vector3 mousePos;

        public static bool multiTouchEnabled { get; set; } = true;

        public static Vector3 mousePosition
        {
            get { return mousePos; }
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return mouseHeld[button] || mouseDown[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return mouseDown[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return mouseUp[button];
        }

        internal static void PressKey(KeyCode key)
        {
            held.Add(key);
            pressed.Add(key);
        }

        internal static void ReleaseKey(KeyCode key)
        {
            if (held.Remove(key))
            {
                released.Add(key);
            }
        }

        /// <summary>
        /// A mouse press only touches the mouse arrays, so GetKeyDown(KeyCode.Mouse0) stays false
        /// here. Unity also reports mouse buttons through the Mouse0 to Mouse2 key codes.
        /// </summary>
        internal static void PressMouse(int button)
        {
            mouseHeld[button] = true;
            mousePressed[button] = true;
        }

        internal static void ReleaseMouse(int button)
        {
            if (mouseHeld[button])
            {
                mouseHeld[button] = false;
                mouseReleased[button] = true;
            }
        }

        internal static void BeginFrame()
        {
            down.UnionWith(pressed);
            up.UnionWith(released);
            pressed.Clear();
            released.Clear();
            for (int i = 0; i < 3; i++)
            {
                mouseDown[i] = mousePressed[i];
                mouseUp[i] = mouseReleased[i];
                mousePressed[i] = false;
                mouseReleased[i] = false;
            }
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            Array.Clear(mouseDown);
            Array.Clear(mouseUp);
        }

        internal static void Reset()
        {
            held.Clear();
            pressed.Clear();
            released.Clear();
            EndFrame();
            Array.Clear(mouseHeld);
            Array.Clear(mousePressed);
            Array.Clear(mouseReleased);
            mousePos = Vector3.zero;
            multiTouchEnabled = true;
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork,
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch,
        English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic,
        Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese,
        Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
    }

    public static class Application
    {
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static NetworkReachability internetReachability
        {
            get { return EngineHost.InternetReachability; }
        }

        public static SystemLanguage systemLanguage
        {
            get { return EngineHost.Language; }
        }

        public static int targetFrameRate { get; set; } = -1;

        // The host stops when it sees EngineHost.QuitRequested.
        public static void Quit()
        {
            EngineHost.QuitRequested = true;
        }
    }

    public static class Screen
    {
        public static int width
        {
            get { return EngineHost.ScreenWidth; }
        }

        public static int height
        {
            get { return EngineHost.ScreenHeight; }
        }
    }

    public static class SystemInfo
    {
        public static string graphicsDeviceName
        {
            get { return EngineHost.GraphicsDeviceName; }
        }

        public static string deviceModel
        {
            get { return EngineHost.DeviceModel; }
        }

        public static string operatingSystem
        {
            get { return EngineHost.OperatingSystem; }
        }
    }

    public static class Debug
    {
        public static bool isDebugBuild
        {
            get { return EngineHost.IsDebugBuild; }
        }

        public static void Log(object message)
        {
            EngineHost.Log(message == null ? "Null" : message.ToString());
        }

        /// <summary>
        /// Warnings and errors go to the same log as Log and are told apart only by this text
        /// prefix. Unity keeps the message text as given and marks its level with a log type
        /// instead.
        /// </summary>
        public static void LogWarning(object message)
        {
            EngineHost.Log("Warning: " + (message == null ? "Null" : message.ToString()));
        }

        public static void LogError(object message)
        {
            EngineHost.Log("Error: " + (message == null ? "Null" : message.ToString()));
        }
    }
}
