/*
 * Holds the player's saved state and the game's settings in one object that survives scene loads.
 * This covers coins, fame, unlocked buses and scene puzzle progress, the daily word-letter game,
 * the timed free-coin gift and the in-game tutorial state. Awake keeps the first instance, sorts
 * the bus array by spotNum and creates other managers from Resources. It then calls Load, which
 * reads each value from ProtectedPlayerPrefs or from Cloudsave strings and has every bus and scene
 * load itself. Methods that change progress call Save, which writes the values both locally and to
 * Cloudsave (CollectChar does so only once a word is finished). Update checks the clock every
 * frame to reopen the word game and the free gift, and sends the tutorial's driver messages.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using System.Xml.Serialization;
using Protection;

public class GameSettings : MonoBehaviour
{
    #region Constants

    public int maxPopulationCount = 100;
    /// <summary>
    /// Called by CollectChar after each collected letter; it is invoked without a null check, so it
    /// must be assigned before any letter is collected.
    /// </summary>
    public delegate void CollectDelegate();
    public CollectDelegate cDelegate;

    #endregion

    #region Singleton
    /// <summary>
    /// Set by Awake of the first GameSettings to run; later copies destroy themselves.
    /// </summary>
    private static GameSettings instance;

    [HideInInspector]
    public bool debugGoodmode;

    [Header("Game variables")]
    public float stagePopupTime;

    public int FrontTrafficStartDistance;
    public int JunctionTrafficStartDistance;
    /// <summary>
    /// Timer lengths in seconds for the free gift, indexed by the number of opened gifts; the last
    /// entry is reused once OpenedGiftsNum passes the end.
    /// </summary>
    public int[] freeCoinTimes;
    public float[] difficultySpeed;
    [SerializeField]
    VehicleInfo[] buses;
    [HideInInspector]
    public bool newState = true;

    private bool was_paused = true;

    [HideInInspector]
    public bool ingameTutorial;
    [HideInInspector]
    public TutorialStates tutorialState;
    [HideInInspector]
    public int unlockLetters;

    public AudioMixer Mixer;
    public int kidsRandomAngle;

    public static GameSettings Instance
    {
        get
        {
            // Instantiating the prefab runs its Awake immediately, which assigns instance, so the
            // getter can return it on the same call.
            if (instance == null)
            {
                Instantiate(Resources.Load("GameSettings") as GameObject);
            }
            return instance;
        }
    }
    #endregion

    #region Unlock variables

    List<VehicleInfo> UnlockedCarP = new List<VehicleInfo>();
    public List<VehicleInfo> unlockedCar
    {
        // Returns and replaces the list itself; callers share the same list object.
        get { return this.UnlockedCarP; }
        set { this.UnlockedCarP = value; }
    }

    #endregion

    #region Singleton controll functions
    /// <summary>
    /// Returns a memory save list.
    /// </summary>
    public VehicleInfo[] Buses
    {
        get
        {
            // Returns the serialized array itself rather than a copy, so element changes made by
            // callers reach the stored buses.
            return buses;
        }
    }

    /// <summary>
    /// Is the internet available. 
    /// </summary>
    /// <value><c>true</c> if internet connection; otherwise, <c>false</c>.</value>
    [HideInInspector]
    public bool InternetConnection
    {
        get
        {
            // Any reachability other than NotReachable, whether carrier or local network, counts
            // as connected.
            return (Application.internetReachability == NetworkReachability.NotReachable) ? false : true;
        }
    }
    public VehicleInfo ActualBus
    {
        get
        {
            // Indexes with selectedBus, which the SelectedBus setter keeps inside the array
            // bounds.
            return buses[selectedBus];
        }
    }

    public GameSceneInfo ActualScene
    {
        get
        {
            // Indexes with selectedScene, which the SelectedScene setter clamps to the array
            // bounds.
            return scenes[selectedScene];
        }
    }

    [HideInInspector]
    /// <summary>
    /// Rövidítés a tutoriál stáuszának vizsgálatához.
    /// </summary>
    /// <value><c>true</c> if menu tutorial; otherwise, <c>false</c>.</value>
    public bool menuTutorial
    {
        get
        {
            // Every tutorial state after IngameEnd (FreeGift, BusUnlock) counts as the menu part of
            // the tutorial.
            return tutorialState > TutorialStates.IngameEnd;
        }
    }

    #endregion

    #region Time controlls

    /// <summary>
    /// Both dates are kept as DateTime ticks and converted back in the properties below.
    /// </summary>
    long lastSaveDate;
    long lastLoadDate;

    public DateTime LastSaveDate
    {
        get
        {

            return new DateTime(lastSaveDate);
        }
        set
        {
            lastSaveDate = value.Ticks;
        }
    }
    public DateTime LastLoadDate
    {
        get
        {
            return new DateTime(lastLoadDate);
        }
    }

    #endregion

    #region Get menage scene

    [SerializeField]
    GameSceneInfo[] scenes;

    public GameSceneInfo[] Scenes
    {
        get
        {
            return scenes;
        }
    }
    #endregion

    #region Free Coin control

    public int FreeCoinAmountMin
    {
        get
        {
            return freeCoinAmountMin;
        }
    }

    public int FreeCoinAmountMax
    {
        get
        {
            return freeCoinAmountMax;
        }
    }

    public bool isFreeCoinAvailable
    {
        get
        {
            return this.freeCoinAvailable;
        }
    }
    #endregion

    #region Daily word getter setter control

    [HideInInspector]
    public bool WordGameAvailable
    {
        get
        {
            return wordGameAvailable;
        }
    }

    /// <summary>
    /// ProtectedInt values are used in arithmetic and comparisons directly throughout this class,
    /// for example wordIndex++ in NewDailyWord.
    /// </summary>
    public Protection.ProtectedInt WordIndex
    {
        get
        {
            return wordIndex;
        }
        set
        {
            wordIndex = value;
        }
    }
    public DateTime FreeCoinTime
    {
        get
        {
            return freeCoinTime;
        }
        set
        {
            freeCoinTime = value;
        }
    }
    #endregion

    #region Word getters setter

    public string DailyWord
    {
        get
        {
            // Upper-cased, so CollectChar only matches upper-case characters against it.
            return this.dailyWords[wordIndex].ToUpper();
        }
    }

    public int CoinPerChar
    {
        get
        {
            return coinPerChar;
        }
        set
        {
            coinPerChar = value;
        }
    }

    public int UnlockCoinCount
    {
        get
        {
            return unlockCoinCount;
        }
    }
    public int CoinDivider
    {
        get
        {
            return coinDivider;
        }
    }
    #endregion

    #region Player variables
    [HideInInspector]
    public int mFreeCoin;
    [HideInInspector]
    public Text CoinText;

    [SerializeField]
    [Header("Player variables")]
    Protection.ProtectedInt coins;
    [Header("Free coin settings")]
    [SerializeField]
    Protection.ProtectedInt freeCoinAmountMin;
    [SerializeField]
    Protection.ProtectedInt freeCoinAmountMax;

    /// <summary>
    /// Not serialized; its value comes only from Load and the Fame setter, and Level is derived
    /// from it.
    /// </summary>
    Protection.ProtectedInt fame;
    /// <summary>
    /// Ascending fame thresholds; Level and the level bar in Load read consecutive entries of this
    /// array.
    /// </summary>
    public int[] levels;


    [HideInInspector]
    public CountdownTime freeCoinTimer;
    /// <summary>
    /// Tick count at which the current free-gift wait began; Update subtracts it from the current
    /// time.
    /// </summary>
    long fc_startTime;
    /// <summary>
    /// Remaining wait, written by Update as a DateTime built from the leftover tick count.
    /// </summary>
    DateTime freeCoinTime;
    bool freeCoinAvailable;
    [Header("Word Game settings")]
    public string[] dailyWords;
    bool wordGameAvailable;
    /// <summary>
    /// Index into dailyWords; NewDailyWord advances it and wraps to 0 past the end.
    /// </summary>
    Protection.ProtectedInt wordIndex;
    /// <summary>
    /// Same length as the daily word, with '*' in each slot not yet collected.
    /// </summary>
    [HideInInspector]
    public string collectedLetters;
    [SerializeField]
    int coinPerChar;
    /// <summary>
    /// Ticks when the last word was finished; 0 means no word is pending a wait, so Update reopens
    /// the game at once.
    /// </summary>
    long wordComplatedTime;
    [HideInInspector]
    public bool notificationAsked;
    [SerializeField]
    int unlockCoinCount;
    [SerializeField]
    int coinDivider;
    [HideInInspector]
    public int startLevel;
    #endregion

    #region UI

    public Text coin;
    public Text levelText;
    public Text levelPointText;
    public Image levelPointIndicator;
    #endregion

    #region Actual rum time values

    int startStage = 0;
    int startPoint;
    int startCoin;
    bool usedContinue;
    int roulades;
    int dropedKids;
    int pickupedPickups;
    int allCoin;
    [HideInInspector]
    public int OpenedGiftsNum;
    bool wordReward;
    GameSceneInfo randomScene;
    [HideInInspector]
    public bool PlayWRandomBus;
    [HideInInspector]
    public bool PlayWRandomMap;
    Protection.ProtectedInt selectedBus;
    Protection.ProtectedInt selectedScene;

    #endregion

    #region Getter setter

    public int Level
    {
        get
        {
            // Walks levels while the threshold is below fame, stopping at the last entry. With
            // levels {100, 300, 600} and fame 250, i goes 0 to 1 and the level is 2; fame 100
            // stays at level 1, and fame above every entry gives levels.Length.
            int i = 0;
            // A pillanatnyilag legmagasabb szint meghatározása
            while (levels[i] < fame && i < levels.Length - 1)
            {
                i++;
            }
            return i + 1;
        }
    }
    public int unlockedBusNum
    {
        get
        {
            int res = 0;
            for (int i = 0; i < this.buses.Length; i++)
            {
                if (this.buses[i].unlocked)
                {
                    res++;
                }
            }
            return res;
        }
    }

    public int unlockedSceneNum
    {
        get
        {
            int res = 0;
            for (int i = 0; i < this.scenes.Length; i++)
            {
                if (this.scenes[i].Unlocked)
                {
                    res++;
                }
            }
            return res;
        }
    }

    [HideInInspector]
    public Protection.ProtectedInt Coins
    {
        get
        {
            return coins;
        }
        set
        {
            coins = value;
        }
    }

    public Protection.ProtectedInt Fame
    {
        get
        {
            return this.fame;
        }
        set
        {
            this.fame = value;
        }
    }

    public int StartStage
    {
        get
        {
            return startStage;
        }
        set
        {
            startStage = value;
        }
    }


    public int StartPoint
    {
        get
        {
            return startPoint;
        }
        set
        {
            startPoint = value;
        }
    }

    public int StartCoin
    {
        get
        {
            return startCoin;
        }
        set
        {
            startCoin = value;
        }
    }

    public bool UsedContinue
    {
        get
        {
            return usedContinue;
        }
        set
        {
            usedContinue = value;
        }
    }

    public int Roulades
    {
        get
        {
            return roulades;
        }
        set
        {
            roulades = value;
        }
    }

    public int DropedKids
    {
        get
        {
            return dropedKids;
        }

        set
        {
            dropedKids = value;
        }
    }

    public int PickupedPickups
    {
        get
        {
            return pickupedPickups;
        }

        set
        {
            pickupedPickups = value;
        }
    }

    public int AllCoin
    {
        get
        {
            return allCoin;
        }

        set
        {
            allCoin = value;
        }
    }

    public bool WordReward
    {
        get
        {
            return wordReward;
        }

        set
        {
            wordReward = value;
        }
    }

    public GameSceneInfo RandomScene
    {
        get
        {
            return randomScene;
        }

        set
        {
            randomScene = value;
        }
    }

    public int SelectedBus
    {
        // Stored as a ProtectedInt; callers see a plain int.
        get
        {
            return selectedBus;
        }
        set
        {
            // Wraps around, so stepping left from the first bus lands on the last. With 5 buses,
            // -1 becomes 4 and 5 becomes 0, but any out-of-range value jumps to an end rather than
            // taking a modulo, so 7 also becomes 0.
            if (value < 0)
            {
                this.selectedBus = buses.Length - 1;
            }
            else if (value >= this.buses.Length)
            {
                this.selectedBus = 0;
            }
            else
            {
                this.selectedBus = value;
            }
        }
    }

    public int SelectedScene
    {
        get
        {
            return selectedScene;
        }
        set
        {
            // Unlike SelectedBus this clamps: with 5 scenes, -1 becomes 0 and 9 becomes 4.
            if (value < 0)
            {
                this.selectedScene = 0;
            }
            else if (value >= scenes.Length)
            {
                this.selectedScene = scenes.Length - 1;
            }
            else
            {
                this.selectedScene = value;
            }
        }
    }
    #endregion

    #region Bus/scene control

    public void UnlockBus(int index)
    {
        // The bus is marked before counting, so the count includes it. Achievements fire at
        // exactly 2, 10 and 24 unlocked buses, and unlocking an already unlocked bus repeats the
        // same count.
        int numOfUnlockedBus = 0;
        this.buses[index].unlocked = true;
        for (int i = 0; i < this.buses.Length; i++)
        {
            if (this.buses[i].unlocked)
            {
                numOfUnlockedBus++;
            }
        }
        switch (numOfUnlockedBus)
        {
            case 2:
                Gameservices.Instance.UnlockAchievement("YOUR_ACHIEVEMENT_ID_BUS_BUYER_1");
                break;
            case 10:
                Gameservices.Instance.UnlockAchievement("YOUR_ACHIEVEMENT_ID_BUS_BUYER_2");
                break;
            case 24:
                Gameservices.Instance.UnlockAchievement("YOUR_ACHIEVEMENT_ID_BUS_BUYER_3");
                break;
        }
        Save();
    }

    public void UnlockBus(string name)
    {
        // Only the first bus with a matching VehicleName is unlocked; a name with no match changes
        // nothing and does not save.
        for (int i = 0; i < this.buses.Length; i++)
        {
            if (this.buses[i].VehicleName == name)
            {
                this.UnlockBus(i);
                break;
            }
        }
    }

    public VehicleInfo GetBus(int index)
    {
        return buses[index];
    }

    public VehicleInfo GetBus(string name)
    {
        for (int i = 0; i < this.buses.Length; i++)
        {
            if (this.buses[i].VehicleName == name)
            {
                return GetBus(i);
            }
        }
        // Callers get null when no bus carries this name.
        return null;
    }

    public int GetBusIndexByName(string name)
    {
        for (int i = 0; i < this.buses.Length; i++)
        {
            if (this.buses[i].VehicleName == name)
            {
                return i;
            }
        }
        // With no matching name the result is 1, not -1.
        return 1;
    }
    /// <summary>
    /// Finds the first scene whose reward bus is busname and returns that scene's name, or an empty
    /// string when none matches.
    /// </summary>
    public string GetMapnameForBusUnlock(string busname)
    {
        for (int i = 0; i < this.scenes.Length; i++)
        {
            if (this.scenes[i].unlockedBus == busname)
            {
                return this.scenes[i].Name;
            }
        }
        return string.Empty;
    }

    public void LockAllBus()
    {
        for (int i = 0; i < this.buses.Length; i++)
        {
            this.buses[i].unlocked = false;
            // Save runs once per bus inside the loop, so each step is written as it happens.
            Save();
        }
    }

    public void CollectChar(char character)
    {
        // After the loop this holds the number of still-missing slots met before the filled one,
        // or all missing slots if the character fits nowhere.
        unlockLetters = 0;
        if (WordGameAvailable)
        {

            // Fills only the first slot where the word has this character and the slot does not
            // yet hold it. With word "BUS", collected "***" and 'S', slots 0 and 1 are counted as
            // missing (unlockLetters 2) and slot 2 is filled, giving "**S".
            for (int i = 0; i < DailyWord.Length; i++)
            {
                if (DailyWord[i] == character && collectedLetters[i] != character)
                {
                    StringBuilder sb = new StringBuilder(collectedLetters);
                    sb[i] = character;
                    collectedLetters = sb.ToString();
                    break;
                }
                else if(DailyWord[i]!=collectedLetters[i])
                {
                    unlockLetters++;
                }
                
            }
            cDelegate();
            // On completion the word is closed until Update reopens it the next calendar day, and
            // NewDailyWord immediately moves on and resets collectedLetters to stars for the next
            // word.
            if (DailyWord == collectedLetters && wordGameAvailable)
            {
                wordGameAvailable = false;
                wordReward = true;
                wordComplatedTime = DateTime.Now.Ticks;
                NewDailyWord();
                IngameMenuController.Instance.wordComplateParticle.SetActive(true);
                Save();
            }
            // Written through plain PlayerPrefs under "Collected Letters", a different store and
            // key from the ProtectedPlayerPrefs "collectedLetters" entry that Save and Load use.
            PlayerPrefs.SetString("Collected Letters", collectedLetters);
        }
    }

    void DebugCollectAllChar()
    {
        // Feeds every letter of the word through CollectChar in order, one slot per call.
        for (int i = 0; i < DailyWord.Length; i++)
        {
            CollectChar(DailyWord[i]);
        }
    }

    public void NewDailyWord()
    {
        // Wraps to the first word after the last one, then clears the collected letters for the
        // new word and saves.
        wordIndex++;
        if (wordIndex >= dailyWords.Length)
        {
            wordIndex = 0;
        }
        InitDailyWord();
        Save();
    }

    public void InitDailyWord()
    {
        // Builds a '*' string as long as the current daily word, so each position starts
        // uncollected.
        collectedLetters = zeroString(DailyWord);
    }
    public void LockAllMap()
    {
        for (int i = 0; i < scenes.Length; i++)
        {
            // Sets every scene's pieces to zero, saving after each scene.
            scenes[i].actualPuzzlePiece = 0;
            Save();
        }
    }

    public void AddScenePuzzlePiece(int index, int ammount)
    {
        // An amount that would push the scene past maxPuzzlePieces is dropped entirely, not
        // capped. With max 4 and 3 pieces, adding 2 leaves the scene at 3.
        GameSceneInfo targetScene = scenes[index];
        if (ammount > 0)
        {
            if (targetScene.actualPuzzlePiece + ammount <= targetScene.maxPuzzlePieces)
            {
                targetScene.actualPuzzlePiece += ammount;
                Save();
            }
        }
        // Checked even when nothing was added, so calling this on a full scene with amount 0 runs
        // UnlockScene again.
        if (targetScene.actualPuzzlePiece == targetScene.maxPuzzlePieces)
        {
            UnlockScene(index);
            UserAnalytics.UnlockEvent(eUnlockType.puzzle, index, bus: false);
        }
    }

    public void AddScenePuzzlePiece(string name, int ammount)
    {
        for (int i = 0; i < this.scenes.Length; i++)
        {
            if (this.scenes[i].Name == name)
            {
                AddScenePuzzlePiece(i, ammount);
                break;
            }
        }
    }

    public void AddPuzzlePieceToRandomScene()
    {
        // Needs at least two scenes, since index 1 is read directly.
        List<GameSceneInfo> unsolvedPuzzles = new List<GameSceneInfo>();

        // Until scene 1 is unlocked every piece goes to scene 1. After that a random unfinished
        // scene is picked; with every scene finished the piece goes nowhere.
        if (scenes[1].Unlocked == true)
        {
            for (int i = 0; i < scenes.Length; i++)
            {
                if (scenes[i].actualPuzzlePiece < scenes[i].maxPuzzlePieces)
                {
                    unsolvedPuzzles.Add(scenes[i]);
                }
            }
            if (unsolvedPuzzles.Count > 0)
            {
                // randomScene is kept so callers can read which scene got the piece through
                // RandomScene. Random.Range with int bounds excludes the upper bound, so every
                // unfinished scene can be chosen.
                randomScene = unsolvedPuzzles[UnityEngine.Random.Range(0, unsolvedPuzzles.Count)];
                AddScenePuzzlePiece(randomScene.Name, 1);
            }
        }
        else
        {
            randomScene = scenes[1];
            AddScenePuzzlePiece(randomScene.Name, 1);
        }

    }

    public void Reset()
    {
        // A new random word is chosen and the completion time is zeroed. After PlayerPrefs is
        // wiped, Save writes the values still held in memory back to storage.
        wordIndex = UnityEngine.Random.Range(0, dailyWords.Length);

        PlayerPrefs.DeleteAll();
        wordComplatedTime = 0;
        Save();
    }

    public void UnlockScene(int index)
    {
        // Counts scenes before the target's pieces are filled below, so the achievement check at
        // 2, 3 and 5 uses the count as it was before this call.
        int numOfUnlockedMap = 0;
        for (int i = 0; i < this.scenes.Length; i++)
        {
            if (this.scenes[i].Unlocked)
            {
                numOfUnlockedMap++;
            }
        }
        switch (numOfUnlockedMap)
        {
            case 2:
                Gameservices.Instance.UnlockAchievement("YOUR_ACHIEVEMENT_ID_MAP_COLLECTOR_1");
                break;
            case 3:
                Gameservices.Instance.UnlockAchievement("YOUR_ACHIEVEMENT_ID_MAP_COLLECTOR_2");
                break;
            case 5:
                Gameservices.Instance.UnlockAchievement("YOUR_ACHIEVEMENT_ID_MAP_COLLECTOR_3");
                break;
        }
        GameSceneInfo targetScene = scenes[index];
        // Filling the pieces marks the scene complete. The bus named in unlockedBus is then
        // unlocked through UnlockBus(string), which also saves.
        targetScene.actualPuzzlePiece = targetScene.maxPuzzlePieces;
        this.UnlockBus(targetScene.unlockedBus);
        Save();
    }

    public void UnlockScene(string name)
    {
        for (int i = 0; i < this.scenes.Length; i++)
        {
            if (this.scenes[i].Name == name)
            {
                this.UnlockScene(i);
                break;
            }
        }
    }
    #endregion

    #region Get and save

    public void GiveFreeTestCoin()
    {
        // Adds a fixed 5000 coins and persists them at once.
        coins += 5000;
        Save();
    }

    public void Load(bool cloud = false) //player prefs betöltés
    {
        // Each value comes either from the cloud save as a string converted to the field's type,
        // or from local protected prefs with a default. Local defaults are tutorial on, free-gift
        // start now, and a random word index.
        coins = cloud ? Convert.ToInt32(Cloudsave.Instance.GetDataFromSave("Coins")) : ProtectedPlayerPrefs.GetInt("Coins", 0);

        ingameTutorial = cloud ? Convert.ToBoolean(Cloudsave.Instance.GetDataFromSave("Tutorial")) : ProtectedPlayerPrefs.GetBool("Tutorial", true);

        // Assigned through the properties so the bus wrap and scene clamp rules apply to loaded
        // indices.
        SelectedBus = cloud ? Convert.ToInt32(Cloudsave.Instance.GetDataFromSave("SelectedBus")) : ProtectedPlayerPrefs.GetInt("SelectedBus", 0);

        SelectedScene = cloud ? Convert.ToInt32(Cloudsave.Instance.GetDataFromSave("SelectedScene")) : ProtectedPlayerPrefs.GetInt("SelectedScene", 0);

        fc_startTime = cloud ? Convert.ToInt64(Cloudsave.Instance.GetDataFromSave("fc_startTime")) : ProtectedPlayerPrefs.GetLong("fc_startTime", System.DateTime.Now.Ticks);

        // wordIndex must be set before collectedLetters below, because that default is built from
        // DailyWord, which reads wordIndex.
        wordIndex = cloud ? Convert.ToInt32(Cloudsave.Instance.GetDataFromSave("wordIndex")) : ProtectedPlayerPrefs.GetInt("wordIndex", UnityEngine.Random.Range(0, dailyWords.Length));

        wordComplatedTime = cloud ? Convert.ToInt64(Cloudsave.Instance.GetDataFromSave("wordComplatedTime")) : ProtectedPlayerPrefs.GetLong("wordComplatedTime", 0);

        roulades = cloud ? Convert.ToInt32(Cloudsave.Instance.GetDataFromSave("roulades")) : ProtectedPlayerPrefs.GetInt("roulades", 0);

        allCoin = cloud ? Convert.ToInt32(Cloudsave.Instance.GetDataFromSave("AllCoin")) : ProtectedPlayerPrefs.GetInt("AllCoin", 0);

        pickupedPickups = cloud ? Convert.ToInt32(Cloudsave.Instance.GetDataFromSave("PickupCount")) : ProtectedPlayerPrefs.GetInt("PickupCount", 0);

        dropedKids = cloud ? Convert.ToInt32(Cloudsave.Instance.GetDataFromSave("Kids")) : ProtectedPlayerPrefs.GetInt("Kids", 0);

        fame = cloud ? Convert.ToInt32(Cloudsave.Instance.GetDataFromSave("Fame")) : ProtectedPlayerPrefs.GetInt("Fame", 0);

        OpenedGiftsNum = cloud ? Convert.ToInt32(Cloudsave.Instance.GetDataFromSave("Giftnum")) : ProtectedPlayerPrefs.GetInt("Giftnum", 0);

        collectedLetters = cloud ? Cloudsave.Instance.GetDataFromSave("collectedLetters") : ProtectedPlayerPrefs.GetString("collectedLetters", zeroString(DailyWord));

        // IronSource
        if (IronsourceManager.Instance != null)
        {
            IronsourceManager.Instance.interstitialAd = (cloud ? Convert.ToInt32(Cloudsave.Instance.GetDataFromSave("interstitialAd")) : ProtectedPlayerPrefs.GetInt("interstitialAd", 1)) == 1 ? true : false;
        }

        notificationAsked = (cloud ? Convert.ToInt32(Cloudsave.Instance.GetDataFromSave("notifAsked")) : ProtectedPlayerPrefs.GetInt("notifAsked", 0)) == 1 ? true : false;



        #region UI updater
        // The level bar is updated only when all four UI references are set; Level is recomputed
        // from fame on each use.
        if (coin != null && levelPointText != null && levelPointIndicator != null && levelText != null)
        {
            if (Level != 1 && Level != 10)
            {
                // Shows progress inside the current level. With levels {100, 300, ...} and fame
                // 250, Level is 2, the text is "150/200" and the bar is 0.75.
                levelPointText.text = fame - levels[Level - 2] + "/" + (levels[Level - 1] - levels[Level - 2]);
                levelPointIndicator.fillAmount = (float)(fame - levels[Level - 2]) / (float)(levels[Level - 1] - levels[Level - 2]);
            }
            else if (Level == 10)
            {
                // Level 10 is drawn as a full bar with the raw fame value.
                levelPointText.text = fame.ToString();
                levelPointIndicator.fillAmount = 1;
            }
            else
            {
                levelPointText.text = fame + "/" + levels[Level - 1];
                levelPointIndicator.fillAmount = (float)fame / (float)levels[Level - 1];
            }
            coin.text = coins.ToString();
            levelText.text = Level.ToString();
        }
        #endregion

        // Buses and scenes then load their own saved data, from the same source as the fields
        // above.
        for (int i = 0; i < this.buses.Length; i++)
        {
            if (cloud)
            {
                this.buses[i].Load(cloud: true);
            }
            else
            {
                this.buses[i].Load();
            }
        }

        for (int i = 0; i < this.scenes.Length; i++)
        {
            if (cloud)
            {
                this.scenes[i].Load(cloud: true);
            }
            else
            {
                this.scenes[i].Load();
            }
        }
    }


    public void Save()
    {
        // Each value goes to local protected prefs and is also queued in Cloudsave under the same
        // key that Load reads.
        ProtectedPlayerPrefs.SetInt("Coins", coins);
        Cloudsave.Instance.AddDataToSave("Coins", coins.ToString());

        ProtectedPlayerPrefs.SetInt("Giftnum", OpenedGiftsNum);
        Cloudsave.Instance.AddDataToSave("Giftnum", OpenedGiftsNum.ToString());

        ProtectedPlayerPrefs.SetBool("Tutorial", ingameTutorial);
        Cloudsave.Instance.AddDataToSave("Tutorial", ingameTutorial.ToString());

        ProtectedPlayerPrefs.SetInt("SelectedBus", selectedBus);
        Cloudsave.Instance.AddDataToSave("SelectedBus", selectedBus.ToString());

        ProtectedPlayerPrefs.SetInt("SelectedScene", selectedScene);
        Cloudsave.Instance.AddDataToSave("SelectedScene", selectedScene.ToString());

        ProtectedPlayerPrefs.SetInt("wordIndex", wordIndex);
        Cloudsave.Instance.AddDataToSave("wordIndex", wordIndex.ToString());

        ProtectedPlayerPrefs.SetInt("roulades", roulades);
        Cloudsave.Instance.AddDataToSave("roulades", roulades.ToString());

        ProtectedPlayerPrefs.SetLong("fc_startTime", fc_startTime);
        Cloudsave.Instance.AddDataToSave("fc_startTime", fc_startTime.ToString());

        ProtectedPlayerPrefs.SetInt("notifAsked", notificationAsked ? 1 : 0);
        Cloudsave.Instance.AddDataToSave("notifAsked", notificationAsked ? "1" : "0");

        ProtectedPlayerPrefs.SetString("collectedLetters", collectedLetters);
        Cloudsave.Instance.AddDataToSave("collectedLetters", collectedLetters);

        ProtectedPlayerPrefs.SetLong("wordComplatedTime", wordComplatedTime);
        Cloudsave.Instance.AddDataToSave("wordComplatedTime", wordComplatedTime.ToString());

        ProtectedPlayerPrefs.SetInt("AllCoin", allCoin);
        Cloudsave.Instance.AddDataToSave("AllCoin", allCoin.ToString());

        ProtectedPlayerPrefs.SetInt("PickupCount", pickupedPickups);
        Cloudsave.Instance.AddDataToSave("PickupCount", pickupedPickups.ToString());

        ProtectedPlayerPrefs.SetInt("Kids", dropedKids);
        Cloudsave.Instance.AddDataToSave("Kids", dropedKids.ToString());

        if (IronsourceManager.Instance != null)
        {
            // Stored as 1 or 0, matching the == 1 test in Load.
            ProtectedPlayerPrefs.SetInt("interstitialAd", IronsourceManager.Instance.interstitialAd ? 1 : 0);
            Cloudsave.Instance.AddDataToSave("interstitialAd", IronsourceManager.Instance.interstitialAd ? "1" : "0");
        }

        ProtectedPlayerPrefs.SetInt("Fame", fame);
        Cloudsave.Instance.AddDataToSave("Fame", fame.ToString());

        for (int i = 0; i < this.buses.Length; i++)
        {
            this.buses[i].Save();
        }

        for (int i = 0; i < this.scenes.Length; i++)
        {
            this.scenes[i].Save();
        }

        // Flushes the protected prefs after every bus and scene has written its own data.
        ProtectedPlayerPrefs.Save();
    }

    #endregion

    #region Free coin season

    public void ClaimFreeCoin()
    {
        if (isFreeCoinAvailable)
        {
            // The first two gifts always give 30; Giftmenu counts the gift being claimed before it
            // calls this, so they are numbers 1 and 2.
            if (OpenedGiftsNum <= 2)
            {
                mFreeCoin = 30;
            }
            else
            {
                // Random.Range with int bounds excludes the maximum, so with a minimum of 100 and
                // a maximum of 500 the result is 10 to 49. The amount is only stored in mFreeCoin
                // here and is not added to coins.
                mFreeCoin = UnityEngine.Random.Range(FreeCoinAmountMin / 10, freeCoinAmountMax / 10);
            }
            // Chooses the next wait by the gift count. With freeCoinTimes {60, 300, 900} and
            // OpenedGiftsNum 5, the last entry, 900, is used.
            if (freeCoinTimes.Length > OpenedGiftsNum)
            {
                freeCoinTimer.setTimerFromSecs(freeCoinTimes[OpenedGiftsNum]);
            }
            else
            {
                freeCoinTimer.setTimerFromSecs(freeCoinTimes[freeCoinTimes.Length - 1]);
            }
            // Restarts the wait that Update measures against freeCoinTimer.
            fc_startTime = DateTime.Now.Ticks;
            freeCoinAvailable = false;

            // Thresholds are checked against the cumulative AllCoin, so one claim can unlock
            // several achievements at once.
            if (AllCoin >= 5)
            {
                Gameservices.Instance.UnlockAchievement("YOUR_ACHIEVEMENT_ID_MONEY_COLLECTOR_1");
            }

            if (AllCoin >= 500)
            {
                Gameservices.Instance.UnlockAchievement("YOUR_ACHIEVEMENT_ID_MONEY_COLLECTOR_2");
            }

            if (AllCoin >= 1500)
            {
                Gameservices.Instance.UnlockAchievement("YOUR_ACHIEVEMENT_ID_MONEY_COLLECTOR_3");
            }

            Save();
        }
    }

    #endregion

    #region Word game related functions

    string zeroString(string word)
    {
        // Produces one '*' per character, for example "BUS" becomes "***".
        string outputString = String.Empty;
        for (int i = 0; i < word.Length; i++)
        {
            outputString += '*';
        }
        return outputString;
    }

    #endregion

    #region Event functon

    void Awake()
    {
        // Only the first instance registers and persists across scenes. A later copy is destroyed
        // immediately, and the return keeps it from loading or creating managers.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            DestroyImmediate(gameObject);
            return;
        }

        {
            VehicleInfo temp;
            // Bubble sort by ascending spotNum, repeated once per bus so the array ends fully
            // ordered.
            for (int i = 0; i < this.buses.Length; i++)
            {
                for (int m = 0; m < this.buses.Length - 1; m++)
                {
                    if (this.buses[m].spotNum > this.buses[m + 1].spotNum)
                    {
                        temp = this.buses[m + 1];
                        this.buses[m + 1] = this.buses[m];
                        this.buses[m] = temp;
                    }
                }
            }
        }

        // Each helper manager is created from its Resources prefab only if no instance exists yet.
        if (BusDriver3D.Instance == null)
        {
            Instantiate(Resources.Load("rtBusDriver") as GameObject);
        }
        if (SoundManager.Instance == null)
        {
            Instantiate(Resources.Load("SoundManager") as GameObject);
        }
        if (IronsourceManager.Instance == null)
        {
            Instantiate(Resources.Load("Advertisement") as GameObject);
        }
        if (IABManager.Instance == null)
        {
            Instantiate(Resources.Load("IAB_Manager") as GameObject);
        }
        #region Logging
        if (buses == null || buses.Length == 0)
        {
            Logger.LogError("Nincs be?ll?tva a buszinf? t?mb");
        }
        #endregion
        Load();


        // Sets the free-gift timer length from the loaded gift count, using the same choice as
        // ClaimFreeCoin.
        if (freeCoinTimes.Length > OpenedGiftsNum)
        {
            freeCoinTimer.setTimerFromSecs(freeCoinTimes[OpenedGiftsNum]);
        }
        else
        {
            freeCoinTimer.setTimerFromSecs(freeCoinTimes[freeCoinTimes.Length - 1]);
        }

        SetupQuality();

        Application.targetFrameRate = 60;

        // The shader property IDs are filled here; the shader methods below rely on this having
        // run first.
        InitShaderVariables();

        Input.multiTouchEnabled = false;
    }

    public void DailiWordSetter()
    {
    }
    void OnApplicationFocus(bool focus)
    {
        if (focus == true)
        {
            // Exposed mixer volumes are in decibels: 0 is full level and -80 is silent. Music and
            // sound each default to on when no flag is stored.
            if (PlayerPrefs.GetInt("music", 1) == 1)
            {
                Mixer.SetFloat("MusicVol", 0);
            }
            else
            {
                Mixer.SetFloat("MusicVol", -80);
            }

            if (PlayerPrefs.GetInt("sound", 1) == 1)
            {
                Mixer.SetFloat("soundVol", 0);
            }
            else
            {
                Mixer.SetFloat("soundVol", -80);
            }
        }
        else
        {
            // Losing focus silences both groups and saves progress.
            Mixer.SetFloat("MusicVol", -80);
            Mixer.SetFloat("soundVol", -80);
            Save();
        }    
    }
    void OnApplicationQuit()
    {
        Save();
    }

    void Start()
    {
        // Applies the same stored music and sound flags at startup as OnApplicationFocus does when
        // focus returns.
        if (PlayerPrefs.GetInt("music", 1) == 1)
        {
            Mixer.SetFloat("MusicVol", 0);
        }
        else
        {
            Mixer.SetFloat("MusicVol", -80);
        }

        if (PlayerPrefs.GetInt("sound", 1) == 1)
        {
            Mixer.SetFloat("soundVol", 0);
        }
        else
        {
            Mixer.SetFloat("soundVol", -80);
        }
    }

    public void UnlockAll()
    {
        // Each UnlockBus and UnlockScene call saves on its own, and every scene also unlocks its
        // reward bus.
        for (int i = 0; i < this.buses.Length; i++)
        {
            this.UnlockBus(i);
        }
        for (int i = 0; i < this.scenes.Length; i++)
        {
            this.UnlockScene(i);
        }
    }

    public void UpdateCoinText()
    {
        if (CoinText != null)
        {
            CoinText.text = coins.ToString();
        }
    }

    void Update()
    {
        #region Ingame tutoria
        if (ingameTutorial == true)
		{
			if (Driver.Instance == null)
			{
				Instantiate(Resources.Load("Driver") as GameObject);
			}		
		    if (newState == true)
			{
                // Each state shows one TutorialParts entry through the driver; the bool and float
                // are passed to Drivermessenge as given per state.
                switch (tutorialState)
                {
                    case TutorialStates.LaneSwitch:
                        Driver.Instance.SendDrivermessenge(new Drivermessenge(IngameMenuController.Instance.TutorialParts[0], false, 0.5f));
                        newState = false;
                        break;
                    case TutorialStates.FiveLaneSwitch:
                        Driver.Instance.SendDrivermessenge(new Drivermessenge(IngameMenuController.Instance.TutorialParts[1], false, 0.5f));
                        newState = false;
                        break;
                    case TutorialStates.CollectCoin:
                        Driver.Instance.SendDrivermessenge(new Drivermessenge(IngameMenuController.Instance.TutorialParts[2], true, 6.0f));
                        newState = false;
                        break;
                    case TutorialStates.KidCollect:
                        Driver.Instance.SendDrivermessenge(new Drivermessenge(IngameMenuController.Instance.TutorialParts[3], false, 0.5f));
                        newState = false;
                        break;
                    case TutorialStates.Damage:
                        Driver.Instance.SendDrivermessenge(new Drivermessenge(IngameMenuController.Instance.TutorialParts[4], true, 6.0f));
                        newState = false;
                        break;
                    case TutorialStates.Puzzle:
                        Driver.Instance.SendDrivermessenge(new Drivermessenge(IngameMenuController.Instance.TutorialParts[6], false, 0.5f));
                        newState = false;
                        break;
                    case TutorialStates.IngameEnd:
                        Driver.Instance.SendDrivermessenge(new Drivermessenge(IngameMenuController.Instance.TutorialParts[7], true, 3f));
                        newState = false;
                        // IngameEnd hands the tutorial over to the menu part (FreeGift), which is
                        // what menuTutorial reports.
                        Instance.tutorialState = TutorialStates.FreeGift;
                        break;
                }
			}
		}
        #endregion

        if (!wordGameAvailable)
        {
            DateTime wordComplateTime = new DateTime(wordComplatedTime);
            // Reopens the word game on a later calendar day than the last completion, or at once
            // when no completion time is stored.
            if (DateTime.Now.Date > wordComplateTime.Date || wordComplatedTime == 0)
            {
                wordGameAvailable = true;
            }
        }

        if (Input.GetKeyDown(KeyCode.C))
        {
            DebugCollectAllChar();
        }

        if (!isFreeCoinAvailable)
        {
            // Elapsed ticks since the gift wait began are compared with the timer's Ticks. If the
            // timer holds 3000 and 1000 have passed, freeCoinTime becomes a DateTime of 2000
            // ticks.
            long seasonTime = DateTime.Now.Ticks - fc_startTime;
            if (seasonTime >= freeCoinTimer.Ticks)
            {
                freeCoinAvailable = true;
            }
            else
            {
                freeCoinTime = new DateTime(freeCoinTimer.Ticks - seasonTime);
            }
        }
    }

    #region ShaderVariables
    int idRGBModifier;
    int idBSCModifier;
    int idTintColorModifier;
    int idTintScaleModifier;
    void InitShaderVariables()
    {
        idRGBModifier = Shader.PropertyToID("_RGBMOD");
        idBSCModifier = Shader.PropertyToID("_BSCMOD");
        idTintColorModifier = Shader.PropertyToID("_tintColor");
        idTintScaleModifier = Shader.PropertyToID("_tintScale");
    }
    public void ResetShaderVariables()
    {
        // Writes Vector3.one to the three colour properties and (1, -1) to the tint scale,
        // globally for all shaders.
        Shader.SetGlobalVector(idRGBModifier, Vector3.one);
        Shader.SetGlobalVector(idBSCModifier, Vector3.one);
        Shader.SetGlobalVector(idTintColorModifier, Vector3.one);
        Shader.SetGlobalVector(idTintScaleModifier, new Vector2(1, -1));
    }
    public void SetShaderVariables(Vector3 rgb, Vector3 bsc, Vector2 tscale, Vector3 tcolor)
    {
        Shader.SetGlobalVector(idRGBModifier, rgb);
        Shader.SetGlobalVector(idBSCModifier, bsc);
        Shader.SetGlobalVector(idTintColorModifier, tcolor);
        Shader.SetGlobalVector(idTintScaleModifier, tscale);
    }
    public void SetShaderVariables(Material mat, Vector3 rgb, Vector3 bsc, Vector2 tscale, Vector3 tcolor)
    {
        // Sets the same four properties on a single material instead of globally.
        mat.SetVector(idRGBModifier, rgb);
        mat.SetVector(idBSCModifier, bsc);
        mat.SetVector(idTintColorModifier, tcolor);
        mat.SetVector(idTintScaleModifier, tscale);
    }
    #endregion


    #region Quality settings

    eQualitySettings CalculateQualityLevelAdroid()
    {
        string gpuName = SystemInfo.graphicsDeviceName.ToLower();
        Debug.Log("GPU name " + gpuName);

        // Every digit in the name is joined into one number, so "adreno (tm) 530" gives 530 and
        // then High, unless the screen is wider than 1920 pixels.
        if (gpuName.Contains("adreno")) // REAL, QUALCOMM DEVICES...
        {
            string gpuNumber = string.Empty;
            for (int i = 0; i < gpuName.Length; i++)
                if (char.IsDigit(gpuName[i]))
                    gpuNumber += gpuName[i];

            int n = int.Parse(gpuNumber);
            if (n < 320)
            {
                return eQualitySettings.Low;
            }
            else if (n < 418 || n == 505 || n == 510)
            {
                // 505 and 510 are placed in Mid even though they are above 418.
                return eQualitySettings.Mid;
            }
            else
            {
                if (Screen.width > 1920)
                    return eQualitySettings.Mid;

                return eQualitySettings.High;
            }
        }
        else if (gpuName.Contains("powervr")) // REAL, SONY XPERIA / SAMSUNG PHONES
        {
            if (gpuName.Contains("rogue"))
            {
                if (gpuName.Contains("hood")) // 9350 found.
                    return eQualitySettings.High;
                else
                    return eQualitySettings.Mid;
            }
            else
            {
                return eQualitySettings.Low;
            }
        }
        else if (gpuName.Contains("mali")) // FAKE, HUAWEI / SAMSUNG DEVICES...
        {
            // GPUs matched by these model substrings get High, the next list gets Mid, and any
            // other Mali gets Low.
            if (gpuName.Contains("t760") || gpuName.Contains("t860") || gpuName.Contains("t880") || gpuName.Contains("g71"))
            {
                return eQualitySettings.High;
            }
            else if (gpuName.Contains("t604") || gpuName.Contains("t658") || gpuName.Contains("t622") || gpuName.Contains("t624") || gpuName.Contains("t628") || gpuName.Contains("t678") || gpuName.Contains("t720"))
                return eQualitySettings.Mid;
            else
                return eQualitySettings.Low;

        }
        else
        {
            // GPU families not named above are treated as Low.
            return eQualitySettings.Low;
        }
    }

    eQualitySettings _quality;
    public eQualitySettings Quality
    {
        get
        {
            return _quality;
        }
    }

    private void SetupQuality()
    {
        _quality = CalculateQualityLevelAdroid();
        Logger.Log("Quality settings: " + _quality.ToString());

        // Exactly one of the three global quality keywords is enabled and the other two are
        // disabled.
        switch (_quality)
        {
            case eQualitySettings.Low:
                {
                    Shader.EnableKeyword("QUALITY_LOW");
                    Shader.DisableKeyword("QUALITY_MID");
                    Shader.DisableKeyword("QUALITY_HIGH");
                }
                break;

            case eQualitySettings.Mid:
                {
                    Shader.DisableKeyword("QUALITY_LOW");
                    Shader.EnableKeyword("QUALITY_MID"); ;
                    Shader.DisableKeyword("QUALITY_HIGH");
                }
                break;

            case eQualitySettings.High:
                {
                    Shader.DisableKeyword("QUALITY_LOW");
                    Shader.DisableKeyword("QUALITY_MID");
                    Shader.EnableKeyword("QUALITY_HIGH");
                }
                break;
        }
    }
    #endregion

    #endregion

}
