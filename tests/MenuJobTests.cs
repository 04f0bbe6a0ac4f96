// One short test a job of the Menu scene (J1 to J17 of the jobs list), played through host/.
using System;
using System.Collections.Generic;
using System.Linq;
using Prime31;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test starts from Play.Menu, seeding PlayerPrefs with key and value pairs. It then reads
/// results back from on-screen text found by hierarchy path, from PlayerPrefs, from Play.Settings
/// or from the lines the host printed. Later states are reached by playing frames through Frames,
/// Do or Until.
/// </summary>
public class MenuJobTests
{
    [Fact]
    public void J1_BootAndSave_ProgressComesBackAfterARestart()
    {
        // Prefs are given to Play.Menu, so the first frame already shows 450 coins, and fame 150
        // is expected to read as level 2.
        Play play = Play.Menu(prefs: new (string, object)[] { ("Coins", 450), ("Fame", 150) });
        Assert.Equal("450", play.Text("Canvas/MenuMain/Coins"));
        Assert.Equal("2", play.Text("Canvas/MenuMain/Level"));
        // Boot is expected to have created each of these singletons by the time Play.Menu returns.
        Assert.NotNull(SoundManager.Instance);
        Assert.NotNull(IronsourceManager.Instance);
        Assert.NotNull(IABManager.Instance);
        Assert.NotNull(BusDriver3D.Instance);

        // Losing the focus saves, so progress made since the last save survives the restart.
        Play.Settings.Coins = 999;
        play.Do("focus off");
        // Setting Coins only changes memory, so a 999 in PlayerPrefs here can only have been
        // written by the focus loss.
        Assert.Equal(999, PlayerPrefs.GetInt("Coins"));
        // Restart reloads from the saved prefs, so the 999 on screen proves the focus-loss save
        // and not the in-memory value.
        play.Restart();
        Assert.Equal("999", play.Text("Canvas/MenuMain/Coins"));
        // The expected texts fit level 2 starting at 100 fame and level 3 at 300 (J9's 295 is five
        // short): 150 - 100 = 50 of the 200 between them, shown as "50/200".
        Assert.Equal("50/200", play.Text("Canvas/MenuMain/Fame"));
    }

    [Fact]
    public void J2_MainMenu_ShowsProgressAndOffersWhatTheSaveAllows()
    {
        // Fame 650 is expected at level 4 with "50/400". This fits level 4 starting at 600, with
        // 400 more to the next level, and 50 / 400 gives the 0.125 fill asserted on the bar.
        Play play = Play.Menu(prefs: new (string, object)[] { ("Coins", 199), ("Fame", 650) });
        Assert.Equal("199", play.Text("Canvas/MenuMain/Coins"));
        Assert.Equal("4", play.Text("Canvas/MenuMain/Level"));
        Assert.Equal("50/400", play.Text("Canvas/MenuMain/Fame"));
        Assert.Equal(0.125f, GameHost.Find("Canvas/MenuMain/FameBar").GetComponent<Image>().fillAmount);
        // The first gift needs no wait.
        Assert.Equal("Claim your reward", play.Text("Canvas/MenuMain/Gift/Text"));
        // With no bus or map pref in the save, the preview is expected to hold the city map with
        // the school bus on its spot.
        Assert.True(play.Shown("RTMain/Selected Map and Vehicle/City_Preview(Clone)/spot/SchoolBus_Menu(Clone)"));
        // One bus and one map: nothing to pick at random; a release build: no debug buttons.
        Assert.False(play.Shown("Canvas/MenuMain/Random"));
        Assert.False(play.Shown("Canvas/MenuMain/Debug"));

        // A lunchbox costs 200 coins.
        Assert.False(Menus.Pressable("Canvas/MenuMain/Lunchbox"));
        // Settings.Coins only changes memory; the one frame lets the button re-check the 200-coin
        // price before Pressable reads it.
        Play.Settings.Coins = 200;
        play.Frames(1);
        Assert.True(Menus.Pressable("Canvas/MenuMain/Lunchbox"));

        // Escape on the main menu opens the quit popup rather than leaving at once (J14 checks
        // that no quit is requested yet).
        play.Do("key Escape");
        Assert.True(play.Shown("Canvas/Quit"));
    }

