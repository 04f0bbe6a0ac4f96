// The rules the Menu scene's jobs rest on, grouped by part: the settings and save (GameSettings),
// the main menu, the lunchbox, the store, the ads, the game services and cloud save, the options,
// the notifications and the analytics.
using System;
using System.IO;
using System.Linq;
using BillingStandIn;
using Prime31;
using StandIn;
using UnityEngine;
using Xunit;

public class MenuRulesTests
{
    // ---- GameSettings ----

    [Fact]
    public void Level_FollowsTheFameThresholdsAndTheMenuShowsTheProgressInIt()
    {
        Play play = Play.Menu();
        // Thresholds 100, 300, ... 4500, 5500; level 10 is the last and shows the fame alone.
        foreach ((int fame, string level, string progress) in new[] { (0, "1", "0/100"), (100, "1", "100/100"), (101, "2", "1/200"), (4500, "9", "900/900"), (4501, "10", "4501"), (99999, "10", "99999") })
        {
            Play.Settings.Fame = fame;
            // The main menu reads the level when it shows.
            play.Click("Canvas/MenuMain/Options");
            play.Click("Canvas/Options/Back");
            Assert.Equal((level, progress), (play.Text("Canvas/MenuMain/Level"), play.Text("Canvas/MenuMain/Fame")));
        }
    }

    [Fact]
    public void LevelUp_UnlocksAStageLockedBusOnItsStage()
    {
        // LIMO waits for stage 15, the map generator's (a stage ahead of the bus): there, in a run
        // from the stage a continue would hand over, a kid brings level 2.
        Play play = Play.Menu(prefs: new (string, object)[] { ("Fame", 100) });
        play.Run(() => Play.Settings.StartStage = 14);
        Road.Clear(6);
        play.Board(1);
        Assert.Equal(2, Play.Settings.Level);
        Assert.Equal(15, MapGenerator.Instance.CurrentStage);
        play.Click("Canvas/HUD/Pause");
        play.Click("Canvas/Pause/MainMenu");
        play.WaitForTap();
        play.Click("Canvas/TapToContinue");
        play.Until(() => play.Shown("Canvas/VehicleUnlocked"), 120, "the bus unlocked screen");
        Assert.Equal("LIMO Unlocked", play.Text("Canvas/VehicleUnlocked/Name"));
        Assert.Equal(1, PlayerPrefs.GetInt("bus_LIMO"));
    }

    [Fact]
    public void Selection_SavedBusWrapsAroundAndSavedMapIsClamped()
    {
        // Eight buses and three maps: a saved index past either end still names one of them.
        Play.Menu(prefs: new (string, object)[] { ("SelectedBus", -1), ("SelectedScene", 9) });
        Assert.Equal("DOUBLE DECKER", Play.Settings.ActualBus.VehicleName);
        Assert.Equal("CHINA", Play.Settings.ActualScene.Name);
        Play.Settings.SelectedBus = 8;
        Play.Settings.SelectedScene = -1;
        Assert.Equal(("SCHOOL BUS", "CITY"), (Play.Settings.ActualBus.VehicleName, Play.Settings.ActualScene.Name));
    }

    [Fact]
    public void PuzzlePieces_TooManyAreIgnoredAndTheLastOneUnlocksTheMapAndItsBus()
    {
        Play play = Play.Menu(prefs: new (string, object)[] { ("scene_China", 6) });
        GameSettings settings = Play.Settings;
        settings.AddScenePuzzlePiece(2, 3);
        settings.AddScenePuzzlePiece(2, -1);
        Assert.False(settings.Scenes[2].Unlocked);
        Assert.Equal(6, PlayerPrefs.GetInt("scene_China"));
        settings.AddScenePuzzlePiece("CHINA", 2);
        Assert.True(settings.Scenes[2].Unlocked);
        Assert.Equal(8, PlayerPrefs.GetInt("scene_China"));
        Assert.True(play.Logged("[analytics] UnlockedScene SceneName=CHINA, UnlockedWith=puzzle"));

        // A picked-up piece goes to FOREST until it is complete, which brings the panda bus.
        for (int i = 0; i < 3; i++)
        {
            Assert.False(settings.Scenes[1].Unlocked);
            settings.AddPuzzlePieceToRandomScene();
            Assert.Equal("FOREST", settings.RandomScene.Name);
        }
        Assert.True(settings.Scenes[1].Unlocked);
        Assert.True(settings.GetBus("PANDA BUS").Unlocked);
        Assert.Equal(1, PlayerPrefs.GetInt("bus_PANDA BUS"));

        // With every map complete, a piece has nowhere to go.
        settings.AddPuzzlePieceToRandomScene();
        Assert.Equal((3, 8), (PlayerPrefs.GetInt("scene_Forest"), PlayerPrefs.GetInt("scene_China")));
    }

