using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Protection;
using Prime31;

public class UserAnalytics : MonoBehaviour {
    public static UserAnalytics Instance = null;

    private static long firststartedDate = 0; //device
    private static string deviceModel = string.Empty; //device
    private static string operatingSystem = string.Empty; //device
    private static string systemLanguage = string.Empty; //device

    private static long SessionStarted = 0; //utols session indult

    private static long SessionQuitDate = 0; //osszes session indul
    private static int SessionsOneDay = 0; //egy napon sessionok szama
    private static long TotalSessionTimeOneDay = 0; //total playtime of sessions of a day
    private static int TotalSessionNumber = 0; //sessionok szama

    private static int GamesPlayed = 0; //playok szama
    private static long PlayTime = 0; //playok total ideje

    private static int SceneNthUnlock = 0; //hanyadik sceneunlock
    private static long ScenePlayTimeSinceLastUnlock = 0; //playtime since last scene unlock
    private static int SceneSessionsSinceLastUnlock = 0; //hany session open az elozo unlock ota
    private static int ScenePlaysSinceLastUnlock = 0; //hany play van az elozo unlock ota

    private static int BusNthUnlock = 0; //hanyadik busunlock
    private static long BusPlayTimeSinceLastUnlock = 0; //playtime since last bus unlock
    private static int BusSessionsSinceLastUnlock = 0; //hany session open az elozo unlock ota
    private static int BusPlaysSinceLastUnlock = 0; //hany play van az elozo unlock ota

    private static int VideoAdsResumeSeen = 0; //menetcsere utan
    private static int VideoAdsDoubleCoinSeen = 0; //elvaltesi ceruzara

    private static bool playedtoday = false; //van-e mar egy session mara

    private static Dictionary<string, object> temp = new Dictionary<string, object>(); //temp adat

    private static List<int> scenes = new List<int>(); //sceneunlock statusok 0 - sehogyan unlocked, 1 - initial unlock, 2 - puzzle, 3 - buy
    private static List<int> buses = new List<int>(); //busunlock statusok 0 - sehogyan unlooked, 1 - initial unlock, 2 - with scene, 3- from lunchbox, 4 - buy

    private static int initbuses = 21; //how many initial unlocks buses there are
    private static int initscenes = 6; //how many initial unlocked scenes there are
    private static bool addedbus = false; //have we later added a new bus
    private static bool addedscene = false; //have we later added a new scene

    private static List<string> userAnalytics = new List<string>();