    [Fact]
    public void J3_Navigation_MenusSwitchAndPopupsStayOverTheMenuBelow()
    {
        Play play = Play.Menu();
        // Both visibility checks are needed: Options must replace the main menu, unlike the popups
        // below, which leave it shown.
        play.Click("Canvas/MenuMain/Options");
        Assert.True(play.Shown("Canvas/Options"));
        Assert.False(play.Shown("Canvas/MenuMain"));
        play.Click("Canvas/Options/Back");
        Assert.True(play.Shown("Canvas/MenuMain"));
        Assert.False(play.Shown("Canvas/Options"));

        // A popup opens over the main menu, which stays shown behind it.
        play.Do("key Escape");
        Assert.True(play.Shown("Canvas/Quit"));
        Assert.True(play.Shown("Canvas/MenuMain"));
        play.Click("Canvas/Quit/No");
        Assert.False(play.Shown("Canvas/Quit"));

        // The level-up popup closes by PopupBack; the main menu then takes taps again.
        MenuController.Instance.ShowPopup(GameHost.Find("Canvas/LevelUp").GetComponent<Fame>());
        Assert.True(play.Shown("Canvas/LevelUp"));
        play.Click("Canvas/LevelUp/Back");
        Assert.False(play.Shown("Canvas/LevelUp"));
        // Opening Credits right after the popup closes shows that the main menu takes taps again.
        play.Click("Canvas/MenuMain/Credits");
        Assert.True(play.Shown("Canvas/Credits"));
    }

    [Fact]
    public void J4_Garage_SelectedBusIsKeptAfterARestart()
    {
        // The TUKTUK pref unlocks a second bus, so a right arrow from the default bus has
        // somewhere to go.
        Play play = Play.Menu(prefs: new (string, object)[] { ("bus_TUKTUK", true) });
        play.Click("Canvas/MenuMain/Garage");
        int raised = 0;
        // The handler is added after the garage opens and before the key, so raised counts only
        // this move; one arrow press is expected to raise it once over the 60-frame slide.
        GameHost.Find("Garage(Clone)").GetComponent<Garage>().OnSelectionChanged += index => raised++;
        play.Do("key RightArrow", "frames 60");
        Assert.Equal("TUKTUK", play.Text("Canvas/Garage/Name"));
        Assert.Equal(1, raised);
        play.Click("Canvas/Garage/Select");
        Assert.True(play.Shown("Canvas/MenuMain"));
        // Restart reloads from the save, so the bus name shows that Select wrote the choice and
        // did not only keep it in Settings.
        play.Restart();
        Assert.Equal("TUKTUK", Play.Settings.ActualBus.VehicleName);
    }

