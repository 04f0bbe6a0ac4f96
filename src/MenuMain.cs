/*
 * Runs the main menu: it shows the selected map and vehicle in a 3D preview, keeps the coin,
 * fame-level, free-gift and online-service buttons up to date, and starts a game. Awake builds a
 * hidden rig once: a camera that draws a single layer into a RenderTexture, plus an empty tilted
 * holder. Each time the menu is enabled, CreateMapAndVehicle refills that holder from
 * GameSettings, and Update sways the map model back and forth. Update also polls GameSettings
 * every frame to open unlock, level-up and notification screens. OnLoadLevel records the starting
 * level and bumps the menu counter that these checks and the interstitial logic read.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Reads and writes shared state almost entirely through the GameSettings, IronsourceManager and
/// Gameservices singletons.
/// </summary>
public class MenuMain : CMenu 
{
    private CMenu[] allMenus;
    [SerializeField]
    private Button btnVehicle;
    [SerializeField]
    private Button btnMap;
    [SerializeField]
    private RawImage selectionPanel;
    [Header("RT Properties")]
    [Layer]
    [SerializeField]
    private int renderedLayer;
    [SerializeField]
    private RenderTexture targetTexture;
    [SerializeField]
    private float cameraDistance;
    [SerializeField]
    private float viewingAngle;
    [SerializeField]
    private float Angle;
    [SerializeField]
    private float deltaAngle;
    [SerializeField]
    private float moveAngleSpeed;
    [SerializeField]
    private Text CoinText;
    [SerializeField]
    private CMenu notification;
    [SerializeField]
    private CMenu mGiftMenu;
    [SerializeField]
    private CMenu quitPopup;
    [SerializeField]
    private List<GameObject> TutorialParts = new List<GameObject>();
    [SerializeField]
    private Wait_popup waitPopup;
    [SerializeField]
    private Wait_popup restoreWaitPopup;
    [SerializeField]
    private Button busUnlocker;
    [SerializeField]
    private Button freeGiftButton;
    [SerializeField]
    private CMenu MapUnlocker;
    [SerializeField]
    private CMenu VehicleUnlocked;
    [SerializeField]
    private CMenu LevelUp;
    [SerializeField]
    private GameObject randomButton;
    [Header("Debug")]
    [SerializeField]
    private GameObject reset;
    [SerializeField]
    private GameObject unloclall;
    [SerializeField]
    private GameObject freeTestCoin;
    [Header("Free Gift")]
    [SerializeField]
    private Text freeCoinText;
    /// <summary>
    /// Root of the preview rig; it is created in Awake and shown or hidden with this menu.
    /// </summary>
    private GameObject rtMain;
    /// <summary>
    /// Holds the instantiated map preview, with the vehicle as a child of it; it is emptied and
    /// refilled on every rebuild.
    /// </summary>
    private GameObject goItem;
    /// <summary>
    /// Map model that Update sways around the Y axis; it stays null until the first rebuild.
    /// </summary>
    private Transform rotatedSelection;
    /// <summary>
    /// Phase of the sway in radians, kept within 0 to 2π and reset to 0 on each enable.
    /// </summary>
    private float moveTime;
    private float timeCount;
    [SerializeField]
    private Animator GiftButtonAnimator;
    [SerializeField]
    private Animator BoxButtonAnimator;
    [Header("Internet buttons")]
    [SerializeField]
    private Button moreGamesButton;
    [SerializeField]
    private Button achiButton;
    [SerializeField]
    private Button leaderBoardButton;
    [Header("Level")]
    [SerializeField]
    private Text FamePointText;
    [SerializeField]
    private Image FamePointIndicator;
    [SerializeField]
    private Text Famelevel;
    /// <summary>
    /// Static, so the intro sound plays only once per app run, not on every return to the menu.
    /// </summary>
    private static bool firstRun = true;

    private GameObject ActualMapModel;
    private GameObject ActualVehicleModel;

    /// <summary>
    /// Sets the layer on the root and, recursively, on every descendant, because the preview
    /// camera's culling mask filters each renderer by its own layer.
    /// </summary>
    private void MoveToLayer(Transform root, int layer)
    {
        root.gameObject.layer = layer;
        foreach (Transform ch in root)
            MoveToLayer(ch, layer);
    }

    /// <summary>
    /// Builds the preview rig. The camera sits at z = -cameraDistance and looks along +z at the
    /// origin, where the holder is tilted by viewingAngle about X. With renderedLayer 8,
    /// cullingMask is 1 &lt;&lt; 8 = 256, so only objects on that layer reach targetTexture. The
    /// background alpha is 0, so the texture is transparent wherever no model is drawn.
    /// </summary>
    private void CreateSelection()
    {
        rtMain = new GameObject("RTMain");
        GameObject rtCamera = new GameObject("RTCamera");
        Camera cam = rtCamera.AddComponent<Camera>();
        rtCamera.transform.parent = rtMain.transform;
        cam.clearFlags = CameraClearFlags.SolidColor;
        cam.backgroundColor = new Color(0.925f, 0.956f, 0.764f, 0.0f);
        cam.targetTexture = targetTexture;
        cam.cullingMask = 1 << renderedLayer;
        rtCamera.transform.position = new Vector3(0, 0, -cameraDistance);
        // A Bend component is added to the camera with its Off flag set.
        Bend b = rtCamera.AddComponent<Bend>();
        b.Off = true;

        goItem = new GameObject("Selected Map and Vehicle");
        goItem.transform.parent = rtMain.transform;
        goItem.transform.rotation = Quaternion.AngleAxis(viewingAngle, Vector3.right);
    }

    /// <summary>
    /// Replaces the preview with the currently selected scene and bus. It does nothing until
    /// CreateSelection has run.
    /// </summary>
    private void CreateMapAndVehicle()
    {
        if (goItem == null)
            return;

        Transform parent = goItem.transform;
        // Destroy is deferred until the end of the frame, so childCount and the child indices stay
        // stable while this loop runs.
        for (int i = 0; i < parent.childCount; i++)
            Destroy(parent.GetChild(i).gameObject);

        int sceneIndex = GameSettings.Instance.SelectedScene;

        GameObject go = Instantiate(Resources.Load(GameSettings.Instance.Scenes[sceneIndex].Preview)) as GameObject;
        go.transform.parent = goItem.transform;
        go.transform.localPosition = Vector3.zero;
        // Starts at the base angle that the sway in Update swings around.
        go.transform.localRotation = Quaternion.AngleAxis(Angle, Vector3.up);
        rotatedSelection = go.transform;
        ActualMapModel = go;

        Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            // Renderer.materials returns per-renderer instances, so the shader values set here
            // affect only this preview copy.
            Material[] materials = renderers[i].materials;
            for (int mc = 0; mc < materials.Length; mc++)
            {
                // A random-map selection gets a different second vector from a normal one; this
                // presumably tints the preview so a random pick is visible.
                GameSettings.Instance.SetShaderVariables(materials[mc], Vector3.one, GameSettings.Instance.PlayWRandomMap ? new Vector3(0.2f, 0.0f, 0.7f) : Vector3.one, new Vector2(1f, -1f), Vector3.one);
            }
        }

        // The bus is added only when the map prefab has a child named "spot". Otherwise
        // ActualVehicleModel keeps its earlier value.
        Transform spot = go.transform.FindChild("spot");
        if (spot)
        {
            int busIndex = GameSettings.Instance.SelectedBus;
            GameObject bus = Instantiate(Resources.Load(GameSettings.Instance.Buses[busIndex].MenuPrefabPath)) as GameObject;
            ActualVehicleModel = bus;
            bus.transform.parent = spot;
            bus.transform.localScale = Vector3.one;
            bus.transform.localPosition = Vector3.zero;
            bus.transform.localRotation = Quaternion.identity;
            renderers = bus.GetComponentsInChildren<Renderer>();
            for (int i = 0; i < renderers.Length; i++)
            {
                Material[] materials = renderers[i].materials;
                for (int mc = 0; mc < materials.Length; mc++)
                {
                    GameSettings.Instance.SetShaderVariables(materials[mc], Vector3.one, GameSettings.Instance.PlayWRandomBus ? new Vector3(0.2f, 0.0f, 0.7f) : Vector3.one, new Vector2(1f, -1f), Vector3.one);
                }
            }
        }

        // Must run after both models are parented, or the RT camera's culling mask would hide
        // them.
        MoveToLayer(goItem.transform, renderedLayer);
    }

    protected override void Awake()
    {
        base.Awake();

        // GetInt falls back to 1 when the key is missing, so a fresh install with no games played
        // (Roulades < 1) skips the menu and goes straight into a level.
        if (PlayerPrefs.GetInt("FirstStart", 1) == 1 && GameSettings.Instance.Roulades < 1)
        {
            OnLoadLevel();
        }

        // Builds the rig after the possible level load call; rtMain must exist before OnEnable
        // does any of its work.
        CreateSelection();
    }

    void Start()
    {
        GameSettings.Instance.ResetShaderVariables();
        GameSettings.Instance.CoinText = CoinText;

        if (Gameservices.Instance != null)
        {
            Gameservices.Instance.Login(null);
        }

    }

    /// <summary>
    /// Waits one second so the music group starts after the menu has appeared, then clears the
    /// flag.
    /// </summary>
    private IEnumerator PlaySound()
    {
        yield return new WaitForSeconds(1f);
        SoundManager.Instance.PlaySoundGroup("DriftinSchoolBus", -1, -1f, false);
        firstRun = false;
    }

    private void OnEnable()
    {
        // Everything below depends on the rig built in Awake, so an enable that runs before that
        // rig exists is ignored.
        if (rtMain != null)
        {
            // Hides both tutorial hints first, so the switch below can show at most one of them.
            TutorialParts[0].SetActive(false);
            TutorialParts[1].SetActive(false);

            if (Gameservices.Instance != null && Application.internetReachability != NetworkReachability.NotReachable)
            {
                Gameservices.Instance.Login(null);
            }

            if (firstRun)
            {
                StartCoroutine(PlaySound());
            }

            GameSettings.Instance.coin = CoinText;

            GameSettings.Instance.levelText = Famelevel;
            GameSettings.Instance.levelPointText = FamePointText;
            GameSettings.Instance.levelPointIndicator = FamePointIndicator;

            // The random button appears only when there is more than one bus or more than one map
            // to pick from.
            if (GameSettings.Instance.unlockedBusNum > 1 || GameSettings.Instance.unlockedSceneNum > 1)
            {
                randomButton.SetActive(true);
            }
            else
            {
                randomButton.SetActive(false);
            }

            CoinText.text = GameSettings.Instance.Coins.ToString();
            Logger.Log(GameSettings.Instance.SelectedBus);

            CreateMapAndVehicle();
            moveTime = 0f;
            rtMain.SetActive(true);

            // From the second menu visit on an interstitial shows, but only after at least one game
            // has been played, and then the count is reset.
            if (IronsourceManager.Instance.MenuCount >= 2 && IronsourceManager.Instance.GameCount != 0)
            {
                IronsourceManager.Instance.ShowInterstitial("Every");
                IronsourceManager.Instance.MenuCount = 0;
            }
            // During the menu tutorial the FreeGift and BusUnlock steps each show one hint and
            // leave only the other button active. Any other state leaves the buttons as they were.
            if (GameSettings.Instance.menuTutorial == true)
            {
                switch (GameSettings.Instance.tutorialState)
                {
                    case TutorialStates.FreeGift:
                        TutorialParts[0].SetActive(true);
                        freeGiftButton.gameObject.SetActive(false);
                        busUnlocker.gameObject.SetActive(true);
                        break;
                    case TutorialStates.BusUnlock:
                        TutorialParts[1].SetActive(true);
                        freeGiftButton.gameObject.SetActive(true);
                        busUnlocker.gameObject.SetActive(false);
                        break;
                }
            }
            else if (GameSettings.Instance.ingameTutorial == true)
            {
                // An unfinished in-game tutorial resets the menu tutorial to None and flags a
                // state change, which lets the block below show both buttons.
                GameSettings.Instance.tutorialState = TutorialStates.None;
                GameSettings.Instance.newState = true;
            }
            if (GameSettings.Instance.tutorialState == TutorialStates.None)
            {
                freeGiftButton.gameObject.SetActive(true);
                busUnlocker.gameObject.SetActive(true);
            }



            Famelevel.text = GameSettings.Instance.Level.ToString();
            // levels[] holds cumulative fame thresholds, and progress is measured within the
            // current level's span. For example, with levels {100, 250} at Level 2 and Fame 180,
            // the text is "80/150" and the fill is 80/150 ≈ 0.53. Level 1 measures against
            // levels[0] alone, and Level 10 shows the raw fame with a full bar.
            if (GameSettings.Instance.Level != 1 && GameSettings.Instance.Level != 10)
            {
                FamePointText.text = ((int)GameSettings.Instance.Fame - GameSettings.Instance.levels[GameSettings.Instance.Level - 2]).ToString() + "/" + (GameSettings.Instance.levels[GameSettings.Instance.Level - 1] - GameSettings.Instance.levels[GameSettings.Instance.Level - 2]).ToString();
                FamePointIndicator.fillAmount = (float)((int)GameSettings.Instance.Fame - GameSettings.Instance.levels[GameSettings.Instance.Level - 2]) / (GameSettings.Instance.levels[GameSettings.Instance.Level - 1] - GameSettings.Instance.levels[GameSettings.Instance.Level - 2]);
            }
            else if (GameSettings.Instance.Level == 10)
            {
                FamePointText.text = GameSettings.Instance.Fame.ToString();
                FamePointIndicator.fillAmount = 1;
            }
            else
            {
                FamePointText.text = GameSettings.Instance.Fame.ToString() + "/" + GameSettings.Instance.levels[GameSettings.Instance.Level - 1].ToString();
                FamePointIndicator.fillAmount = (int)GameSettings.Instance.Fame / (float)GameSettings.Instance.levels[GameSettings.Instance.Level - 1];
            }
            // The debug reset, free-coin and unlock-all objects are visible only in development
            // builds.
            reset.SetActive(Debug.isDebugBuild);
            freeTestCoin.SetActive(Debug.isDebugBuild);
            unloclall.SetActive(Debug.isDebugBuild);
        }
    }

    /// <summary>
    /// Hands the wait popup to Cloudsave before saving so that it can show progress.
    /// </summary>
    public void SaveToCloud()
    {
        Cloudsave.Instance.waitPopup = waitPopup;
        Cloudsave.Instance.SaveToCloud();
    }

    public void LoadFromCloud()
    {
        Cloudsave.Instance.waitPopup = waitPopup;
        Cloudsave.Instance.LoadFromCloud();
    }

    /// <summary>
    /// Clears every PlayerPref, reloads the settings, and then redraws the timer, coins and fame
    /// bar with the same level arithmetic as OnEnable, but without a separate level-10 branch.
    /// </summary>
    public void Reset()
    {
        PlayerPrefs.DeleteAll();
        GameSettings.Instance.Load(false);
        GameSettings.Instance.DailiWordSetter();
        freeCoinText.text = GameSettings.Instance.FreeCoinTime.Hour.ToString("00") + ":" + GameSettings.Instance.FreeCoinTime.Minute.ToString("00") + ":" + GameSettings.Instance.FreeCoinTime.Second.ToString("00");
        CoinText.text = GameSettings.Instance.Coins.ToString();
        Famelevel.text = GameSettings.Instance.Level.ToString();
        if (GameSettings.Instance.Level != 1)
        {
            FamePointText.text = ((int)GameSettings.Instance.Fame - GameSettings.Instance.levels[GameSettings.Instance.Level - 2]).ToString() + "/" + (GameSettings.Instance.levels[GameSettings.Instance.Level - 1] - GameSettings.Instance.levels[GameSettings.Instance.Level - 2]).ToString();
            FamePointIndicator.fillAmount = (float)((int)GameSettings.Instance.Fame - GameSettings.Instance.levels[GameSettings.Instance.Level - 2]) / (GameSettings.Instance.levels[GameSettings.Instance.Level - 1] - GameSettings.Instance.levels[GameSettings.Instance.Level - 2]);
        }
        else
        {
            FamePointText.text = GameSettings.Instance.Fame.ToString() + "/" + GameSettings.Instance.levels[GameSettings.Instance.Level - 1].ToString();
            FamePointIndicator.fillAmount = (int)GameSettings.Instance.Fame / (float)GameSettings.Instance.levels[GameSettings.Instance.Level - 1];
        }
        CoinText.text = GameSettings.Instance.Coins.ToString();
    }

    public void UnlockAll()
    {
        GameSettings.Instance.UnlockAll();
    }

    private void OnDisable()
    {
        // Hides the preview rig with the menu; OnEnable shows it again.
        if (rtMain)
            rtMain.SetActive(false);
    }

    public void OnSwitchMenu(CMenu next)
    {
        MenuController.Instance.Show(next);
    }

    public void OnShowPopup(CMenu next)
    {
        MenuController.Instance.ShowPopup(next);
    }

    public void FreeTestCoin()
    {
        GameSettings.Instance.GiveFreeTestCoin();
        CoinText.text = GameSettings.Instance.Coins.ToString();
    }

    public void DebugGodModeChanger()
    {
        GameSettings.Instance.debugGoodmode = !GameSettings.Instance.debugGoodmode;
    }

    /// <summary>
    /// Picks a random unlocked bus and map. Each pick is a position in [0, unlockedBusNum) or [0,
    /// unlockedSceneNum) of the list of unlocked indices, since Random.Range with int bounds
    /// excludes the upper bound. A category with only one unlocked item keeps its current selection
    /// and its PlayWRandom flag.
    /// </summary>
    public void RandomGenerator()
    {
        List<int> unlockedBusIndices = new List<int>();
        for (int i = 0; i < GameSettings.Instance.Buses.Length; i++)
        {
            if (GameSettings.Instance.Buses[i].Unlocked)
                unlockedBusIndices.Add(i);

        }

        if (GameSettings.Instance.unlockedBusNum > 1)
        {
            GameSettings.Instance.SelectedBus = unlockedBusIndices[UnityEngine.Random.Range(0, GameSettings.Instance.unlockedBusNum)];
            GameSettings.Instance.PlayWRandomBus = true;
        }

        List<int> unlockedSceneIndices = new List<int>();
        for (int i = 0; i < GameSettings.Instance.Scenes.Length; i++)
        {
            if (GameSettings.Instance.Scenes[i].Unlocked)
                unlockedSceneIndices.Add(i);
        }

        if (GameSettings.Instance.unlockedSceneNum > 1)
        {
            GameSettings.Instance.SelectedScene = unlockedSceneIndices[UnityEngine.Random.Range(0, GameSettings.Instance.unlockedSceneNum)];
            GameSettings.Instance.PlayWRandomMap = true;
        }
        StartCoroutine(RandomLerpDown());
    }

    /// <summary>
    /// Fades the preview panel out in about 1/3 s (the step is deltaTime × 3), rebuilds the models
    /// while the panel is invisible, and then fades it back in.
    /// </summary>
    private IEnumerator RandomLerpDown()
    {
        float lerp = 0;
        while (lerp < 1)
        {
            Color mColor = selectionPanel.color;
            mColor.a = 1 - lerp;
            selectionPanel.color = mColor;
            lerp += Time.deltaTime * 3;
            yield return null;
        }
        CreateMapAndVehicle();
        StartCoroutine(RandomLerpUp());
    }

    /// <summary>
    /// Fades back in over about one second, one deltaTime step per frame.
    /// </summary>
    private IEnumerator RandomLerpUp()
    {
        float lerp = 0;
        while (lerp < 1)
        {
            Color mColor = selectionPanel.color;
            mColor.a = lerp;
            selectionPanel.color = mColor;
            lerp += Time.deltaTime;
            yield return null;
        }
    }

    /// <summary>
    /// Shows the leaderboards at once when signed in. Otherwise it logs in first and shows them
    /// only if the login succeeds.
    /// </summary>
    public void ShowLeaderboard()
    {
        if (Prime31.PlayGameServices.isSignedIn())
        {
            Prime31.PlayGameServices.showLeaderboards();
        }
        else
        {
            Gameservices.Instance.Login((bool success) =>
                {
                    if (success)
                    {
                        Prime31.PlayGameServices.showLeaderboards();
                    }
                });
        }
    }

    /// <summary>
    /// Same flow as ShowLeaderboard, for achievements.
    /// </summary>
    public void ShowAchievements()
    {
        if (Prime31.PlayGameServices.isSignedIn())
        {
            Prime31.PlayGameServices.showAchievements();
        }
        else
        {
            Gameservices.Instance.Login((bool success) =>
                {
                    if (success)
                    {
                        Prime31.PlayGameServices.showAchievements();
                    }
                });
        }
    }

    public void RestorePurchases()
    {
    }

    /// <summary>
    /// The first gift opens for free. After that, the gift menu opens only when a rewarded video
    /// finishes successfully, and that view is reported to analytics.
    /// </summary>
    public void OpenGiftMenu()
    {
        if (GameSettings.Instance.OpenedGiftsNum < 1)
        {
            OnSwitchMenu(mGiftMenu);
        }
        else
        {
            IronsourceManager.Instance.ShowRewardedVideo("Gift", (bool succes) =>
                {
                    if (succes)
                    {
                        UserAnalytics.VideoAdSeen(2);
                        OnSwitchMenu(mGiftMenu);
                    }
                });
        }
    }

    public void OnMoreGames()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            ZalderexMoreGames.MoreGamesPanelController.Instance.Show();
        }
    }

    /// <summary>
    /// Prepares a fresh run and loads the selected scene. MenuCount feeds the interstitial check in
    /// OnEnable, and startLevel is the snapshot that Update compares with Level to detect a
    /// level-up.
    /// </summary>
    public void OnLoadLevel()
    {
        IronsourceManager.Instance.MenuCount++;
        GameSettings.Instance.startLevel = GameSettings.Instance.Level;
        GameSettings settings = GameSettings.Instance;
        settings.StartStage = 0;
        settings.UsedContinue = false;
        settings.StartPoint = 0;
        settings.StartCoin = 0;
        UserAnalytics.GamesPlayedCounter(start: true);
        GameSceneInfo info = GameSettings.Instance.Scenes[settings.SelectedScene];
        // Roulades counts started games; Awake checks it for the first-launch auto start.
        GameSettings.Instance.Roulades++;
        Loading.LoadScene(info.Scene, true);
    }

    public void AddFreeCoin()
    {
        GameSettings.Instance.ClaimFreeCoin();
    }

    /// <summary>
    /// Polled every frame: it handles the back key, online button states, pending unlock screens,
    /// the free-gift timer, the bus-unlock affordance and the preview sway.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnShowPopup(quitPopup);
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            moreGamesButton.interactable = false;

            achiButton.interactable = false;

            leaderBoardButton.interactable = false;
        }
        else
        {
            moreGamesButton.interactable = true;

            // The achievements and leaderboard buttons need both a network connection and a
            // signed-in game service.
            achiButton.interactable = Gameservices.Instance.LogedIn();

            leaderBoardButton.interactable = Gameservices.Instance.LogedIn();
        }

        // Only one unlock screen is chosen per frame, in priority order: a newly unlocked random
        // map, then vehicles waiting in unlockedCar, then a level-up since the game started. A
        // startLevel of 0 means no game has been started yet.
        if (GameSettings.Instance.RandomScene != null && GameSettings.Instance.RandomScene.Unlocked)
        {
            OnSwitchMenu(MapUnlocker);
        }
        else if (GameSettings.Instance.unlockedCar.Count > 0)
        {
            OnSwitchMenu(VehicleUnlocked);
        }
        else if (GameSettings.Instance.startLevel < GameSettings.Instance.Level && GameSettings.Instance.startLevel != 0)
        {
            OnShowPopup(LevelUp);
            // Level-type buses unlock at or above their level threshold. Each newly unlocked bus
            // is queued in unlockedCar, so the VehicleUnlocked branch above picks it up on a later
            // frame.
            for (int i = 0; i < GameSettings.Instance.Buses.Length; i++)
            {
                if (GameSettings.Instance.Buses[i].LockType == BusLockType.Level)
                {
                    if (GameSettings.Instance.Level >= GameSettings.Instance.Buses[i].LevelUnlockNumber && !GameSettings.Instance.Buses[i].Unlocked)
                    {
                        GameSettings.Instance.UnlockBus(GameSettings.Instance.Buses[i].VehicleName);
                        GameSettings.Instance.unlockedCar.Add(GameSettings.Instance.Buses[i]);
                    }
                }
                else if (GameSettings.Instance.Buses[i].LockType == BusLockType.StageOrlevel || GameSettings.Instance.Buses[i].LockType == BusLockType.Stage)
                {
                    // These buses (stage-locked ones too) unlock on an exact stage or level match,
                    // unlike the Level type, which unlocks at or above the threshold.
                    if (MapGenerator.Instance.CurrentStage == GameSettings.Instance.Buses[i].StageUnlockNumber || GameSettings.Instance.Level == GameSettings.Instance.Buses[i].LevelUnlockNumber)
                    {
                        if (!GameSettings.Instance.Buses[i].Unlocked)
                        {
                            GameSettings.Instance.UnlockBus(GameSettings.Instance.Buses[i].VehicleName);
                            GameSettings.Instance.unlockedCar.Add(GameSettings.Instance.Buses[i]);
                        }
                    }
                }
            }
        }

        if (GameSettings.Instance.OpenedGiftsNum == 2 && !GameSettings.Instance.notificationAsked)
        {
            OnShowPopup(notification);
        }

        // The gift is claimable only when the cooldown has ended, the in-game tutorial is
        // finished, a rewarded video is ready and the device is online. Otherwise the button shows
        // the countdown, or the tutorial notice.
        if (GameSettings.Instance.isFreeCoinAvailable && !GameSettings.Instance.ingameTutorial && Supersonic.Agent.isRewardedVideoAvailable() && Application.internetReachability != NetworkReachability.NotReachable)
        {
            freeCoinText.text = "Claim your reward";
            freeGiftButton.interactable = true;

            GiftButtonAnimator.SetTrigger("Highlighted");
        }
        else if (!GameSettings.Instance.ingameTutorial)
        {
            freeCoinText.text = GameSettings.Instance.FreeCoinTime.Hour.ToString("00") + ":" + GameSettings.Instance.FreeCoinTime.Minute.ToString("00") + ":" + GameSettings.Instance.FreeCoinTime.Second.ToString("00");

            CoinText.text = GameSettings.Instance.Coins.ToString();
            freeGiftButton.interactable = false;
            GiftButtonAnimator.SetTrigger("Normal");
        }
        else if (GameSettings.Instance.ingameTutorial)
        {
            freeCoinText.text = "Need tutorial first";
            freeGiftButton.interactable = false;
            GiftButtonAnimator.SetTrigger("Normal");
        }

        // The bus unlocker is enabled and highlighted once the coins reach UnlockCoinCount.
        if (GameSettings.Instance.Coins >= GameSettings.Instance.UnlockCoinCount)
        {
            busUnlocker.interactable = true;
            BoxButtonAnimator.SetTrigger("Highlighted");
        }
        else if (GameSettings.Instance.Coins < GameSettings.Instance.UnlockCoinCount)
        {
            busUnlocker.interactable = false;
            BoxButtonAnimator.SetTrigger("Normal");
        }

        if (rotatedSelection)
        {
            // Sways the map as angle = Angle + deltaAngle·sin(phase). With Angle 30 and deltaAngle
            // 15, the model swings between 15° and 45°, and wrapping the phase keeps the float
            // small.
            moveTime += Time.deltaTime * moveAngleSpeed;
            if (moveTime > 2 * Mathf.PI)
                moveTime -= 2 * Mathf.PI;
            float angle = Mathf.Sin(moveTime) * deltaAngle + this.Angle;
            rotatedSelection.localRotation = Quaternion.AngleAxis(angle, Vector3.up);
        }
    }
}
