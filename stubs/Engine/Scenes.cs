// Stand-in for the Unity engine's SceneManager, Scene and AsyncOperation (scenes are functions the
// host registers, loaded at the end of a frame), Resources (assets the host registers by path)
// and PlayerPrefs (kept in a file in the host's save folder).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly string sceneName;
        private readonly int index;

        internal Scene(string name, int buildIndex)
        {
            sceneName = name;
            index = buildIndex;
        }

        public string name
        {
            get { return sceneName; }
        }

        public int buildIndex
        {
            get { return index; }
        }
    }

    public static class SceneManager
    {
        private sealed class Entry
        {
            internal string name;
            internal int buildIndex;
            internal Action build;
        }

        private static readonly List<Entry> registered = new List<Entry>();
        /// <summary>
        /// Until the host loads a scene, GetActiveScene gives an empty name and build index -1. In
        /// Unity, a running game always has a loaded active scene.
        /// </summary>
        private static Scene active = new Scene("", -1);
        private static Entry pending;
        private static AsyncOperation pendingOperation;

        public static Scene GetActiveScene()
        {
            return active;
        }

        // Takes effect at the end of the frame.
        public static void LoadScene(string sceneName)
        {
            Request(Find(sceneName, -1), null);
        }

        // Progress reaches 0.9 at the end of the frame; the scene is activated at the end of a
        // later frame once allowSceneActivation is true, and then isDone is true.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Entry entry = Find(sceneName, -1);
            return entry == null ? null : Request(entry, new AsyncOperation());
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            Entry entry = Find(null, sceneBuildIndex);
            return entry == null ? null : Request(entry, new AsyncOperation());
        }

        private static Entry Find(string name, int buildIndex)
        {
            foreach (Entry e in registered)
            {
                if (name != null ? e.name == name : e.buildIndex == buildIndex)
                {
                    return e;
                }
            }
            Debug.LogError("Scene '" + (name ?? buildIndex.ToString()) + "' couldn't be loaded because it has not been registered.");
            return null;
        }

        private static AsyncOperation Request(Entry entry, AsyncOperation operation)
        {
            if (entry != null)
            {
                pending = entry;
                pendingOperation = operation;
            }
            return operation;
        }

        internal static void Register(string name, int buildIndex, Action build)
        {
            registered.RemoveAll(e => e.name == name || e.buildIndex == buildIndex);
            registered.Add(new Entry { name = name, buildIndex = buildIndex, build = build });
        }

        internal static void Clear()
        {
            registered.Clear();
            active = new Scene("", -1);
            pending = null;
            pendingOperation = null;
        }

        internal static void LoadNow(int buildIndex)
        {
            Entry entry = Find(null, buildIndex);
            if (entry != null)
            {
                Load(entry);
            }
        }

        // Run by the frame after the end-of-frame destroys.
        internal static void EndOfFrame()
        {
            if (pending == null)
            {
                return;
            }
            AsyncOperation operation = pendingOperation;
            if (operation != null)
            {
                if (operation.progress < 0.9f)
                {
                    operation.progress = 0.9f;
                    return;
                }
                if (!operation.allowSceneActivation)
                {
                    return;
                }
            }
            Entry entry = pending;
            pending = null;
            pendingOperation = null;
            Load(entry);
            if (operation != null)
            {
                operation.progress = 1f;
                operation.isDone = true;
            }
        }

        // Destroys the old scene (DontDestroyOnLoad objects stay), builds the new one with messages
        // held so the host can set fields, then wakes what is active.
        private static void Load(Entry entry)
        {
            Runtime.UnloadScene();
            active = new Scene(entry.name, entry.buildIndex);
            Runtime.Suspend++;
            try
            {
                entry.build();
            }
            finally
            {
                Runtime.Suspend--;
            }
            Runtime.WakeAll();
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool allowSceneActivation = true;

        public float progress { get; internal set; }

        public bool isDone { get; internal set; }

        internal AsyncOperation()
        {
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            Object asset;
            return registry.TryGetValue(path, out asset) && asset ? asset : null;
        }
    }

    // Values live in memory; Save (and quitting) writes them to PlayerPrefs.json in the save folder,
    // and EngineHost.Reset reads them back from there.
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private static string file;

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value ?? "";
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static void DeleteAll()
        {
            values.Clear();
        }

        // Each entry is saved as [type, value] so ints, floats and strings read back as they were.
        public static void Save()
        {
            // Save writes nothing until LoadFrom has set the save folder, whereas Unity's
            // PlayerPrefs.Save always writes the values to disk.
            if (file == null)
            {
                return;
            }
            Dictionary<string, string[]> data = new Dictionary<string, string[]>();
            foreach (KeyValuePair<string, object> pair in values)
            {
                switch (pair.Value)
                {
                    case int i:
                        data[pair.Key] = new[] { "int", i.ToString(CultureInfo.InvariantCulture) };
                        break;
                    case float f:
                        data[pair.Key] = new[] { "float", f.ToString("R", CultureInfo.InvariantCulture) };
                        break;
                    default:
                        data[pair.Key] = new[] { "string", (string)pair.Value };
                        break;
                }
            }
            File.WriteAllText(file, JsonSerializer.Serialize(data, new JsonSerializerOptions { WriteIndented = true }));
        }

        internal static void LoadFrom(string folder)
        {
            values.Clear();
            Directory.CreateDirectory(folder);
            file = Path.Combine(folder, "PlayerPrefs.json");
            if (!File.Exists(file))
            {
                return;
            }
            Dictionary<string, string[]> data = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file));
            foreach (KeyValuePair<string, string[]> pair in data)
            {
                string kind = pair.Value[0];
                string text = pair.Value[1];
                if (kind == "int")
                {
                    values[pair.Key] = int.Parse(text, CultureInfo.InvariantCulture);
                }
                else if (kind == "float")
                {
                    values[pair.Key] = float.Parse(text, CultureInfo.InvariantCulture);
                }
                else
                {
                    values[pair.Key] = text;
                }
            }
        }
    }
}