    [Fact]
    public void J5_Maps_LockedMapStaysLockedUnpaidAndAnUnlockedOneIsSelected()
    {
        // The scene_China pref makes the third map, CHINA at index 2, selectable, while FOREST at
        // index 1 stays locked.
        Play play = Play.Menu(prefs: new (string, object)[] { ("scene_China", 8) });
        play.Click("Canvas/MenuMain/Maps");
        Assert.Equal("CITY", play.Text("Canvas/Maps/Name"));
        // CITY is the open first map, so it shows no puzzle counter.
        Assert.False(play.Shown("Canvas/Maps/Puzzle"));

        // One map to the right is a drag of 250 pixels to the left; a shorter one snaps there,
        // easing in over a second.
        play.Do("drag -200", "frames 10");
        // Ten frames into the 200-pixel drag, the items root is expected part way along its ease
        // toward the next map, inside the given x bounds.
        Assert.InRange(GameHost.Find("Maps(Clone)/ItemsRoot").transform.position.x, -9.7f, -9f);
        play.Do("frames 50");
        Assert.Equal("FOREST", play.Text("Canvas/Maps/Name"));
        // FOREST has none of its 3 puzzle pieces, so it shows a price and BUY instead of SELECT.
        Assert.Equal("0 / 3", play.Text("Canvas/Maps/Puzzle"));
        Assert.Equal("1.99 USD", play.Text("Canvas/Maps/Price"));
        Assert.Equal("BUY", play.Text("Canvas/Maps/Select/Text"));
        play.Click("Canvas/Maps/Select");
        // The store reports the purchase as not paid, so Scenes[1] stays locked and the button
        // still reads BUY.
        Assert.True(play.Logged("[store] purchase of map_forest not paid"));
        Assert.False(Play.Settings.Scenes[1].Unlocked);
        Assert.Equal("BUY", play.Text("Canvas/Maps/Select/Text"));

        // A full 250-pixel drag moves exactly one more map, to CHINA, which its pref unlocked, so
        // the button reads SELECT.
        play.Do("drag -250", "frames 60");
        Assert.Equal("CHINA", play.Text("Canvas/Maps/Name"));
        Assert.Equal("SELECT", play.Text("Canvas/Maps/Select/Text"));
        play.Click("Canvas/Maps/Select");
        Assert.True(play.Shown("Canvas/MenuMain"));
        // Selecting CHINA writes its index, 2, to SelectedScene.
        Assert.Equal(2, PlayerPrefs.GetInt("SelectedScene"));
        Assert.True(play.Shown("RTMain/Selected Map and Vehicle/China_Preview(Clone)"));
    }

    [Fact]
    public void J6_Random_PicksOnlyUnlockedBusesAndMapsAndShowsThem()
    {
        // The first, second and last bus, and the first two maps.
        Play play = Play.Menu(prefs: new (string, object)[] { ("bus_TUKTUK", true), ("bus_DOUBLE DECKER", true), ("scene_Forest", 3) });
        // Two buses and two maps are unlocked, so the Random button shows; J2 finds it hidden with
        // one of each.
        Assert.True(play.Shown("Canvas/MenuMain/Random"));
        // Pairs of bus and map index are collected; repeats are fine, since the final check only
        // needs more than one distinct bus and more than one distinct map over six tries.
        HashSet<(int bus, int map)> picks = new HashSet<(int bus, int map)>();
        for (int i = 0; i < 6; i++)
        {
            play.Click("Canvas/MenuMain/Random");
            // The preview is rebuilt once it has faded out.
            play.Frames(30);
            GameSettings settings = Play.Settings;
            Assert.True(settings.ActualBus.Unlocked && settings.ActualScene.Unlocked);
            // The expected preview path takes the part after the first slash of each prefab path
            // and appends "(Clone)", nesting the bus under the map's spot as in J2.
            string preview = settings.ActualScene.Preview.Split('/')[1] + "(Clone)/spot/" + settings.ActualBus.MenuPrefabPath.Split('/')[1] + "(Clone)";
            Assert.True(play.Shown("RTMain/Selected Map and Vehicle/" + preview), preview + " is not in the preview");
            // The indexes of the pair just picked go into the set for the closing check.
            picks.Add((settings.SelectedBus, settings.SelectedScene));
        }
        Assert.True(picks.Select(p => p.bus).Distinct().Count() > 1 && picks.Select(p => p.map).Distinct().Count() > 1, "the random button always picks the same");
    }

