// The level scene, one for every map: the camera rig, the HUD and the in-game menus under the
// level's MenuController, the stage popup, the MapGenerator with the map's prefabs and layouts, and
// the ScoreController. The objects are created in the order their scripts need one another at
// start: MapGenerator.Start instantiates the bus, which ScoreController.Start then reads.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class LevelScene
{
    public static void BuildScene()
    {
        BuildCamera();
        Hud hud = BuildCanvas();

        GameObject generator = Build.Obj("MapGenerator");
        Build.Add<MapGenerator>(generator,
            ("difficultyCurve", AnimationCurve.Linear(0, 0, 1, 1)),
            ("maxVisibleTiles", 10),
            ("minStageTiles", 2),
            ("maxStageTiles", 6),
            ("tileLength", LevelContent.TileLength),
            ("borderLength", LevelContent.BorderLength),
            ("stageCountForMaxDifficulty", 10),
            ("freeTile", new[] { LevelContent.FreeTile }),
            ("leftTiles", LevelContent.LeftTiles),
            ("rightTiles", LevelContent.RightTiles),
            ("middleTiles", LevelContent.MiddleTiles),
            ("barriers", LevelContent.Barriers),
            ("junction", LevelContent.Junctions),
            ("kids", LevelContent.Kids),
            ("borders", LevelContent.Borders),
            ("school", LevelContent.School),
            ("frontTraffic", LevelContent.FrontTraffic),
            ("pickups", LevelContent.PickupPrefabs),
            ("MapDatas", new TextAsset(Build.DataText("MapDatas.xml"))),
            // Two to five coins a stage, tripled; four to eight power-ups, by difficulty.
            ("minCoin", 2),
            ("maxCoin", 5),
            ("minPickup", 4),
            ("maxPickup", 8));

        GameObject score = Build.Obj("ScoreController");
        Build.Add<ScoreController>(score,
            ("counter", hud.FamePoints),
            ("coin", hud.Coins),
            ("scorePanel", hud.Fame),
            ("DotParent", hud.Seats),
            ("Dot", LevelContent.Dot),
            ("FameIndicator", hud.FameBar),
            ("FameConf", hud.LevelUp),
            ("LevelText", hud.Level));
    }

    /// <summary>The HUD's parts that the ScoreController shows the run on.</summary>
    private struct Hud
    {
        public GameObject Fame;
        public Image FameBar;
        public Text FamePoints;
        public Text Level;
        public GameObject LevelUp;
        public Text Coins;
        public GameObject Seats;
    }

    /// <summary>
    /// The camera rig: Game holds the road bend's Animator (hits, the school dance, the crash), which
    /// animates the bend values of the camera under it.
    /// </summary>
    private static void BuildCamera()
    {
        GameObject game = Build.Obj("Game");
        GameObject curveBend = Build.Obj("CurveBend", game.transform);
        curveBend.AddComponent<Animator>();
        Build.Add<Game>(game, ("CurveBend", curveBend));

        GameObject camera = Build.Obj("Main Camera", curveBend.transform);
        camera.tag = "MainCamera";
        camera.transform.localPosition = new Vector3(0, 9, -12);
        camera.transform.localRotation = Quaternion.Euler(25, 0, 0);
        camera.AddComponent<Camera>();
        Build.Add<Bend>(camera, ("Turn", 0.002f), ("HOff", 0f), ("ZOff", 10f), ("ZOn", 1f), ("XScale", 0.001f), ("YCor", -0.002f), ("ZCor", 0f));
    }

    /// <summary>
    /// The canvas with the IngameMenuController and the MenuController, whose start menu is the
    /// HUD; under it every in-game menu and the stage popup.
    /// </summary>
    private static Hud BuildCanvas()
    {
        GameObject canvasObject = Build.UI("Canvas", null);
        Canvas canvas = canvasObject.AddComponent<Canvas>();
        IngameMenuController ingame = canvasObject.AddComponent<IngameMenuController>();
        Transform root = canvasObject.transform;

        // The pause menu comes before the HUD, so that the Escape that opens it (read in the HUD's
        // Update) is not read again by the pause menu in the same frame, which would leave the level.
        InGamePause pause = Build.Menu<InGamePause>(root, "Pause");
        // Pause sets Time.timeScale to 0.00001, so its own animation must run in real time.
        pause.GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime;
        InGameMainMenu hud = Build.Menu<InGameMainMenu>(root, "HUD");
        Continue continueMenu = Build.Menu<Continue>(root, "Continue");
        Results results = Build.Menu<Results>(root, "Results");
        WordGameMenu wordPopup = Build.Menu<WordGameMenu>(root, "WordGamePopup");
        InGameSplash splash = Build.Menu<InGameSplash>(root, "Splash");
        Build.Set(hud, ("pauseMenu", pause));

        // ---- The HUD ----
        Transform h = hud.transform;
        Build.Button(h, "Tap", "Tap to switch lanes", ingame.LaneChangeTouchDown);
        Build.Button(h, "Pause", "Pause", hud.OnPause);
        Text countdown = Build.Label(h, "Countdown", "3");

        Hud parts = new Hud();
        GameObject fame = parts.Fame = Build.UI("Fame", h);
        parts.FameBar = Filled(fame.transform, "Bar");
        parts.FamePoints = Build.Label(fame.transform, "Points", "0/100");
        parts.Level = Build.Label(fame.transform, "Level", "1");
        parts.LevelUp = Build.UI("LevelUp", fame.transform);
        parts.LevelUp.AddComponent<ParticleSystem>();
        Build.Label(parts.LevelUp.transform, "Text", "LEVEL UP!");
        parts.LevelUp.SetActive(false);

        GameObject coins = Build.UI("Coins", h);
        Build.UI("Icon", coins.transform).AddComponent<Image>();
        parts.Coins = Build.Label(coins.transform, "Count", "0");

        GameObject kids = Build.UI("Kids", h);
        Animator hpBar = kids.AddComponent<Animator>();
        parts.Seats = Build.UI("Seats", kids.transform);
        GameObject kidsWarning = Build.Label(kids.transform, "Warning", "Too few kids aboard: a hit now ends the run!").gameObject;
        kidsWarning.SetActive(false);
        GameObject kidsOk = Build.Label(kids.transform, "Ready", "Enough kids aboard to take a hit.").gameObject;
        kidsOk.SetActive(false);
        List<GameObject> kidsHeads = new List<GameObject>();
        for (int i = 1; i <= 2; i++)
        {
            GameObject head = Build.UI("KidHead" + i, h);
            head.AddComponent<Image>();
            head.SetActive(false);
            kidsHeads.Add(head);
        }

        Image timer = Filled(h, "Timer");
        Image timerIcon = Build.UI("Icon", timer.transform).AddComponent<Image>();
        Build.Label(timer.transform, "Text", "POWER-UP");

        GameObject word = Build.UI("Word", h);
        ColorSelector colors = Build.Add<ColorSelector>(word, ("WordGameCollectedCharColor", new Color(1f, 0.8f, 0f)), ("WordGameNoneCollectedCharColor", Color.grey));
        GameObject wordBackground = Build.UI("Background", word.transform);
        wordBackground.AddComponent<Image>();
        Text wordLetters = Build.Label(wordBackground.transform, "Letters");
        GameObject wordComplete = Build.UI("WordComplete", h);
        wordComplete.AddComponent<ParticleSystem>();
        Build.Label(wordComplete.transform, "Text", "Daily word complete!");
        wordComplete.SetActive(false);

        GameObject driverMessage = Build.UI("DriverMessage", h);
        Text driverText = Build.Label(driverMessage.transform, "Text");
        driverMessage.SetActive(false);

        List<GameObject> tutorialParts = TutorialParts(Build.UI("Tutorial", h).transform);

        // ---- The menus ----
        Build.Label(pause.transform, "Title", "PAUSED");
        Build.Button(pause.transform, "Resume", "Resume", pause.OnBack);
        Build.Button(pause.transform, "MainMenu", "Main menu", pause.OnMainMenu);

        Build.Label(continueMenu.transform, "Title", "Watch a video to go on from the last stage?");
        Button continueButton = Build.Button(continueMenu.transform, "Continue", "Continue", continueMenu.ContinueGame);
        Button resultButton = Build.Button(continueMenu.transform, "NoThanks", "No thanks", continueMenu.ShowResults);
        Build.Set(continueMenu, ("continueButton", continueButton), ("resultButton", resultButton));

        Image resultsPanel = Build.UI("Panel", results.transform).AddComponent<Image>();
        Transform r = resultsPanel.transform;
        Text reachedStage = Build.Label(r, "Stage");
        Text resultsScore = Build.Label(r, "Score");
        Text resultsCoins = Build.Label(r, "Coins");
        GameObject puzzleRow = Build.UI("PuzzlePiece", r);
        Build.Label(puzzleRow.transform, "Text", "Puzzle piece found for");
        Text puzzleMap = Build.Label(puzzleRow.transform, "Map");
        GameObject coinDoubler = Build.Button(r, "DoubleCoins", "Double coins (video)", results.CoinDubleForVideo).gameObject;
        Build.Button(r, "Collect", "Collect", () => continueMenu.CollectReward(false));
        GameObject restart = Build.Button(r, "Restart", "Collect and restart", () => continueMenu.CollectReward(true)).gameObject;

        Build.Label(wordPopup.transform, "Title", "Daily word complete!");
        Text collectedWord = Build.Label(wordPopup.transform, "Word");
        Text coinReward = Build.Label(wordPopup.transform, "Reward");
        // After the word's reward the results follow (the reward flag is cleared by then).
        Build.Button(wordPopup.transform, "OK", "OK", continueMenu.ShowResults);

        Build.Label(splash.transform, "Title", "Drifting School Bus");

        // The stage popup lives outside the menus, so it shows over any of them.
        GameObject stage = Build.UI("Stage", root);
        Build.Add<StageCounter>(stage, ("stageText", Build.Label(stage.transform, "Text")));

        Build.Set(ingame,
            ("ResultsMenu", results),
            ("Splash", splash),
            ("ContinueMenu", continueMenu),
            ("WordGamePopup", wordPopup),
            ("Pause", pause),
            ("wordComplateParticle", wordComplete),
            ("HPBarAnim", hpBar),
            ("KidsHead", kidsHeads),
            ("TutorialParts", tutorialParts),
            ("restartButton", restart),
            ("ResultsText", resultsScore),
            ("SumText", resultsCoins),
            ("Puzzle", puzzleMap),
            ("WordGameBackground", wordBackground.GetComponent<RectTransform>()),
            ("puzzleGameObject", puzzleRow),
            ("wordgameCompleteColorSelector", colors),
            ("StopCountDown", countdown),
            ("countDownTime", 3),
            ("CollectedWordText", collectedWord),
            ("CoinRewardText", coinReward),
            ("coinDubler", coinDoubler),
            ("resultsImage", resultsPanel),
            ("drivermessenge", driverMessage),
            ("driverText", driverText),
            ("GuiCoins", coins),
            ("GuiKidsCounter", kids),
            ("GuiWordGame", word),
            ("GuiFame", fame),
            ("KidsWarning", kidsWarning),
            ("KidsOK", kidsOk),
            ("reachedStage", reachedStage),
            ("WordCollected", wordLetters),
            ("GuiCanvas", canvas),
            ("timer", timer),
            ("timerIcon", timerIcon));

        Build.Add<MenuController>(canvasObject, ("m_StartMenu", hud));
        return parts;
    }

    private static Image Filled(Transform parent, string name)
    {
        Image image = Build.UI(name, parent).AddComponent<Image>();
        image.type = Image.Type.Filled;
        return image;
    }

    /// <summary>
    /// The eight tutorial panels the driver shows, in the order the code reads them, each with its
    /// check boxes (Toggles tagged "CheckBox") for the steps: one lane switch, three, five kids and
    /// the puzzle piece.
    /// </summary>
    private static List<GameObject> TutorialParts(Transform parent)
    {
        (string name, string text, string[] checks)[] parts =
        {
            ("LaneSwitch", "Tap to switch lanes!", new[] { "Switch lanes" }),
            ("ThreeLaneSwitches", "Now switch lanes three times!", new[] { "Switch 1", "Switch 2", "Switch 3" }),
            ("CollectCoins", "Collect the coins on the road!", new string[0]),
            ("CollectKids", "Pick up five kids!", new[] { "Kid 1", "Kid 2", "Kid 3", "Kid 4", "Kid 5" }),
            ("Damage", "A hit throws kids out of the bus: with too few aboard it ends the run!", new string[0]),
            ("WellDone", "Well done!", new string[0]),
            ("PuzzlePiece", "Grab the puzzle piece: pieces unlock new maps!", new[] { "Puzzle piece" }),
            ("End", "You are ready: drive the kids to school!", new string[0]),
        };
        List<GameObject> panels = new List<GameObject>();
        foreach ((string name, string text, string[] checks) in parts)
        {
            GameObject panel = Build.UI(name, parent);
            Build.Label(panel.transform, "Text", text);
            foreach (string check in checks)
            {
                GameObject box = Build.UI(check.Replace(" ", ""), panel.transform);
                box.tag = "CheckBox";
                box.AddComponent<Toggle>();
                Build.Label(box.transform, "Label", check);
            }
            panel.SetActive(false);
            panels.Add(panel);
        }
        return panels;
    }
}
