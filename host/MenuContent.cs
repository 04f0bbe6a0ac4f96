// The Menu scene (build index 0) and the resources only the menus load: the menu model of each bus
// and the preview of each map (by the paths in GameSettings.json), and the prefabs the menus
// instantiate (the garage and map carousels, the lunchboxes, the gift box).
using System.Collections.Generic;
using System.Text.Json;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

public static class MenuContent
{
    public const string MenuScene = "Menu";

    // The layer the off-screen preview cameras draw; the menus move every preview model onto it.
    private const int PreviewLayer = 12;

    private static RenderTexture garageTexture;
    private static RenderTexture mapsTexture;
    private static Garage garagePrefab;
    private static Maps mapsPrefab;
    private static GameObject lunchboxesPrefab;
    private static GameObject giftBoxPrefab;

    public static void Register()
    {
        JsonElement data = Build.Data("GameSettings.json");
        foreach (JsonElement bus in data.GetProperty("buses").EnumerateArray())
        {
            string path = bus.GetProperty("menuPrefab").GetString();
            EngineHost.RegisterResource(path, EngineHost.Prefab(() => Model(path, bus.GetProperty("vehicleName").GetString())));
        }
        foreach (JsonElement map in data.GetProperty("scenes").EnumerateArray())
        {
            string path = map.GetProperty("menuPrefab").GetString();
            EngineHost.RegisterResource(path, EngineHost.Prefab(() =>
            {
                // The menus put the selected bus on the preview's "spot".
                GameObject preview = Model(path, map.GetProperty("mapName").GetString());
                Build.Obj("spot", preview.transform);
                return preview;
            }));
        }

        garageTexture = new RenderTexture(512, 512, 16);
        mapsTexture = new RenderTexture(512, 512, 16);
        garagePrefab = Carousel<Garage>("Garage", 5f, garageTexture);
        mapsPrefab = Carousel<Maps>("Maps", 10f, mapsTexture);

        lunchboxesPrefab = EngineHost.Prefab(() =>
        {
            GameObject boxes = Build.Obj("Lunchboxes");
            boxes.AddComponent<Animator>();
            foreach (string box in new[] { "RedBox", "YellowBox", "BlueBox" })
            {
                Model(box, "", boxes.transform);
            }
            // Hidden until the chosen box has opened; BusUnlocker puts the won bus in it.
            Build.Obj("bus", boxes.transform).SetActive(false);
            boxes.AddComponent<LunchboxOpening>();
            return boxes;
        });

        giftBoxPrefab = EngineHost.Prefab(() =>
        {
            GameObject box = Build.Obj("GiftBox");
            box.AddComponent<Animator>();
            // Shown when the gift pops; showing it credits the coins (countUpGiftCoin).
            GameObject coins = Build.Obj("Coins", box.transform);
            coins.SetActive(false);
            EngineHost.AddState(coins.AddComponent<Animator>(), "GiftBox_Coin_FlewUp_End", 1f);
            coins.AddComponent<countUpGiftCoin>();
            box.AddComponent<RandomIdleInt>();
            return box;
        });

        EngineHost.RegisterScene(MenuScene, 0, BuildMenuScene);
    }

    /// <summary>
    /// A placeholder model named after the last part of its path: a renderer with one material
    /// (which the menus tint), and a label saying what it shows.
    /// </summary>
    private static GameObject Model(string path, string label, Transform parent = null)
    {
        GameObject model = Build.Obj(path.Substring(path.LastIndexOf('/') + 1), parent);
        model.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Bend/Diffuse"));
        if (label != "")
        {
            Build.Label(model.transform, "Label", label);
        }
        return model;
    }

    /// <summary>A Garage or Maps prefab: the items' root and the camera drawing them into the texture.</summary>
    private static T Carousel<T>(string name, float itemDistances, RenderTexture texture) where T : Component
    {
        GameObject prefab = EngineHost.Prefab(() =>
        {
            GameObject go = Build.Obj(name);
            go.layer = PreviewLayer;
            Transform items = Build.Obj("ItemsRoot", go.transform).transform;
            Camera camera = Build.Obj("RenderCamera", go.transform).AddComponent<Camera>();
            camera.targetTexture = texture;
            Build.Add<T>(go, ("ItemsRoot", items), ("RenderTargetCamera", camera), ("itemDistances", itemDistances));
            return go;
        });
        return prefab.GetComponent<T>();
    }