    [Fact]
    public void J7_Lunchbox_PaysAndWinsACoinBus()
    {
        // 250 coins less the 200-coin lunchbox price leaves the 50 asserted on screen and in the
        // save straight after the tap, before the box opens.
        Play play = Play.Menu(prefs: new (string, object)[] { ("Coins", 250) });
        play.Click("Canvas/MenuMain/Lunchbox");
        play.Click("Canvas/Lunchbox/Boxes/Box2");
        Assert.Equal("50", play.Text("Canvas/Lunchbox/Coins"));
        Assert.Equal(50, PlayerPrefs.GetInt("Coins"));
        play.Until(() => play.Shown("Canvas/Lunchbox/Info"), 120, "the box opening");

        // At level 1 only the coin buses of rarity 1 can be won.
        string bus = play.Text("Canvas/Lunchbox/Info/Name");
        // No fame means level 1, so the prize must be one of these two buses.
        Assert.Contains(bus, new[] { "TUKTUK", "MINIVAN" });
        Assert.True(play.Shown("Canvas/Lunchbox/Info/New"));
        // The won bus is saved under "bus_" plus its name with the value 1.
        Assert.Equal(1, PlayerPrefs.GetInt("bus_" + bus));
        Assert.True(play.Logged("[analytics] UnlockedBus BusName=" + bus + ", UnlockedWith=lunchbox"));
        play.Click("Canvas/Lunchbox/Select");
        Assert.True(play.Shown("Canvas/MenuMain"));
        Assert.Equal(bus, Play.Settings.ActualBus.VehicleName);
        // Select both changes Settings and writes the new index to the SelectedBus pref.
        Assert.Equal(Play.Settings.SelectedBus, PlayerPrefs.GetInt("SelectedBus"));
    }

    [Fact]
    public void J8_FreeGift_FirstGiftIsCreditedAndTheNextCountdownStarts()
    {
        // With fc_startTime an hour back and no gifts claimed yet, the gift is ready.
        Play play = Play.Menu(prefs: new (string, object)[] { ("fc_startTime", DateTime.Now.AddHours(-1).Ticks) });
        Assert.Equal("Claim your reward", play.Text("Canvas/MenuMain/Gift/Text"));
        play.Click("Canvas/MenuMain/Gift");
        // The first gift opens without a rewarded video; J17 shows a later one needs it.
        Assert.False(play.Logged("[ads] rewarded video shown"));
        play.Click("Canvas/Gift/Open");
        play.Until(() => play.Shown("Canvas/Gift/Reward"), 120, "the gift's coins");
        Assert.Equal("300", play.Text("Canvas/Gift/Reward/Coins"));
        play.Click("Canvas/Gift/Reward/Collect");
        play.Until(() => play.Shown("Canvas/MenuMain"), 120, "the way back to the main menu");
        // One more frame after the main menu shows lets the coin text and the gift countdown
        // update.
        play.Frames(1);

        Assert.Equal("300", play.Text("Canvas/MenuMain/Coins"));
        Assert.Equal(300, PlayerPrefs.GetInt("Coins"));
        // Giftnum counts claimed gifts, so the first claim sets it to 1.
        Assert.Equal(1, PlayerPrefs.GetInt("Giftnum"));
        // The second gift comes ten minutes later.
        Assert.StartsWith("00:09:5", play.Text("Canvas/MenuMain/Gift/Text"));
        // While the countdown runs, the gift button cannot be pressed.
        Assert.False(Menus.Pressable("Canvas/MenuMain/Gift"));
    }