    [Fact]
    public void Buses_SortedBySeatsFoundByNameAndTheSecondUnlockedIsAnAchievement()
    {
        Play play = Play.Menu();
        GameSettings settings = Play.Settings;
        // Saved indices mean the buses in seat order.
        Assert.Equal(new[] { 8, 8, 10, 10, 10, 12, 12, 14 }, settings.Buses.Select(b => b.SpotNum));
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6, 7 }, settings.Buses.Select(b => settings.GetBusIndexByName(b.VehicleName)));

        settings.UnlockBus("MINIVAN");
        Assert.True(play.Logged("[games] achievement unlocked: YOUR_ACHIEVEMENT_ID_BUS_BUYER_1"));
        Assert.Equal(1, PlayerPrefs.GetInt("bus_MINIVAN"));
        settings.UnlockBus("TUKTUK");
        Assert.Equal(1, play.Printed.Count(l => l.StartsWith("[games] achievement unlocked: YOUR_ACHIEVEMENT_ID_BUS_BUYER")));
    }

    [Theory]
    [InlineData("Adreno (TM) 306", eQualitySettings.Low)]
    [InlineData("Adreno (TM) 330", eQualitySettings.Mid)]
    [InlineData("Adreno (TM) 510", eQualitySettings.Mid)]
    [InlineData("Adreno (TM) 418", eQualitySettings.High)]
    [InlineData("PowerVR SGX 544MP", eQualitySettings.Low)]
    [InlineData("PowerVR Rogue GE8320", eQualitySettings.Mid)]
    [InlineData("PowerVR Rogue Hood", eQualitySettings.High)]
    [InlineData("Mali-T860", eQualitySettings.High)]
    [InlineData("Mali-T720", eQualitySettings.Mid)]
    [InlineData("Mali-400 MP", eQualitySettings.Low)]
    [InlineData("NVIDIA Tegra X1", eQualitySettings.Low)]
    public void Quality_FollowsTheGpuName(string gpu, eQualitySettings tier)
    {
        GameHost host = new GameHost(Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")), 1, false, gpu) { Output = line => { } };
        EngineHost.Log = line => { };
        host.Start();
        Assert.Equal(tier, GameSettings.Instance.Quality);
        // The shaders see exactly that tier.
        Assert.Equal(new[] { tier == eQualitySettings.Low, tier == eQualitySettings.Mid, tier == eQualitySettings.High },
            new[] { "QUALITY_LOW", "QUALITY_MID", "QUALITY_HIGH" }.Select(Shader.IsKeywordEnabled));
    }

    // ---- The free gift ----

    [Fact]
    public void Gift_LaterGiftsGiveTenToFortyNineTimesTenAndWaitTheLastInterval()
    {
        // A sixth gift, past the list of intervals.
        Play play = Play.Menu(prefs: new (string, object)[] { ("Giftnum", 5), ("notifAsked", 1), ("Coins", 7), ("fc_startTime", DateTime.Now.AddHours(-3).Ticks) });
        play.Click("Canvas/MenuMain/Gift");
        play.Click("Canvas/Gift/Open");
        play.Until(() => play.Shown("Canvas/Gift/Reward"), 120, "the gift's coins");
        int coins = int.Parse(play.Text("Canvas/Gift/Reward/Coins"));
        Assert.InRange(coins, 100, 490);
        Assert.Equal(0, coins % 10);
        Assert.Equal(7 + coins, PlayerPrefs.GetInt("Coins"));
        Assert.StartsWith("NEXT GIFT READY IN: 01:59:5", play.Text("Canvas/Gift/NextGift"));
    }

    // The second gift, after its video, gives 30 like the first: Giftmenu counts the gift in
    // OpenedGiftsNum before GameSettings.ClaimFreeCoin reads it.
    [Fact]
    public void Gift_SecondGiftGivesThirtyLikeTheFirst()
    {
        Play play = Play.Menu(prefs: new (string, object)[] { ("Giftnum", 1), ("fc_startTime", DateTime.Now.AddHours(-1).Ticks) });
        play.Click("Canvas/MenuMain/Gift");
        play.Click("Canvas/Gift/Open");
        play.Until(() => play.Shown("Canvas/Gift/Reward"), 120, "the gift's coins");
        Assert.Equal("300", play.Text("Canvas/Gift/Reward/Coins"));
    }

    // ---- The main menu ----

    [Fact]
    public void MainMenu_InterstitialOnEverySecondVisitAfterAGame()
    {
        Play play = Play.Menu(prefs: new (string, object)[] { ("roulades", 5) });
        for (int visit = 1; visit <= 2; visit++)
        {
            Assert.False(play.Logged("[ads] interstitial shown"));
            play.Run();
            play.Click("Canvas/HUD/Pause");
            play.Click("Canvas/Pause/MainMenu");
            play.Until(() => play.Shown("Canvas/MenuMain"), 600, "the main menu");
        }
        Assert.True(play.Logged("[ads] interstitial shown: Every"));
        Assert.Equal(0, IronsourceManager.Instance.MenuCount);
    }

    // ---- The lunchbox ----

    [Fact]
    public void Lunchbox_NeverGivesABusAboveTheLevelAndNewOnlyForOneNotOwned()
    {
        // Level 1 with both rarity-1 coin buses owned: every box holds one of them, not new.
        Play play = Play.Menu(prefs: new (string, object)[] { ("Coins", 1600), ("bus_TUKTUK", true), ("bus_MINIVAN", true) });
        for (int i = 0; i < 8; i++)
        {
            play.Click("Canvas/MenuMain/Lunchbox");
            play.Click("Canvas/Lunchbox/Boxes/Box1");
            play.Until(() => play.Shown("Canvas/Lunchbox/Info"), 120, "the box opening");
            Assert.Contains(play.Text("Canvas/Lunchbox/Info/Name"), new[] { "TUKTUK", "MINIVAN" });
            Assert.False(play.Shown("Canvas/Lunchbox/Info/New"));
            play.Click("Canvas/Lunchbox/Back");
        }
        Assert.Equal(0, PlayerPrefs.GetInt("Coins"));
        Assert.Equal(3, Play.Settings.unlockedBusNum);
    }

    // ---- The store ----

    [Fact]
    public void Store_BuyingAnswersUnpaidWhileTheQueryUnlocksABoughtBusAndPricesTheRest()
    {
        Play play = Play.Menu();
        // The one place a product is bought: the store's query then reports it purchased.
        Store.MarkPurchased("bus_minivan");
        play.Click("Canvas/MenuMain/Garage");
        Assert.True(Play.Settings.GetBus("MINIVAN").Unlocked);
        Assert.Equal(1, PlayerPrefs.GetInt("bus_MINIVAN"));

        play.Do("key RightArrow", "frames 60");
        Assert.Equal("TUKTUK", play.Text("Canvas/Garage/Name"));
        Assert.Equal("Reach level 1 to get the chance to win this bus or Get it for 0.99 USD", play.Text("Canvas/Garage/Unlock"));
        Assert.Equal("BUY", play.Text("Canvas/Garage/Select/Text"));
        play.Click("Canvas/Garage/Select");
        Assert.True(play.Logged("[store] purchase of bus_tuktuk not paid"));
        Assert.False(Play.Settings.GetBus("TUKTUK").Unlocked);
        Assert.Equal("BUY", play.Text("Canvas/Garage/Select/Text"));

        play.Do("key RightArrow", "frames 60");
        Assert.Equal("MINIVAN", play.Text("Canvas/Garage/Name"));
        Assert.Equal("SELECT", play.Text("Canvas/Garage/Select/Text"));
    }

    // ---- The ads ----

    [Fact]
    public void RewardedVideo_RefusedOfflineAndOfferedAgainOnceBackOnline()
    {
        Play play = Play.Menu();
        bool? answer = null;
        play.Do("net off");
        IronsourceManager.Instance.ShowRewardedVideo("Gift", watched => answer = watched);
        Assert.False(answer);
        Assert.False(play.Logged("[ads] rewarded video shown"));

        play.Do("net on");
        IronsourceManager.Instance.ShowRewardedVideo("Gift", watched => answer = watched);
        Assert.True(answer);
        Assert.True(play.Logged("[ads] rewarded video shown: Gift"));
    }

    // ---- Game services and cloud save ----

    [Fact]
    public void GameServices_LoginRememberedOnlyWhenItWorksAndNothingIsSentSignedOut()
    {
        Play play = Play.Menu();
        Assert.Equal(1, PlayerPrefs.GetInt("GSMlogin"));
        play.Do("net off");
        play.Click("Canvas/MenuMain/Options");
        play.Click("Canvas/Options/Login");
        Assert.Equal(0, PlayerPrefs.GetInt("GSMlogin"));
        // Without a connection signing in fails.
        play.Click("Canvas/Options/Login");
        Assert.Equal("Login", play.Text("Canvas/Options/Login/Text"));
        Assert.Equal(0, PlayerPrefs.GetInt("GSMlogin"));
        play.Click("Canvas/Options/Back");
        Assert.False(Menus.Pressable("Canvas/MenuMain/Achievements"));
        Play.Settings.UnlockBus("TUKTUK");
        Assert.False(play.Logged("[games] achievement unlocked"));

        // Back online but signed out: the lists wait for a login.
        play.Do("net on", "frames 1");
        Assert.False(Menus.Pressable("Canvas/MenuMain/Leaderboard"));
    }

    [Fact]
    public void CloudSave_RefusedOfflineOrSignedOutAndNothingToLoadAtFirst()
    {
        Play play = Play.Menu();
        play.Click("Canvas/MenuMain/CloudLoad");
        Assert.Equal("There is no saved game in the cloud yet.", play.Text("Canvas/WaitPopup/Message"));
        play.Click("Canvas/WaitPopup/OK");

        play.Do("net off");
        play.Click("Canvas/MenuMain/CloudSave");
        Assert.Equal("No internet connection.", play.Text("Canvas/WaitPopup/Message"));
        play.Click("Canvas/WaitPopup/OK");

        play.Do("net on");
        PlayGameServices.signOut();
        play.Click("Canvas/MenuMain/CloudSave");
        Assert.Equal("Please log in to the game services first.", play.Text("Canvas/WaitPopup/Message"));
        play.Click("Canvas/WaitPopup/OK");
        Assert.Null(PlayGameServices.loadGame());
    }

    // ---- Options ----

    [Fact]
    public void Switches_ComeBackAfterARestartAndTheFocusAppliesThem()
    {
        Play play = Play.Menu(prefs: new (string, object)[] { ("music", 0) });
        Assert.Equal((-80f, 0f), (Menus.Volume("MusicVol"), Menus.Volume("soundVol")));
        play.Do("focus off");
        Assert.Equal((-80f, -80f), (Menus.Volume("MusicVol"), Menus.Volume("soundVol")));
        play.Do("focus on");
        Assert.Equal((-80f, 0f), (Menus.Volume("MusicVol"), Menus.Volume("soundVol")));

        play.Click("Canvas/MenuMain/Options");
        Assert.True(play.Shown("Canvas/Options/Music/Off"));
        play.Click("Canvas/Options/Music");
        play.Click("Canvas/Options/Sound");
        play.Restart();
        Assert.Equal((0f, -80f), (Menus.Volume("MusicVol"), Menus.Volume("soundVol")));
        play.Click("Canvas/MenuMain/Options");
        Assert.True(play.Shown("Canvas/Options/Music/On"));
        Assert.True(play.Shown("Canvas/Options/Sound/Off"));
    }

    // ---- Notifications ----

    [Theory]
    // Off: nothing.
    [InlineData(0, "B**", 3, "", null, null)]
    // BUS with two letters missing, FOREST complete: the word reminder.
    [InlineData(1, "B**", 3, "1 2", "Daily Wordgame.", "only 2 letters")]
    // FOREST two pieces short: the map reminder takes the word's place.
    [InlineData(1, "B**", 1, "1 2", "New map is almost unlocked.", "only 2 puzzle pieces")]
    // No letter missing, or four or more: no word reminder.
    [InlineData(1, "BUS", 3, "1", null, null)]
    [InlineData(1, "*******", 3, "1", null, null)]
    public void Reminders_OnPauseFollowTheGiftTheWordAndThePuzzles(int notification, string letters, int forestPieces, string codes, string title, string text)
    {
        // Word 1 is BUS, word 5 TEACHER; a '*' is a letter still missing.
        Play play = Play.Menu(prefs: new (string, object)[] { ("notification", notification), ("Giftnum", 1), ("wordIndex", letters.Length == 7 ? 5 : 1), ("collectedLetters", letters), ("scene_Forest", forestPieces) });
        play.Do("pause on");
        Assert.Equal(codes, string.Join(" ", EtceteraAndroid.Pending.Keys.OrderBy(k => k)));
        if (title != null)
        {
            Assert.Equal(title, EtceteraAndroid.Pending[2].title);
            Assert.Contains(text, EtceteraAndroid.Pending[2].subtitle);
        }
        if (notification == 1)
        {
            // The second gift's ten minutes, less what has passed.
            Assert.InRange(EtceteraAndroid.Pending[1].secondsFromNow, 590, 600);
        }
    }

    // ---- Analytics ----

    [Fact]
    public void Analytics_CountersAreKeptAcrossARestart()
    {
        Play play = Play.Menu(prefs: new (string, object)[] { ("Giftnum", 1), ("notifAsked", 1), ("fc_startTime", DateTime.Now.AddHours(-1).Ticks) });
        // A video for a gift, then a restart: one session more, on the same day, the videos kept
        // (slots 5, 6 and 18).
        play.Click("Canvas/MenuMain/Gift");
        string[] before = Menus.AnalyticsSlots();
        Assert.Equal(("0", "1", "1"), (before[5], before[6], before[18]));
        play.Restart();
        string[] after = Menus.AnalyticsSlots();
        Assert.Equal(("1", "2", before[18]), (after[5], after[6], after[18]));
        // The device is reported once; a later session reports the time away.
        Assert.DoesNotContain(FacebookAndroid.Events, e => e.Name == "FirstTimeStarted");
        Assert.Contains(FacebookAndroid.Events, e => e.Name == "SinceLastPlayed");
    }
}
