// The resources that GameSettings and the other managers load by path, as their prefab files
// hold them, and the Loading scene (build index 1).
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using BillingStandIn;
using StandIn;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public static class CoreContent
{
    public const string LoadingScene = "Loading";

    /// <summary>The game's audio mixer with its groups, as the mixer asset holds it.</summary>
    public static AudioMixer Mixer;
    /// <summary>
    /// Keyed by group name. SoundGroups looks up each entry's "mixerGroup" string here, so any name
    /// other than Music, Sound or Driver throws KeyNotFoundException.
    /// </summary>
    private static Dictionary<string, AudioMixerGroup> mixerGroups;

    public static void Register()
    {
        // Mixer and its groups are set before any resource is registered, because the prefab
        // builders below and LevelContent's buses read them. A second call replaces both with new
        // objects.
        Mixer = new AudioMixer("GameMixer");
        mixerGroups = new[] { "Music", "Sound", "Driver" }.ToDictionary(name => name, name => new AudioMixerGroup(Mixer, name));

        EngineHost.RegisterResource("GameSettings", EngineHost.Prefab(() =>
        {
            GameObject go = new GameObject("GameSettings");
            GameSettings settings = go.AddComponent<GameSettings>();
            // Fill sets fields by the JSON keys. Mixer is not in the data, so it is assigned
            // afterwards.
            Build.Fill(settings, Build.Data("GameSettings.json"));
            settings.Mixer = Mixer;
            // Kept across scenes with the settings, so a pause or quit in a run schedules the
            // reminders too.
            go.AddComponent<LocalNotification>();
            return go;
        }));

        EngineHost.RegisterResource("rtBusDriver", EngineHost.Prefab(() =>
        {
            GameObject go = new GameObject("rtBusDriver");
            go.AddComponent<Animator>();
            go.AddComponent<BusDriver3D>();
            return go;
        }));

        EngineHost.RegisterResource("SoundManager", EngineHost.Prefab(() =>
        {
            GameObject go = new GameObject("SoundManager");
            // SoundGroups runs inside the builder, so each build of this prefab reads
            // SoundGroups.json again and makes new placeholder clips.
            Build.Add<SoundManager>(go, ("mixer", Mixer), ("snapshotDefault", new AudioMixerSnapshot(Mixer, "Default")), ("SoundGroupsList", SoundGroups()));
            Build.Add<MusicManager>(go, ("mixerGroup", mixerGroups["Music"]));
            return go;
        }));

        EngineHost.RegisterResource("Advertisement", EngineHost.Prefab(() =>
        {
            GameObject go = new GameObject("Advertisement");
            go.AddComponent<IronsourceManager>();
            return go;
        }));

        EngineHost.RegisterResource("IAB_Manager", EngineHost.Prefab(() =>
        {
            GameObject go = new GameObject("IAB_Manager");
            go.AddComponent<IABManager>();
            return go;
        }));
        RegisterProducts();

        EngineHost.RegisterResource("Driver", EngineHost.Prefab(() =>
        {
            GameObject go = new GameObject("Driver");
            go.AddComponent<Driver>();
            return go;
        }));

        // The builder runs when the scene is loaded, not here.
        EngineHost.RegisterScene(LoadingScene, 1, BuildLoadingScene);
    }

    /// <summary>The store's catalogue: every bus's and map's purchase id with its price.</summary>
    private static void RegisterProducts()
    {
        // Reads the same file the GameSettings prefab is filled from, so the product ids match the
        // settings' buses and scenes. Every bus is priced 0.99 USD and every scene 1.99 USD.
        JsonElement data = Build.Data("GameSettings.json");
        foreach ((string list, string price) in new[] { ("buses", "0.99 USD"), ("scenes", "1.99 USD") })
        {
            foreach (JsonElement item in data.GetProperty(list).EnumerateArray())
            {
                string id = item.GetProperty("unlockPurchaseID").GetString();
                // An item with an empty id adds no product. An item without an unlockPurchaseID
                // property throws.
                if (id != "")
                {
                    Store.AddProduct(id, price);
                }
            }
        }
    }

    /// <summary>The sound groups of src/Data/SoundGroups.json, each clip a named placeholder.</summary>
    private static SoundGroup[] SoundGroups()
    {
        List<SoundGroup> groups = new List<SoundGroup>();
        foreach (JsonElement item in Build.Data("SoundGroups.json").EnumerateArray())
        {
            // Every listed property must be present, or GetProperty throws. Each clip entry
            // becomes a named placeholder with its given length.
            groups.Add(new SoundGroup
            {
                name = item.GetProperty("name").GetString(),
                clips = item.GetProperty("clips").EnumerateArray().Select(c => EngineHost.Clip(c.GetProperty("name").GetString(), c.GetProperty("length").GetSingle())).ToArray(),
                mixerGroup = mixerGroups[item.GetProperty("mixerGroup").GetString()],
                pitch = Range(item.GetProperty("pitch")),
                vol = Range(item.GetProperty("vol")),
            });
        }
        return groups.ToArray();
    }

    /// <summary>
    /// Takes the first two entries of a JSON array as x and y. For example, [0.9, 1.1] gives (0.9,
    /// 1.1). Extra entries are ignored, and fewer than two throw.
    /// </summary>
    private static Vector2 Range(JsonElement pair)
    {
        return new Vector2(pair[0].GetSingle(), pair[1].GetSingle());
    }

    private static void BuildLoadingScene()
    {
        GameObject camera = Build.Obj("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();

        // Given no parent, so the canvas is a root object of the scene.
        GameObject canvas = Build.UI("Canvas", null);
        canvas.AddComponent<Canvas>();
        Text loadingText = Build.Label(canvas.transform, "LoadingText", "Loading...");
        Animator blinking = loadingText.gameObject.AddComponent<Animator>();
        GameObject itemTutorial = Build.UI("ItemTutorial", canvas.transform);
        Build.Label(itemTutorial.transform, "Text", "Pick up magnets, shields and doublers on the road!");
        // Kept outside the canvas as its own root object.
        GameObject loading = Build.Obj("Loading");
        Loading loader = loading.AddComponent<Loading>();
        // The loader is added first so that its SetActiveScene can be wired to the tap button as a
        // persistent listener.
        Button tap = Build.Button(canvas.transform, "TapToContinue", "", loader.SetActiveScene);
        // Fields are matched by name on Loading or its bases. A misspelt name throws
        // MissingFieldException.
        Build.Set(loader, ("itemTutorial", itemTutorial), ("loadingText", loadingText), ("Canvas", canvas), ("setActiveSceneButton", tap), ("blinking", blinking));
    }
}