    [Fact]
    public void J9_LevelUpAndUnlocks_ShownBackInTheMenuAfterARun()
    {
        // Five fame short of level 3, and one puzzle piece short of FOREST: the seed-1 run brings both.
        Play play = Play.Menu(prefs: new (string, object)[] { ("Fame", 295), ("roulades", 5), ("scene_Forest", 2) });
        // Run starts a game, and Until plays it until both the level and the map unlock have
        // landed.
        play.Run();
        play.Until(() => Play.Settings.Level == 3 && Play.Settings.Scenes[1].Unlocked, 1500, "level 3 and FOREST");
        play.Click("Canvas/HUD/Pause");
        play.Click("Canvas/Pause/MainMenu");

        play.Until(() => play.Shown("Canvas/MapUnlocked"), 60, "the map unlocked screen");
        Assert.Equal("FOREST Unlocked", play.Text("Canvas/MapUnlocked/Name"));
        // Unlocking FOREST also unlocks PANDA BUS, named on the map screen and set in Settings.
        Assert.Equal("Unlocked bus: PANDA BUS", play.Text("Canvas/MapUnlocked/Description"));
        Assert.True(Play.Settings.GetBus("PANDA BUS").Unlocked);
        // The level-up popup shows for a frame before the bus unlocked screen covers it.
        Assert.True(play.Host.Click("Canvas/MapUnlocked/Back"));

        // The screens follow one another: map unlocked, then, after its Back, the level-up popup,
        // then the bus unlocked screen with no further tap.
        play.Until(() => play.Shown("Canvas/LevelUp"), 5, "the level-up popup");
        Assert.Equal("3", play.Text("Canvas/LevelUp/Level"));
        // Durations grow by a ninth a level: 9 s at level 1, 11 s at level 3.
        Assert.Equal("DURATION: 11.00 sec", play.Text("Canvas/LevelUp/Magnet"));
        Assert.Equal("DURATION: 11.00 sec", play.Text("Canvas/LevelUp/Shield"));
        Assert.Equal("DURATION: 11.00 sec", play.Text("Canvas/LevelUp/Doubler"));

        // The fire truck waits for level 3.
        play.Until(() => play.Shown("Canvas/VehicleUnlocked"), 5, "the bus unlocked screen");
        // Reaching level 3 unlocks FIRE TRUCK and saves its pref as 1.
        Assert.Equal("FIRE TRUCK Unlocked", play.Text("Canvas/VehicleUnlocked/Name"));
        Assert.Equal(1, PlayerPrefs.GetInt("bus_FIRE TRUCK"));
    }

    [Fact]
    public void J10_Options_SwitchesLoginAndLastCloudSave()
    {
        Play play = Play.Menu();
        play.Click("Canvas/MenuMain/Options");
        // Music starts on; one tap writes 0 to "music" and drops MusicVol to -80, the mixer's
        // muted floor.
        Assert.True(play.Shown("Canvas/Options/Music/On"));
        play.Click("Canvas/Options/Music");
        Assert.True(play.Shown("Canvas/Options/Music/Off"));
        Assert.Equal(0, PlayerPrefs.GetInt("music"));
        Assert.Equal(-80f, Menus.Volume("MusicVol"));
        // Sound goes off and then back on; on writes 1 and restores soundVol to 0.
        play.Click("Canvas/Options/Sound");
        Assert.Equal(-80f, Menus.Volume("soundVol"));
        play.Click("Canvas/Options/Sound");
        Assert.True(play.Shown("Canvas/Options/Sound/On"));
        Assert.Equal(1, PlayerPrefs.GetInt("sound"));
        Assert.Equal(0f, Menus.Volume("soundVol"));
        play.Click("Canvas/Options/Notification");
        // One tap turns notifications off, writing 0.
        Assert.Equal(0, PlayerPrefs.GetInt("notification"));

        // The menu signed in at the start; a logout lasts through its later visits.
        Assert.Equal("Logout", play.Text("Canvas/Options/Login/Text"));
        play.Click("Canvas/Options/Login");
        Assert.Equal("Login", play.Text("Canvas/Options/Login/Text"));
        Assert.Equal(0, PlayerPrefs.GetInt("GSMlogin"));
        play.Click("Canvas/Options/Back");
        play.Click("Canvas/MenuMain/Options");
        // Coming back to Options must not sign in again after a logout.
        Assert.False(PlayGameServices.isSignedIn());
        Assert.Equal("Login", play.Text("Canvas/Options/Login/Text"));
        play.Click("Canvas/Options/Login");
        Assert.Equal("Logout", play.Text("Canvas/Options/Login/Text"));
        Assert.Equal(1, PlayerPrefs.GetInt("GSMlogin"));

        play.Click("Canvas/Options/Back");
        play.Click("Canvas/MenuMain/CloudSave");
        play.Click("Canvas/WaitPopup/OK");
        // LastSaveToCloud holds DateTime ticks, so the check takes it to be within a minute of
        // now.
        long saved = Cloudsave.LastSaveToCloud;
        Assert.True(Math.Abs(DateTime.Now.Ticks - saved) < TimeSpan.TicksPerMinute);
        // Kept in the save, so shown after a restart too.
        play.Restart();
        // The tick count must appear as text in PlayerPrefs.json in the play folder, so it
        // survives the restart.
        Assert.Contains(saved.ToString(), System.IO.File.ReadAllText(System.IO.Path.Combine(play.Folder, "PlayerPrefs.json")));
        play.Click("Canvas/MenuMain/Options");
        // Options shows the saved ticks as a DateTime in the "g" pattern, the culture's short date
        // and time.
        Assert.Equal("LAST SAVE: " + new DateTime(saved).ToString("g"), play.Text("Canvas/Options/LastSave"));
    }