    // Use this for initialization
    void Awake () {
        // Only the first instance survives scene loads. Any later copy destroys itself before it
        // can load or count anything a second time.
        if (Instance == null) { //singleton inittest

            Instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else {
            Destroy(this.gameObject);
            return;
        }

        // The plugin is set up before InitAnalyticsData, because loading the data already reports
        // the session start event.
        InitAnalytics();

        InitAnalyticsData();
    }

    private static long timetemp = 0;
    private static bool juststarted = true;
    private static long focuson = 0;
    private static long focusoff = 0;

    #region MonobehIntercept

    /// <summary>
    /// Quitting is treated the same as pausing, so the session time is closed and saved with the
    /// current tick.
    /// </summary>
    void OnApplicationQuit() { //palyaból kilepünk
        GameQuitEvent(DateTime.Now.Ticks);
    }

    void OnApplicationFocus(bool focusStatus) {
        if (focusStatus) {
            FocusBackOnGame(DateTime.Now.Ticks);
        }
        else {
            // A focus loss without a pause (an overlay) starts the time away as well.
            focusoff = DateTime.Now.Ticks;
        }
    }

    void OnApplicationPause(bool pauseStatus) { //elmegy a jatek
        if (pauseStatus) {
            // The pause time is kept so that the next regaining of focus can measure how long the
            // game was away.
            focusoff = DateTime.Now.Ticks;
            GameQuitEvent(DateTime.Now.Ticks);
        }
    }

    #endregion

    /// <summary>
    /// Inits the analytics service!
    /// </summary>
    private void InitAnalytics() {
        FacebookAndroid.init(true);
        FacebookAndroid.setSessionLoginBehavior(FacebookSessionLoginBehavior.SSO_ONLY);
    }

    /// <summary>
    /// Inits the analytics data!
    /// </summary>
    private static void InitAnalyticsData() {

        // This must run first. It sizes userAnalytics to 19 slots and the bus and scene lists to
        // the GameSettings lengths, and every FindValue and index below relies on those sizes.
        LoadAnalytics();

        // Slots 4 to 18 hold the running counters in the same order that RefreshUserAnalytics
        // writes them. Slots 0 to 3 hold the device data from the first run.
        SessionStarted = FindValue(4);
        SessionsOneDay = Convert.ToInt32(FindValue(5));
        TotalSessionNumber = Convert.ToInt32(FindValue(6));
        GamesPlayed = Convert.ToInt32(FindValue(7));
        PlayTime = FindValue(8);
        SceneNthUnlock = Convert.ToInt32(FindValue(9));
        ScenePlayTimeSinceLastUnlock = FindValue(10);
        SceneSessionsSinceLastUnlock = Convert.ToInt32(FindValue(11));
        ScenePlaysSinceLastUnlock = Convert.ToInt32(FindValue(12));
        BusNthUnlock = Convert.ToInt32(FindValue(13));
        BusPlayTimeSinceLastUnlock = FindValue(14);
        BusSessionsSinceLastUnlock = Convert.ToInt32(FindValue(15));
        BusPlaysSinceLastUnlock = Convert.ToInt32(FindValue(16));
        VideoAdsResumeSeen = Convert.ToInt32(FindValue(17));
        VideoAdsDoubleCoinSeen = Convert.ToInt32(FindValue(18));

        // The flag is written only by CheckFirstTimeRun, so the device data is captured and
        // reported once per install.
        if (ProtectedPlayerPrefs.GetInt("FirstTimeRun", 0) == 0) { //első indítás
            CheckFirstTimeRun();
        }

        // These two values live in their own keys, outside the AnalyticsData blob. They are stored
        // as tick strings and default to "0" when missing.
        SessionQuitDate = long.Parse(ProtectedPlayerPrefs.GetString("SessionQuitDate", "0"));
        TotalSessionTimeOneDay = long.Parse(ProtectedPlayerPrefs.GetString("TotalSessionTimeOneDay", "0"));
        GameStartEvent(); //min a jatek elindul
    }

    /// <summary>
    /// An empty slot reads as 0. Any other text must parse as a whole number, otherwise Convert
    /// throws.
    /// </summary>
    private static long FindValue(int n) {
        return string.IsNullOrEmpty(userAnalytics[n]) ? 0 : Convert.ToInt64(userAnalytics[n]);
    }

    /// <summary>
    /// Event gets triggered when the game is started, calculates the new statistics!
    /// </summary>
	private static void GameStartEvent() { //min a jatek elindul
        //session indult
        ReportEvent(eEvent.SessionStartedEvent, 1);
        // TotalSessionNumber is counted before the day check, so the first launch ever makes it 1
        // and skips the time-away report below.
        TotalSessionNumber++; //osszes session szama noveles

        int minutestoday = 0;
        //elozo session napja es mainak egyezese vizsgalat
        if (DateTime.Today.Equals(new DateTime(SessionStarted).Date)) { //ugyanazon a napon van
            SessionsOneDay++;
        }
        else {
            // The daily totals are reported and reset only when the stored start's date plus one
            // day equals today. For any other gap, SessionsOneDay and TotalSessionTimeOneDay keep
            // their values.
            if (DateTime.Today.Equals((new DateTime(SessionStarted)).Date.AddDays(1))) { //tegnap volt elozo session
                TrackEvent(eEvent.SessionOnOneDay, "SessionsPlayedOnOneDay", SessionsOneDay.ToString());
                SessionsOneDay = 1;
                //mai nap total playtimenak mentese es atalakitasa percre
                minutestoday = (int)((new TimeSpan(TotalSessionTimeOneDay)).TotalMinutes);
                TrackEvent(eEvent.SessionTotalTimeOnOneDay, "SessionTotalPlayTimeOnOneDay", Convert.ToString(minutestoday));
                TotalSessionTimeOneDay = 0;
            }
        }

        //session start ido update
        SessionStarted = DateTime.Now.Ticks;

        //most indult session idejenek mentese if totalnumber>1
        if (TotalSessionNumber > 1) {
            // Time away is the gap from the last saved quit tick to now. For a gap of 3 days and 4
            // hours, this logs "03 days, 04 hrs, 00 mins" and also MoreThan3Days with "3".
            var difference = new TimeSpan(SessionStarted - SessionQuitDate);
            TrackEvent(eEvent.SinceLastPlayed, "TimeSinceLastPlayed", string.Format("{0:D2} days, {1:D2} hrs, {2:D2} mins", difference.Days, difference.Hours, difference.Minutes));

            // The buckets do not overlap: 3 to 6 days, 7 to 19 days, and 20 or more days. Gaps
            // under 3 days get no bucket event.
            if (difference.Days >= 3 && difference.Days < 7) { //nap kategoriak
                TrackEvent(eEvent.LastStartedSince, "MoreThan3Days", difference.Days.ToString());
            }
            else if (difference.Days >= 7 && difference.Days < 20) {
                TrackEvent(eEvent.LastStartedSince, "MoreThan7Days", difference.Days.ToString());
            }
            else if (difference.Days >= 20) {
                TrackEvent(eEvent.LastStartedSince, "MoreThan20Days", difference.Days.ToString());
            }
        }

        // The quit date is set to the start time right away, so a quit that comes before any pause
        // still has a sensible base.
        SessionQuitDate = SessionStarted;
        ProtectedPlayerPrefs.SetString("SessionQuitDate", SessionQuitDate.ToString());
        ProtectedPlayerPrefs.SetString("TotalSessionTimeOneDay", TotalSessionTimeOneDay.ToString());

        // Once set, these flags are never cleared within the process. They switch
        // CheckInitUnlocked to counting only the first initbuses or initscenes entries.
        if (GameSettings.Instance.Buses.Length > initbuses) {
            addedbus = true;
        }
        if (GameSettings.Instance.Scenes.Length > initscenes) {
            addedscene = true;
        }

        //scene unlocked
        for (int i = 0; i < GameSettings.Instance.Scenes.Length; i++) {
            if (GameSettings.Instance.Scenes[i].Unlocked) {
                if (scenes[i] == 0) {
                    scenes[i] = 1;
                }
            }
        }
        //bus unlocked
        for (int i = 0; i < GameSettings.Instance.Buses.Length; i++) {
            if (GameSettings.Instance.Buses[i].Unlocked) {
                if (buses[i] == 0) {
                    buses[i] = 1;
                }
            }
        }

        CheckInitUnlocked();

        RefreshUserAnalytics();
    }

    /// <summary>
    /// Level up event
    /// </summary>
    private static void LevelUp() {

        #region LevelUp

        ReportEvent(eEvent.LevelUp, 1);
        // This repeats the session start logic, so a level up also counts as a session and moves
        // the start and quit ticks to now.
        TotalSessionNumber++; //osszes session szama noveles

        int minutestoday = 0;
        //elozo session napja es mainak egyezese vizsgalat
        if (DateTime.Today.Equals(new DateTime(SessionStarted).Date)) { //ugyanazon a napon van
            SessionsOneDay++;
        }
        else {
            if (DateTime.Today.Equals((new DateTime(SessionStarted)).Date.AddDays(1))) { //tegnap volt elozo session
                TrackEvent(eEvent.SessionOnOneDay, "SessionsPlayedOnOneDay", SessionsOneDay.ToString());
                SessionsOneDay = 1;
                //mai nap total playtimenak mentese es atalakitasa percre
                minutestoday = (int)((new TimeSpan(TotalSessionTimeOneDay)).TotalMinutes);
                TrackEvent(eEvent.SessionTotalTimeOnOneDay, "SessionTotalPlayTimeOnOneDay", Convert.ToString(minutestoday));
                TotalSessionTimeOneDay = 0;
            }
        }

        //session start ido update
        SessionStarted = DateTime.Now.Ticks;

        //most indult session idejenek mentese if totalnumber>1
        if (TotalSessionNumber > 1) {
            var difference = new TimeSpan(SessionStarted - SessionQuitDate);
            TrackEvent(eEvent.SinceLastPlayed, "TimeSinceLastPlayed", string.Format("{0:D2} days, {1:D2} hrs, {2:D2} mins", difference.Days, difference.Hours, difference.Minutes));

            if (difference.Days >= 3 && difference.Days < 7) { //nap kategoriak
                TrackEvent(eEvent.LastStartedSince, "MoreThan3Days", difference.Days.ToString());
            }
            else if (difference.Days >= 7 && difference.Days < 20) {
                TrackEvent(eEvent.LastStartedSince, "MoreThan7Days", difference.Days.ToString());
            }
            else if (difference.Days >= 20) {
                TrackEvent(eEvent.LastStartedSince, "MoreThan20Days", difference.Days.ToString());
            }
        }

        SessionQuitDate = SessionStarted;
        ProtectedPlayerPrefs.SetString("SessionQuitDate", SessionQuitDate.ToString());
        ProtectedPlayerPrefs.SetString("TotalSessionTimeOneDay", TotalSessionTimeOneDay.ToString());

        if (GameSettings.Instance.Buses.Length > initbuses) {
            addedbus = true;
        }
        if (GameSettings.Instance.Scenes.Length > initscenes) {
            addedscene = true;
        }

        //scene unlocked
        for (int i = 0; i < GameSettings.Instance.Scenes.Length; i++) {
            if (GameSettings.Instance.Scenes[i].Unlocked) {
                if (scenes[i] == 0) {
                    scenes[i] = 1;
                }
            }
        }
        //bus unlocked
        for (int i = 0; i < GameSettings.Instance.Buses.Length; i++) {
            if (GameSettings.Instance.Buses[i].Unlocked) {
                if (buses[i] == 0) {
                    buses[i] = 1;
                }
            }
        }

        CheckInitUnlocked();

        RefreshUserAnalytics();
        #endregion
    }

    /// <summary>
    /// Saves the data if it is a first run!
    /// </summary>
    private static void CheckFirstTimeRun() {

        // The FirstStartedDate slot gets raw ticks, while the reported event gets the formatted
        // local date string.
        DateTime dt = new DateTime();
		dt = DateTime.Now;
        firststartedDate = dt.Ticks; //device
        deviceModel = SystemInfo.deviceModel; //device
        operatingSystem = SystemInfo.operatingSystem; //device
        systemLanguage = Application.systemLanguage.ToString(); //device
        userAnalytics[0] = firststartedDate.ToString();
        userAnalytics[1] = deviceModel.ToString();
        userAnalytics[2] = operatingSystem.ToString();
        userAnalytics[3] = systemLanguage.ToString();

        temp.Clear();
        temp.Add("FirstStartedDate", dt.ToString());
        temp.Add("DeviceModel", deviceModel);
        temp.Add("OperatingSystem", operatingSystem);
        temp.Add("SystemLanguage", systemLanguage);
        ReportEvent(eEvent.FirstTimeStarted, temp);
        
        // The flag is set after the event is reported. If reporting throws, the next launch runs
        // this again.
        ProtectedPlayerPrefs.SetInt("FirstTimeRun", 1);

        RefreshUserAnalytics();
    }

    /// <summary>
    /// New or continued game is pressed, with param [1st - play / 2nd - continue]
    /// </summary>
    public static void GamesPlayedCounter(bool start = true, bool continu = false) { //new or continue

        #region Gamesplayed

        //if start && !continue
        //START of new game 
        if (start && !continu) {
            GamesPlayed ++; //games played ++
            ReportEvent(eEvent.GamePlayStarted, 1);
            timetemp = DateTime.Now.Ticks; //mentjuk az dat.now ticksot
        }
        //if !start && continue
        //CONTINUE of an existing game
        if (!start && continu) {
            timetemp = DateTime.Now.Ticks; //mentjuk az dat.now ticksot
        }
        //if !start && !continue
        if (!start && !continu) {
            // Only the stretch since the last start or continue is added. For example, a timer
            // started at tick 1000 and ended at 4000 adds 3000 ticks.
            PlayTime += DateTime.Now.Ticks - timetemp;
        }

        RefreshUserAnalytics();
        #endregion
    }

    /// <summary>
    /// Scene or Bus unlock method!
    /// </summary>
    /// <param name="unlocktype">
    /// Unlock types:
    /// For bus:
    ///     initial - Initialy unlocked buses
    ///     scene - Unlocked by playing a specific scene
    ///     lunchbox - Unlocked in lunchbox
    ///     for scene:
    ///     initial - Initialy unlocked scenes
    ///     puzzle - Unlock through scene progression
    /// </param>
    /// <param name="index">
    /// Index of bus or scene (name is for the predefined bus/scene ARRAY's index)
    /// </param>
    /// <param name="bus">
    /// True for buses, False for scenes.
    /// </param>
    public static void UnlockEvent(eUnlockType unlocktype , int index, bool bus = true) {

        #region UnlockEvent

        temp.Clear();

        // An index whose status is already non-zero is ignored, so repeated unlocks of the same
        // bus or scene never count twice.
        if (bus && buses[index] == 0) { //ha bus és még nem volt unlockolva
            BusNthUnlock++;

            switch (unlocktype) { //beállítjuk buses[index]-t a megfelelő módon
                case eUnlockType.scene: { buses[index] = 2; break; }
                case eUnlockType.lunchbox: { buses[index] = 3; break; }
                case eUnlockType.buy: { buses[index] = 4; break; }
            }

            // The SinceLastUnlock fields hold the totals as they were at the previous unlock, so
            // each difference is the amount gained since then. For example, PlayTime 500 with a
            // snapshot of 200 reports 300.
            var difference = new TimeSpan(PlayTime - BusPlayTimeSinceLastUnlock);

            temp.Add("BusName", GameSettings.Instance.Buses[index].VehicleName);
            temp.Add("UnlockedWith", Enum.GetName(typeof(eUnlockType), unlocktype));
            temp.Add("NthUnlock", BusNthUnlock);
            temp.Add("PlaytimeSinceLastUnlock", string.Format("{0:D2} days, {1:D2} hrs, {2:D2} mins", difference.Days, difference.Hours, difference.Minutes));
            temp.Add("PlaytimeSinceLastUnlockLong", PlayTime - BusPlayTimeSinceLastUnlock);
            temp.Add("SessionsSinceLastUnlock", TotalSessionNumber - BusSessionsSinceLastUnlock);
            temp.Add("PlaysSinceLastUnlock", GamesPlayed - BusPlaysSinceLastUnlock);
            temp.Add("VideoAdResumeSeen", VideoAdsResumeSeen);
            temp.Add("VideoAdsDoubleCoinSeen", VideoAdsDoubleCoinSeen);
            
            // Adding the difference sets each snapshot equal to the current total. The next unlock
            // then measures from this point.
            BusPlayTimeSinceLastUnlock += (PlayTime - BusPlayTimeSinceLastUnlock);
            BusSessionsSinceLastUnlock += (TotalSessionNumber - BusSessionsSinceLastUnlock);
            BusPlaysSinceLastUnlock += (GamesPlayed - BusPlaysSinceLastUnlock);

            ReportEvent(eEvent.UnlockedBus, temp);
        }

        if (!bus && scenes[index] == 0) { //ha scene és még nem volt unlockolva
            SceneNthUnlock++;

            switch (unlocktype) { //beállítjuk scenes[index]-t a megfelelő módon
                case eUnlockType.puzzle: { scenes[index] = 2; break; }
                case eUnlockType.buy: { scenes[index] = 3; break; }
            }

            var difference = new TimeSpan(PlayTime - ScenePlayTimeSinceLastUnlock);

            temp.Add("SceneName", GameSettings.Instance.Scenes[index].Name);
            temp.Add("UnlockedWith", Enum.GetName(typeof(eUnlockType), unlocktype));
            temp.Add("NthUnlock", SceneNthUnlock);
            temp.Add("PlaytimeSinceLastUnlock", string.Format("{0:D2} days, {1:D2} hrs, {2:D2} mins", difference.Days, difference.Hours, difference.Minutes));
            temp.Add("PlaytimeSinceLastUnlockLong", PlayTime - ScenePlayTimeSinceLastUnlock);
            temp.Add("SessionsSinceLastUnlock", TotalSessionNumber - SceneSessionsSinceLastUnlock);
            temp.Add("PlaysSinceLastUnlock", GamesPlayed - ScenePlaysSinceLastUnlock);
            temp.Add("VideoAdResumeSeen", VideoAdsResumeSeen);
            temp.Add("VideoAdsDoubleCoinSeen", VideoAdsDoubleCoinSeen);
            ScenePlayTimeSinceLastUnlock += (PlayTime - ScenePlayTimeSinceLastUnlock);
            SceneSessionsSinceLastUnlock += (TotalSessionNumber - SceneSessionsSinceLastUnlock);
            ScenePlaysSinceLastUnlock += (GamesPlayed - ScenePlaysSinceLastUnlock);

            ReportEvent(eEvent.UnlockedScene, temp);

            // A scene unlock also unlocks the first bus whose VehicleName matches the scene's
            // unlockedBus, with the type scene. If no bus matches, nothing more happens.
            for (int i = 0; i < GameSettings.Instance.Buses.Length; i++) {
                if (GameSettings.Instance.Buses[i].VehicleName == GameSettings.Instance.Scenes[index].unlockedBus) {
                    UnlockEvent(eUnlockType.scene, i);
                    break;
                }
            }
        }

        // This runs after every unlock call, including the nested bus unlock. It reports the "all
        // initial" events at most once each.
        CheckInitUnlocked();

        RefreshUserAnalytics();
        #endregion
    }

    /// <summary>
    /// Checks the Init Unlockings, and sends appropriate events in appropriate times.
    /// </summary>
    private static void CheckInitUnlocked() {

        #region CheckInitUnlocked

        //check for initial busunlocks, happens once
        temp.Clear();
        // The stored flag makes this event fire once per install. Until then, each call checks the
        // statuses again.
        if (ProtectedPlayerPrefs.GetInt("UnlockedAllInitialBuses", 0) == 0) {
            int localCounter = 0;
            bool sendmessage = false;

            // When buses have been added beyond the initial count, only the first initbuses
            // entries must be non-zero. Otherwise every bus must be.
            if (addedbus) {
                for (int i = 0; i < initbuses; i++) {
                    if(buses[i] != 0) {
                        localCounter++;
                    }
                }

                if(localCounter == initbuses) {
                    sendmessage = true;
                }
            }
            
            if (!addedbus && !buses.Contains(0)) { //ha nem adtunk hozzá bust es benne van a listban
                sendmessage = true;
            }

            if (sendmessage == true) {
                // The reported total play time is the PlayTime snapshot taken at the last bus
                // unlock, not the current PlayTime.
                var difference = new TimeSpan(BusPlayTimeSinceLastUnlock);

                temp.Add("TotalPlayTime", string.Format("{0:D2} days, {1:D2} hrs, {2:D2} mins", difference.Days, difference.Hours, difference.Minutes));
                temp.Add("TotalPlayTimeLong", BusPlayTimeSinceLastUnlock);
                temp.Add("SessionsPlayed", TotalSessionNumber);
                temp.Add("GamesPlayed", GamesPlayed);
                int CountBought = 0, CountLunchbox = 0;
                // The counts cover every bus, including any that were added later. Status 4 means
                // bought and status 3 means lunchbox.
                for (int i = 0; i < buses.Count; i++) {
                    if (buses[i] == 4) { CountBought++; }
                    if (buses[i] == 3) { CountLunchbox++; }
                }
                temp.Add("HowManyBought", CountBought);
                temp.Add("HowManyFromLunchbox", CountLunchbox);
                temp.Add("VideoAdResumeSeen", VideoAdsResumeSeen);
                temp.Add("VideoAdsDoubleCoinSeen", VideoAdsDoubleCoinSeen);

                ReportEvent(eEvent.UnlockedAllInitialBuses, temp);
                ProtectedPlayerPrefs.SetInt("UnlockedAllInitialBuses", 1);
            }
        }

        //check for initial sceneunlocks, happens once
        temp.Clear();
        // This follows the same once-only rule as for buses, this time using initscenes and the
        // scene statuses: 3 means bought and 2 means puzzle.
        if (ProtectedPlayerPrefs.GetInt("UnlockedAllInitialScenes", 0) == 0) {
            int localCounter = 0;
            bool sendmessage = false;

            if (addedscene) {
                for (int i = 0; i < initscenes; i++) {
                    if(scenes[i] != 0) {
                        localCounter++;
                    }
                }

                if (localCounter == initscenes) {
                    sendmessage = true;
                }
            }
            if (!addedscene && !scenes.Contains(0)) { //ha nem adtunk hozza scene-t es benne van a listben
                sendmessage = true;
            }

            if (sendmessage == true) {
                var difference = new TimeSpan(ScenePlayTimeSinceLastUnlock);

                temp.Add("TotalPlayTime", string.Format("{0:D2} days, {1:D2} hrs, {2:D2} mins", difference.Days, difference.Hours, difference.Minutes));
                temp.Add("TotalPlayTimeLong", ScenePlayTimeSinceLastUnlock);
                temp.Add("SessionsPlayed", TotalSessionNumber);
                temp.Add("GamesPlayed", GamesPlayed);
                int CountBought = 0, CountPuzzle = 0;
                for (int i = 0; i < scenes.Count; i++) {
                    if (scenes[i] == 3) { CountBought++; }
                    if (scenes[i] == 2) { CountPuzzle++; }
                }
                temp.Add("HowManyBought", CountBought);
                temp.Add("HowManyFromPuzzle", CountPuzzle);
                temp.Add("VideoAdResumeSeen", VideoAdsResumeSeen);
                temp.Add("VideoAdsDoubleCoinSeen", VideoAdsDoubleCoinSeen);

                ReportEvent(eEvent.UnlockedAllInitialScenes, temp);
                ProtectedPlayerPrefs.SetInt("UnlockedAllInitialScenes", 1);
            }
        }
        #endregion
    }

    /// <summary>
    /// Videoad Seen either after the game, or for double coins.
    /// </summary>
    /// <param name="type">
    /// Either 1 for after the game, or 2 for double coins
    /// </param>
    public static void VideoAdSeen(int type) {
        // Any type other than 1 is counted as a double coin ad.
        if (type == 1) {
            VideoAdsResumeSeen ++;
            ReportEvent(eEvent.VideoAdResume, 1);
        }
        else {
            VideoAdsDoubleCoinSeen ++;
            ReportEvent(eEvent.VideoAdDoubleCoin, 1);
        }

        RefreshUserAnalytics();
    }
        
    /// <summary>
    /// Focuses back on game
    /// </summary>
    /// <param name="focus">Focus time if echoed</param>
    private static void FocusBackOnGame(long focus) {
        int inactivetime = 0;
        //focus bool!
        focuson = focus; //foucson time
        // The first focus after launch is the startup itself, so it only clears the flag.
        if (juststarted) {
            juststarted = false;
        }
        else {
            // Away time is in whole minutes from the last pause to this focus. For example, a
            // pause at 10:00 and focus at 10:07 gives 7, which is logged. Gaps of 5 minutes or
            // less are not reported.
            inactivetime = (int)(new TimeSpan(focuson - focusoff).TotalMinutes);

            if (inactivetime > 5) {
                TrackEvent(eEvent.FocusBack, "Inactive_Time", Convert.ToString(inactivetime));
            }
        }
    }

    /// <summary>
    /// Triggers when we leave the game
    /// </summary>
    /// <param name="quittime">Time when it is triggered.</param>
    private static void GameQuitEvent(long quittime) {
        int sessionMinutes = 0;
        //szessionok idejenek szamolasa egy resze
        SessionQuitDate = quittime;
        // A zero daily total means no stretch has been closed yet today, so the time is measured
        // from the session start. After that, each stretch is measured from the last return of
        // focus.
        if (TotalSessionTimeOneDay == 0) { //akkor nem indult be minden
            TotalSessionTimeOneDay = SessionQuitDate - (SessionStarted); //ido lezarasa
            sessionMinutes = (int)((new TimeSpan(SessionQuitDate - (SessionStarted))).TotalMinutes); //playtime of this stretch
            TrackEvent(eEvent.SessionPlayTime, "SessionPlayTime", Convert.ToString(sessionMinutes));
        }
        else { //akkor beindult minden
            TotalSessionTimeOneDay += SessionQuitDate - (focuson); //ido lezarasa
            sessionMinutes = (int)((new TimeSpan(SessionQuitDate - (focuson))).TotalMinutes); //playtime of this stretch
            TrackEvent(eEvent.SessionPlayTime, "SessionPlayTime", Convert.ToString(sessionMinutes));
        }

        // Both values are saved on every quit or pause, so the next launch can compute the time
        // away and the daily total.
        ProtectedPlayerPrefs.SetString("SessionQuitDate", SessionQuitDate.ToString());
        ProtectedPlayerPrefs.SetString("TotalSessionTimeOneDay", TotalSessionTimeOneDay.ToString());
    }

    /// <summary>
    /// Preps the analytics for saving.
    /// </summary>
    private static void RefreshUserAnalytics() {
        // The slot order here must match the FindValue indices in InitAnalyticsData.
        userAnalytics[4] = SessionStarted.ToString();
        userAnalytics[5] = SessionsOneDay.ToString();
        userAnalytics[6] = TotalSessionNumber.ToString();
        userAnalytics[7] = GamesPlayed.ToString();
        userAnalytics[8] = PlayTime.ToString();
        userAnalytics[9] = SceneNthUnlock.ToString();
        userAnalytics[10] = ScenePlayTimeSinceLastUnlock.ToString();
        userAnalytics[11] = SceneSessionsSinceLastUnlock.ToString();
        userAnalytics[12] = ScenePlaysSinceLastUnlock.ToString();
        userAnalytics[13] = BusNthUnlock.ToString();
        userAnalytics[14] = BusPlayTimeSinceLastUnlock.ToString();
        userAnalytics[15] = BusSessionsSinceLastUnlock.ToString();
        userAnalytics[16] = BusPlaysSinceLastUnlock.ToString();
        userAnalytics[17] = VideoAdsResumeSeen.ToString();
        userAnalytics[18] = VideoAdsDoubleCoinSeen.ToString();

        // Every counter change is written to storage at once.
        SaveAnalytics();
    }

    /// <summary>
    /// Resets the analytics [for debug purposes]
    /// </summary>
    private static void ResetAnalytics() {
        userAnalytics.Clear();
        for (int i = 0; i < 19; i++) {
            userAnalytics.Add("0"); //initialize with 0
        }

        buses.Clear();
        for (int i = 0; i < GameSettings.Instance.Buses.Length; i++) {
            buses.Add(0);
        }
        scenes.Clear();
        for (int i = 0; i < GameSettings.Instance.Scenes.Length; i++) {
            scenes.Add(0);
        }

        // Saving and then loading again rebuilds the lists from the stored blob, so memory and
        // storage match.
        SaveAnalytics();
        LoadAnalytics();
    }

    /// <summary>
    /// Loads the analytics from a HT, or inits it, if first run.
    /// </summary>
    private static void LoadAnalytics() {
        // "nodata" marks a missing key. An empty table then leaves all slots at "0" and all
        // statuses at 0.
        string data = ProtectedPlayerPrefs.GetString("AnalyticsData", "nodata");
        Hashtable ht = null;
        if (data == "nodata") { //nem volt meg adat base savere
            ht = new Hashtable();
        }
        else {
            ht = MiniJSON_Old.JsonDecode(data) as Hashtable;
        }

        LoadFromHashtable(ht);
    }

    /// <summary>
    /// Loads all the data from a specific Hashtable.
    /// </summary>
    /// <param name="ht">
    /// Hashtable with saved data.
    /// </param>
    private static void LoadFromHashtable(Hashtable ht) {
        userAnalytics.Clear();

        // The list is always padded to 19 slots first. Stored lists that are shorter keep zeros in
        // the remaining slots, and extra entries are dropped.
        for (int i = 0; i < 19; i++) {
            userAnalytics.Add("0"); //initialize with 0
        }
        if (ht["UAS"] != null) {
            int i = 0;
            ArrayList list = ht["UAS"] as ArrayList;
            if (list != null) {
                foreach (object o in list) {
                    if (i < 19)
                        userAnalytics[i] = o.ToString();
                    else
                        break;
                    i++;
                }
            }
        }

        buses.Clear();
        // The status lists follow the current GameSettings lengths. Buses or scenes added since
        // the last save start at 0, and saved entries beyond the current length are dropped.
        for (int i = 0; i < GameSettings.Instance.Buses.Length; i++) {
            buses.Add(0);
        }
        if (ht["BUD"] != null) {
            int i = 0;
            ArrayList list = ht["BUD"] as ArrayList;
            if (list != null) {
                foreach (object o in list) {
                    if (i < GameSettings.Instance.Buses.Length)
                        buses[i] = Convert.ToInt32((o.ToString()));
                    else
                        break;
                    i++;
                }
            }
        }

        scenes.Clear();
        for (int i = 0; i < GameSettings.Instance.Scenes.Length; i++) {
            scenes.Add(0);
        }
        if (ht["SUD"] != null) {
            int i = 0;
            ArrayList list = ht["SUD"] as ArrayList;
            if (list != null) {
                foreach (object o in list) {
                    if (i < GameSettings.Instance.Scenes.Length)
                        scenes[i] = Convert.ToInt32((o.ToString()));
                    else
                        break;
                    i++;
                }
            }
        }
    }

    /// <summary>
    /// Gets the data ready in a hashtable for saving.
    /// </summary>
    private static void SaveAnalytics() {
        string data = MiniJSON_Old.JsonEncode(ToHashtable());
        ProtectedPlayerPrefs.SetString("AnalyticsData", data);
        // Save forces the stored values to be written now, rather than waiting for a normal exit.
        ProtectedPlayerPrefs.Save();
    }

    /// <summary>
    /// Returns a Hashtable with base save data.
    /// </summary>
    /// <returns>
    /// Hashtable with basesave data.
    /// </returns>
    private static Hashtable ToHashtable() {
        // Everything is stored as strings under UAS, BUD and SUD. LoadFromHashtable converts them
        // back, using these same keys.
        Hashtable data = new Hashtable();

        ArrayList analyticsList = new ArrayList();
        foreach (string s in userAnalytics) {
            analyticsList.Add(s.ToString());
        }
        data["UAS"] = analyticsList;

        ArrayList busList = new ArrayList();
        foreach (int s in buses) {
            busList.Add(s.ToString());
        }
        data["BUD"] = busList;

        ArrayList sceneList = new ArrayList();
        foreach (int s in scenes) {
            sceneList.Add(s.ToString());
        }
        data["SUD"] = sceneList;

        return data;
    }

    /// <summary>
    /// Tracks a generic, general event
    /// </summary>
    /// <param name="e">Event gets sent!</param>
    /// <param name="name">Name of the parameter</param>
    /// <param name="description">Parameter</param>
    public static void TrackEvent(eEvent e, string name, string description) {
        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic.Add(name, description);

        ReportEvent(e, dic);
    }

    /// <summary>
    /// Reports an event with supporting param!
    /// </summary>
    /// <param name="e">
    /// Event to fire
    /// </param>
    /// <param name="par">
    /// Parameter to <c>e</c>
    /// </param>
    /// <param name="timed">
    /// Not used.
    /// </param>
    private static void ReportEvent(eEvent e, Dictionary<string, object> par, bool timed = false) {
        if (par != null) {
            foreach (var item in par) {
                // Each parameter value has ToString called on it, so a null value in par would
                // throw here before the event is sent.
                Logger.Log("Figyelni: reportevent " + item.Key.ToString() + " " + item.Value.ToString());
            }
        }

        Logger.Log("Figyelni: FacebookAndoird: " + e.ToString());

        FacebookAndroid.logEvent(e.ToString(), par);
    }

    /// <summary>
    /// Reports an event with supporting value!
    /// </summary>
    /// <param name="e">
    /// Event to fire
    /// </param>
    /// <param name="valuetosum">
    /// Value to sum to <c>e</c> event "countDecay". d as double to avoid compiler confusion
    /// </param>
    private static void ReportEvent(eEvent e, double valuetosum) {
        // This overload sends a value to be summed for the event, with no parameters attached.
        FacebookAndroid.logEvent(e.ToString(), valuetosum, null);
    }
}