    private static void BuildMenuScene()
    {
        GameObject camera = Build.Obj("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        Build.Obj("UserAnalytics").AddComponent<UserAnalytics>();

        GameObject canvas = Build.UI("Canvas", null);
        canvas.AddComponent<Canvas>();
        MenuController controller = canvas.AddComponent<MenuController>();
        Transform root = canvas.transform;

        // Every menu first, so that each can be wired to the others.
        MenuMain main = Build.Menu<MenuMain>(root, "MenuMain");
        MenuVehicleSelection garage = Build.Menu<MenuVehicleSelection>(root, "Garage");
        MenuMapSelection maps = Build.Menu<MenuMapSelection>(root, "Maps");
        BusUnlocker lunchbox = Build.Menu<BusUnlocker>(root, "Lunchbox");
        BusGiver vehicleUnlocked = Build.Menu<BusGiver>(root, "VehicleUnlocked");
        SceneUnlocker mapUnlocked = Build.Menu<SceneUnlocker>(root, "MapUnlocked");
        Fame levelUp = Build.Menu<Fame>(root, "LevelUp");
        Giftmenu gift = Build.Menu<Giftmenu>(root, "Gift");
        Options options = Build.Menu<Options>(root, "Options");
        Credits credits = Build.Menu<Credits>(root, "Credits");
        Quit quit = Build.Menu<Quit>(root, "Quit");
        Notification notification = Build.Menu<Notification>(root, "Notification");
        Wait_popup waitPopup = Build.Menu<Wait_popup>(root, "WaitPopup");
        Wait_popup restoreWaitPopup = Build.Menu<Wait_popup>(root, "RestoreWaitPopup");
        controller.m_StartMenu = main;

        BuildGarage(garage);
        BuildMaps(maps);
        BuildLunchbox(lunchbox);
        BuildUnlocked(vehicleUnlocked);
        BuildUnlocked(mapUnlocked);
        BuildLevelUp(levelUp);
        BuildGift(gift);
        Button restorePurchases = BuildOptions(options, main);
        BuildCredits(credits);
        BuildQuit(quit);
        BuildNotification(notification);
        BuildWaitPopup(waitPopup, restorePurchases);
        BuildWaitPopup(restoreWaitPopup, restorePurchases);

        Transform m = main.transform;
        Text coins = Build.Label(m, "Coins", "0");
        Text level = Build.Label(m, "Level", "1");
        Text fame = Build.Label(m, "Fame", "0/100");
        Image fameBar = Build.UI("FameBar", m).AddComponent<Image>();
        fameBar.type = Image.Type.Filled;
        RawImage preview = RenderView(main, "Preview", 10f, 20f);
        Build.Button(m, "Play", "PLAY", main.OnLoadLevel);
        Button garageButton = Build.Button(m, "Garage", "GARAGE", () => main.OnSwitchMenu(garage));
        Button mapsButton = Build.Button(m, "Maps", "MAPS", () => main.OnSwitchMenu(maps));
        Button random = Build.Button(m, "Random", "RANDOM", main.RandomGenerator);
        Button giftButton = Build.Button(m, "Gift", "", main.OpenGiftMenu);
        Button lunchboxButton = Build.Button(m, "Lunchbox", "LUNCHBOX", () => main.OnSwitchMenu(lunchbox));
        Build.Button(m, "Options", "OPTIONS", () => main.OnSwitchMenu(options));
        Build.Button(m, "Credits", "CREDITS", () => main.OnSwitchMenu(credits));
        Button leaderboard = Build.Button(m, "Leaderboard", "LEADERBOARD", main.ShowLeaderboard);
        Button achievements = Build.Button(m, "Achievements", "ACHIEVEMENTS", main.ShowAchievements);
        Button moreGames = Build.Button(m, "MoreGames", "MORE GAMES", main.OnMoreGames);
        Build.Button(m, "CloudSave", "SAVE TO CLOUD", main.SaveToCloud);
        Build.Button(m, "CloudLoad", "LOAD FROM CLOUD", main.LoadFromCloud);
        // The menu tutorial's steps, shown by MenuMain (which hides the real button meanwhile).
        GameObject giftStep = Tutorial(m, "TutorialGift", "Open your free gift!");
        Build.Button(giftStep.transform, "Gift", "OPEN", main.OpenGiftMenu);
        GameObject lunchboxStep = Tutorial(m, "TutorialLunchbox", "Spend your coins on a lunchbox!");
        Build.Button(lunchboxStep.transform, "Lunchbox", "LUNCHBOX", () => main.OnSwitchMenu(lunchbox));
        // The debug buttons, shown only in a debug build.
        GameObject debug = Build.UI("Debug", m);
        Build.Button(debug.transform, "Reset", "RESET", main.Reset);
        Button unlockAll = Build.Button(debug.transform, "UnlockAll", "UNLOCK ALL", main.UnlockAll);
        Button freeTestCoins = Build.Button(debug.transform, "FreeTestCoins", "+5000 COINS", main.FreeTestCoin);
        Build.Button(debug.transform, "GodMode", "GOD MODE", main.DebugGodModeChanger);
        Build.Set(main,
            ("btnVehicle", garageButton), ("btnMap", mapsButton), ("selectionPanel", preview), ("Angle", 30f), ("deltaAngle", 10f), ("moveAngleSpeed", 1f), ("CoinText", coins),
            ("notification", notification), ("mGiftMenu", gift), ("quitPopup", quit),
            ("TutorialParts", new List<GameObject> { giftStep, lunchboxStep }),
            ("waitPopup", waitPopup), ("restoreWaitPopup", restoreWaitPopup),
            ("busUnlocker", lunchboxButton), ("freeGiftButton", giftButton),
            ("MapUnlocker", mapUnlocked), ("VehicleUnlocked", vehicleUnlocked), ("LevelUp", levelUp),
            ("randomButton", random.gameObject), ("reset", debug), ("unloclall", unlockAll.gameObject), ("freeTestCoin", freeTestCoins.gameObject),
            ("freeCoinText", LabelOf(giftButton)),
            ("GiftButtonAnimator", giftButton.gameObject.AddComponent<Animator>()), ("BoxButtonAnimator", lunchboxButton.gameObject.AddComponent<Animator>()),
            ("moreGamesButton", moreGames), ("achiButton", achievements), ("leaderBoardButton", leaderboard),
            ("FamePointText", fame), ("FamePointIndicator", fameBar), ("Famelevel", level));
    }

    private static void BuildGarage(MenuVehicleSelection garage)
    {
        Transform g = garage.transform;
        Build.UI("View", g).AddComponent<RawImage>().texture = garageTexture;
        // The game sets the select button's action (SELECT or BUY) itself.
        Button select = Build.Button(g, "Select", "SELECT");
        Build.Set(garage, ("garagePrefab", garagePrefab),
            ("vehicleName", Build.Label(g, "Name")), ("vehicleDesc", Build.Label(g, "Description")),
            ("passengers", Build.Label(g, "Passengers")), ("vehiclePrize", Build.Label(g, "Unlock")), ("selectBtn", select));
        Back(garage);
    }

    private static void BuildMaps(MenuMapSelection maps)
    {
        Transform m = maps.transform;
        Build.UI("View", m).AddComponent<RawImage>().texture = mapsTexture;
        // The game sets the select button's action (SELECT or BUY) itself.
        Button select = Build.Button(m, "Select", "SELECT");
        Build.Set(maps, ("mapsPrefab", mapsPrefab),
            ("mapName", Build.Label(m, "Name")), ("mapDesc", Build.Label(m, "Description")),
            ("mapPuzzleText", Build.Label(m, "Puzzle")), ("mapPrice", Build.Label(m, "Price")), ("selectBtn", select));
        Back(maps);
    }

    private static void BuildLunchbox(BusUnlocker lunchbox)
    {
        Transform l = lunchbox.transform;
        RenderView(lunchbox, "View", 10f, 0f);
        int price = Build.Data("GameSettings.json").GetProperty("unlockCoinCount").GetInt32();
        Animator priceTag = Build.Label(l, "PriceTag", "A LUNCHBOX COSTS " + price + " COINS").gameObject.AddComponent<Animator>();
        GameObject choose = Build.Label(l, "Choose", "Pick a lunchbox!").gameObject;
        GameObject boxes = Build.UI("Boxes", l);
        for (int i = 1; i <= 3; i++)
        {
            int index = i;
            Build.Button(boxes.transform, "Box" + i, "BOX " + i, () => lunchbox.SelectBox(index));
        }
        // Shown once the chosen box has opened.
        GameObject infos = Build.UI("Info", l);
        infos.SetActive(false);
        Text name = Build.Label(infos.transform, "Name");
        Text description = Build.Label(infos.transform, "Description");
        GameObject isNew = Build.Label(infos.transform, "New", "NEW!").gameObject;
        Button select = Build.Button(l, "Select", "SELECT", lunchbox.OnSelect);
        select.gameObject.SetActive(false);
        Button back = Build.Button(l, "Back", "BACK", lunchbox.OnBack);
        back.gameObject.SetActive(false);
        Build.Set(lunchbox, ("back", back.gameObject), ("select", select.gameObject), ("infos", infos), ("New", isNew),
            ("Name", name), ("Description", description), ("cimkeAnimator", priceTag), ("boxesPre", lunchboxesPrefab),
            ("selectDescript", choose), ("Buttons", boxes), ("CoinText", Build.Label(l, "Coins")));
    }

    /// <summary>BusGiver or SceneUnlocker: the unlocked bus or map turning on its preview, with its texts.</summary>
    private static void BuildUnlocked(CMenu menu)
    {
        RenderView(menu, "View", 10f, 20f);
        Build.Set(menu, ("Name", Build.Label(menu.transform, "Name")), ("Description", Build.Label(menu.transform, "Description")),
            ("Angle", 30f), ("deltaAngle", 10f), ("moveAngleSpeed", 1f));
        Back(menu);
    }

    private static void BuildLevelUp(Fame levelUp)
    {
        Transform l = levelUp.transform;
        Build.Label(l, "Title", "LEVEL UP!");
        Build.Set(levelUp, ("level", Build.Label(l, "Level")),
            ("magnetText", Build.Label(l, "Magnet")), ("shieldText", Build.Label(l, "Shield")), ("doublerText", Build.Label(l, "Doubler")),
            // The level's pickup prefabs (LevelContent builds them, in the order MapGenerator reads).
            ("magnet", LevelContent.PickupPrefabs[1]), ("shield", LevelContent.PickupPrefabs[4]), ("dubler", LevelContent.PickupPrefabs[2]));
        // A popup over the main menu, so its button closes it as a popup.
        Build.Button(l, "Back", "OK", levelUp.OnPopupBack);
    }

    private static void BuildGift(Giftmenu gift)
    {
        Transform g = gift.transform;
        RenderView(gift, "View", 10f, 0f);
        // The game sets these buttons' actions itself: open the gift, then end the coins' flight.
        Button box = Build.Button(g, "Box", "TAP THE GIFT");
        Button open = Build.Button(g, "Open", "OPEN");
        // The gift's coins, shown a moment after it opened.
        GameObject reward = Build.UI("Reward", g);
        Text coins = Build.Label(reward.transform, "Coins");
        Button collect = Build.Button(reward.transform, "Collect", "COLLECT");
        Build.Set(gift, ("boxPre", giftBoxPrefab), ("nextGift", Build.Label(g, "NextGift")), ("priceText", coins), ("priceTextParent", reward),
            ("button", open), ("GetButton", collect), ("giftAnimButton", box), ("buttonText", LabelOf(open)));
        Back(gift);
    }

    /// <summary>The options menu; returns its restore-purchases button, which the wait popups disable.</summary>
    private static Button BuildOptions(Options options, MenuMain main)
    {
        Transform o = options.transform;
        Switch(o, "Music", "MUSIC", "music");
        Switch(o, "Sound", "SOUND", "sound");
        Switch(o, "Notification", "NOTIFICATIONS", "notification");
        Button login = Build.Button(o, "Login", "Login", options.Loging);
        GameObject gameCenterLogo = Build.UI("GameCenterLogo", login.transform);
        gameCenterLogo.AddComponent<Image>();
        GameObject gameServicesLogo = Build.UI("GameServicesLogo", login.transform);
        gameServicesLogo.AddComponent<Image>();
        Button restore = Build.Button(o, "RestorePurchases", "RESTORE PURCHASES", main.RestorePurchases);
        Build.Set(options, ("logInOut", LabelOf(login)), ("gameCenterLogo", gameCenterLogo), ("gameServicesLogo", gameServicesLogo),
            ("restorePurchases", restore.gameObject), ("buttonLogOut", login.gameObject),
            ("savetotext", Build.Label(o, "LastSave")), ("loadfromtext", Build.Label(o, "LastLoad")));
        Back(options);
        return restore;
    }

    private static void BuildCredits(Credits credits)
    {
        GameObject scroll = Build.UI("Scroll", credits.transform);
        credits.scrollable = scroll.AddComponent<ScrollRect>();
        Build.Label(scroll.transform, "Text", "SCHOOL BUS DRIVER - a game by the team - thanks for playing!");
        Back(credits);
    }

    private static void BuildQuit(Quit quit)
    {
        Build.Label(quit.transform, "Question", "Do you really want to quit?");
        Build.Button(quit.transform, "Yes", "YES", () => quit.ExitGame("Yes"));
        Build.Button(quit.transform, "No", "NO", () => quit.ExitGame("No"));
    }

    private static void BuildNotification(Notification notification)
    {
        Build.Label(notification.transform, "Question", "Shall we tell you when your next gift is ready?");
        Build.Button(notification.transform, "Yes", "YES", () => notification.SetNotification(true));
        Build.Button(notification.transform, "No", "NO", () => notification.SetNotification(false));
    }

    private static void BuildWaitPopup(Wait_popup popup, Button restorePurchases)
    {
        popup.error_text = Build.Label(popup.transform, "Message", "Please Wait!");
        popup.button = Build.Button(popup.transform, "OK", "OK", popup.OkButton).gameObject;
        popup.restorePurchase = restorePurchases;
    }

    /// <summary>The fields of a menu's off-screen preview rig, and the image showing its texture.</summary>
    private static RawImage RenderView(CMenu menu, string name, float cameraDistance, float viewingAngle)
    {
        RenderTexture texture = new RenderTexture(512, 512, 16);
        Build.Set(menu, ("renderedLayer", PreviewLayer), ("targetTexture", texture), ("cameraDistance", cameraDistance), ("viewingAngle", viewingAngle));
        RawImage view = Build.UI(name, menu.transform).AddComponent<RawImage>();
        view.texture = texture;
        return view;
    }

    /// <summary>A switch kept in the pref of that id: a tap flips it, its "On" or "Off" child shows the state.</summary>
    private static void Switch(Transform parent, string name, string label, string prefId)
    {
        Button button = Build.Button(parent, name, label);
        Switcher switcher = button.gameObject.AddComponent<Switcher>();
        GameObject on = Build.Label(button.transform, "On", "ON").gameObject;
        GameObject off = Build.Label(button.transform, "Off", "OFF").gameObject;
        Build.Set(switcher, ("on", on), ("off", off), ("playerPrefId", prefId));
        EngineHost.AddPersistentListener(button.onClick, switcher.Switch);
    }

    /// <summary>
    /// An inactive menu tutorial step with its hint; it gets its own copy of the button the hint
    /// points at.
    /// </summary>
    private static GameObject Tutorial(Transform parent, string name, string hint)
    {
        GameObject step = Build.UI(name, parent);
        Build.Label(step.transform, "Hint", hint);
        step.SetActive(false);
        return step;
    }

    /// <summary>The "Text" child that Build.Button gives a button.</summary>
    private static Text LabelOf(Button button)
    {
        return button.transform.Find("Text").GetComponent<Text>();
    }

    private static void Back(CMenu menu)
    {
        Build.Button(menu.transform, "Back", "BACK", menu.OnBack);
    }
}

/// <summary>
/// On the lunchboxes prefab, in place of its Animator controller's open states: in the engine,
/// setting "red", "yellow" or "blue" goes to that box's opening clip, which shows the "bus" child
/// at its end (BusUnlocker then shows the won bus). The stand-in's Animator keeps parameters but
/// has no transitions or curves, so this does their part.
/// </summary>
public class LunchboxOpening : MonoBehaviour
{
    [SerializeField]
    private float openingLength = 1.5f;
    private Animator animator;
    private GameObject bus;
    private float time;

    void Awake()
    {
        animator = GetComponent<Animator>();
        bus = transform.Find("bus").gameObject;
    }

    void Update()
    {
        if (!bus.activeSelf && (animator.GetBool("red") || animator.GetBool("yellow") || animator.GetBool("blue")))
        {
            time += Time.deltaTime;
            if (time >= openingLength)
            {
                bus.SetActive(true);
            }
        }
    }
}