    [Fact]
    public void J11_CloudSaveAndLoad_ProgressComesBackFromTheCloud()
    {
        Play play = Play.Menu(prefs: new (string, object)[] { ("Coins", 450), ("Fame", 150) });
        play.Click("Canvas/MenuMain/CloudSave");
        Assert.Equal("Your progress is saved to the cloud.", play.Text("Canvas/WaitPopup/Message"));
        play.Click("Canvas/WaitPopup/OK");
        Assert.False(play.Shown("Canvas/WaitPopup"));

        Play.Settings.Coins = 5;
        Play.Settings.Fame = 0;
        // Overwriting and saving locally means 450 coins and 150 fame can only come back from the
        // cloud copy.
        Play.Settings.Save();
        play.Click("Canvas/MenuMain/CloudLoad");
        Assert.Equal("Your progress is loaded from the cloud.", play.Text("Canvas/WaitPopup/Message"));
        play.Click("Canvas/WaitPopup/OK");
        Assert.Equal("450", play.Text("Canvas/MenuMain/Coins"));
        Assert.Equal("2", play.Text("Canvas/MenuMain/Level"));
        // Written to the device too.
        Assert.Equal(450, PlayerPrefs.GetInt("Coins"));
        Assert.Equal(150, PlayerPrefs.GetInt("Fame"));
    }

    [Fact]
    public void J12_GameServices_AchievementAndScoreOfARunAreListed()
    {
        Play play = Play.Menu(prefs: new (string, object)[] { ("roulades", 5) });
        play.Run();
        // The run must score before the bus is killed, so the score submitted is not zero.
        play.Until(() => ScoreController.Instance.totalScore >= 5, 600, "some points");
        // What a hit on an empty bus does.
        BusController.Instance.Kill();
        play.Until(() => play.Shown("Canvas/Continue"), 120, "the continue menu");
        play.Click("Canvas/Continue/NoThanks");
        play.Until(() => play.Shown("Canvas/Results"), 60, "the results");
        // The score is read once the results show; the submit log must carry that value.
        int score = ScoreController.Instance.totalScore;
        Assert.True(play.Logged("[games] score " + score + " submitted to LEADERBOARD_CITY"));
        play.Click("Canvas/Results/Panel/Collect");
        play.Until(() => play.Shown("Canvas/MenuMain"), 600, "the main menu");

        play.Click("Canvas/MenuMain/Achievements");
        // Achievements print on one line, which must include this id after the run.
        Assert.Contains(play.Printed, line => line.StartsWith("[games] achievements: ") && line.Contains("ACHIEVEMENT_ID_ZDAR_BUST"));
        play.Click("Canvas/MenuMain/Leaderboard");
        // The leaderboard listing must report the same score that was submitted.
        Assert.True(play.Logged("[games] leaderboards: LEADERBOARD_CITY = " + score));
    }

    [Fact]
    public void J13_Notifications_AskedAfterTheSecondGiftThenRemindersOnPause()
    {
        // Giftnum 2 means two gifts claimed, which is expected to bring up the notification
        // question as the menu starts.
        Play play = Play.Menu(prefs: new (string, object)[] { ("Giftnum", 2) });
        Assert.True(play.Shown("Canvas/Notification"));
        play.Click("Canvas/Notification/Yes");
        // Two frames let the question close before it is checked.
        play.Frames(2);
        Assert.False(play.Shown("Canvas/Notification"));
        Assert.Equal(1, PlayerPrefs.GetInt("notification"));
        Assert.True(Play.Settings.notificationAsked);

        play.Do("pause on");
        // The gift reminder is expected at entry 1 of the pending notifications once the game
        // pauses.
        AndroidNotificationConfiguration gift = EtceteraAndroid.Pending[1];
        Assert.Equal("Grab your free gift.", gift.title);
        // The third gift's half hour, less what has passed.
        Assert.InRange(gift.secondsFromNow, 1790, 1800);

        // A pause in a run schedules them too.
        play.Do("pause off");
        // Reminder lines are counted before the run, so the pause in the run must add exactly one
        // more.
        int scheduled = play.Printed.Count(line => line.StartsWith("[notifications] #1"));
        play.Run();
        play.Do("pause on");
        Assert.Equal(scheduled + 1, play.Printed.Count(line => line.StartsWith("[notifications] #1")));
    }

    [Fact]
    public void J14_QuitAndCredits_CreditsScrollAndQuitAsksFirst()
    {
        Play play = Play.Menu();
        play.Click("Canvas/MenuMain/Credits");
        ScrollRect scroll = GameHost.Find("Canvas/Credits/Scroll").GetComponent<ScrollRect>();
        // Taking sixty frames as one second, a twentieth of the text a second leaves the position
        // near 0.95.
        play.Frames(60);
        // A twentieth of the text a second, then from the top again.
        Assert.InRange(scroll.verticalNormalizedPosition, 0.94f, 0.96f);
        // Twenty-one seconds in all is one full pass plus a twentieth, so the text has started
        // again and the position is expected back near the top.
        play.Frames(1200);
        Assert.InRange(scroll.verticalNormalizedPosition, 0.9f, 1f);
        play.Click("Canvas/Credits/Back");

        // Escape asks first (its NO is played in J3).
        play.Do("key Escape");
        // Escape alone must not request a quit; only the popup's YES does.
        Assert.False(EngineHost.QuitRequested);
        play.Do("click Canvas/Quit/Yes");
        Assert.Contains("the game quit", play.Printed);
    }

    [Fact]
    public void J15_MoreGames_OpensOnlyWithAConnection()
    {
        Play play = Play.Menu();
        play.Click("Canvas/MenuMain/MoreGames");
        Assert.True(play.Logged("[more games] panel opened"));
        // The frame after the connection drops lets the button notice it.
        play.Do("net off", "frames 1");
        Assert.False(Menus.Pressable("Canvas/MenuMain/MoreGames"));
    }

    [Fact]
    public void J16_Debug_ButtonsChangeTheSave()
    {
        // The debug flag shows the debug buttons that J2 finds hidden in a release build.
        Play play = Play.Menu(debug: true, prefs: new (string, object)[] { ("Coins", 100), ("Fame", 150) });
        play.Click("Canvas/MenuMain/Debug/FreeTestCoins");
        // FreeTestCoins adds 5000, so 100 becomes 5100 on screen and in the save.
        Assert.Equal("5100", play.Text("Canvas/MenuMain/Coins"));
        Assert.Equal(5100, PlayerPrefs.GetInt("Coins"));
        play.Click("Canvas/MenuMain/Debug/UnlockAll");
        Assert.All(Play.Settings.Buses, bus => Assert.True(bus.Unlocked, bus.VehicleName));
        Assert.All(Play.Settings.Scenes, map => Assert.True(map.Unlocked, map.Name));
        play.Click("Canvas/MenuMain/Debug/GodMode");
        Assert.True(Play.Settings.debugGoodmode);

        // Reset returns to a fresh save: no coins, level 1, one bus and one map unlocked.
        play.Click("Canvas/MenuMain/Debug/Reset");
        Assert.Equal("0", play.Text("Canvas/MenuMain/Coins"));
        Assert.Equal("1", play.Text("Canvas/MenuMain/Level"));
        Assert.Equal(1, Play.Settings.unlockedBusNum);
        Assert.Equal(1, Play.Settings.unlockedSceneNum);
    }

    [Fact]
    public void J17_Analytics_SessionsGamesAndVideosAreCountedSavedAndReported()
    {
        // Giftnum 1 makes the next gift a later one, which is not free, and fc_startTime an hour
        // back makes it claimable now.
        Play play = Play.Menu(prefs: new (string, object)[] { ("Giftnum", 1), ("notifAsked", 1), ("roulades", 5), ("fc_startTime", DateTime.Now.AddHours(-1).Ticks) });
        Assert.Contains(FacebookAndroid.Events, e => e.Name == "FirstTimeStarted");
        Assert.Contains(FacebookAndroid.Events, e => e.Name == "SessionStartedEvent");

        // A later gift costs a video.
        play.Click("Canvas/MenuMain/Gift");
        Assert.True(play.Logged("[ads] rewarded video shown: Gift"));
        Assert.Contains(FacebookAndroid.Events, e => e.Name == "VideoAdDoubleCoin");
        play.Click("Canvas/Gift/Back");

        // A game from PLAY and one restarted from the results count as played.
        play.Run();
        BusController.Instance.Kill();
        play.Until(() => play.Shown("Canvas/Continue"), 120, "the continue menu");
        play.Click("Canvas/Continue/NoThanks");
        play.Until(() => play.Shown("Canvas/Results"), 60, "the results");
        play.Click("Canvas/Results/Panel/Restart");
        Assert.Contains(FacebookAndroid.Events, e => e.Name == "GamePlayStarted");

        // A focus lost and regained at once (an overlay) is no time away.
        int focusBacks = FacebookAndroid.Events.Count(e => e.Name == "FocusBack");
        // Both focus events are in one Do with no frame between them, so no FocusBack event may be
        // added.
        play.Do("focus off", "focus on");
        Assert.Equal(focusBacks, FacebookAndroid.Events.Count(e => e.Name == "FocusBack"));

        // Slots 6, 7 and 18: sessions, games played, videos for coins.
        string[] saved = Menus.AnalyticsSlots();
        // The slots are compared as text: one session, two games (the run and its restart) and one
        // video (the gift).
        Assert.Equal(("1", "2", "1"), (saved[6], saved[7], saved[18]));
    }
}

/// <summary>What the menu tests read off the screen, the mixer and the save.</summary>
public static class Menus
{
    /// <summary>Whether a tap on the button at the path would press it.</summary>
    public static bool Pressable(string path)
    {
        GameObject go = GameHost.Find(path);
        // A path with no object gives false instead of failing; otherwise the engine host decides
        // whether the object's Selectable would take a click.
        return go != null && EngineHost.CanClick(go.GetComponent<Selectable>());
    }

    public static float Volume(string parameter)
    {
        float value;
        // GetFloat reports false for a name the mixer has not exposed, so a wrong name fails here
        // instead of reading as 0.
        Assert.True(CoreContent.Mixer.GetFloat(parameter, out value), parameter + " was never set");
        return value;
    }

    /// <summary>UserAnalytics' counters as saved in "AnalyticsData".</summary>
    public static string[] AnalyticsSlots()
    {
        // The "AnalyticsData" pref holds JSON, which MiniJSON_Old decodes into a Hashtable whose
        // "UAS" entry is an ArrayList of counters.
        System.Collections.Hashtable data = (System.Collections.Hashtable)MiniJSON_Old.JsonDecode(PlayerPrefs.GetString("AnalyticsData"));
        // Each counter is turned into text, so slots compare as strings whatever number type the
        // decoder produced.
        return ((System.Collections.ArrayList)data["UAS"]).Cast<object>().Select(o => o.ToString()).ToArray();
    }
}
