// The rules the level jobs rest on (map layouts, lane changes, damage, score, pickups, continue,
// daily word, driver messages, sound), each reached in a run played through host/.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test opens the menu with Play.Menu, optionally seeding stored prefs, then plays a run
/// through the play and Road helpers and asserts on the game's own objects, HUD texts or printed
/// log lines.
/// </summary>
public class LevelRulesTests
{
    // Layouts of six tiles each, so that a stage's length tells how many it holds; the Starter's
    // "Bridge" is no tile type.
    private const string Layouts = @"<MapDatas>
  <Easy><Sets><Tile type='Middle' kids='1'/><Tile type='Middle' kids='1'/><Tile type='Middle' kids='1'/><Tile type='LeftOnly' kids='1'/><Tile type='LeftOnly' kids='1'/><Tile type='RightBarrier' kids='1'/></Sets></Easy>
  <Medium><Sets><Tile type='Junction' kids='1'/><Tile type='Free' kids='1'/><Tile type='Free' kids='1'/><Tile type='Free' kids='1'/><Tile type='FreeFlipped' kids='1'/><Tile type='Free' kids='1'/></Sets></Medium>
  <Hard><Sets><Tile type='FrontTraffic' kids='1'/><Tile type='Free' kids='1'/><Tile type='Free' kids='1'/><Tile type='Free' kids='1'/><Tile type='FreeFlipped' kids='1'/><Tile type='Free' kids='1'/></Sets></Hard>
  <School><Sets><Tile type='Free' kids='1'/><Tile type='SchoolZone' kids='0'/><Tile type='Free' kids='1'/></Sets></School>
  <Tutorial><Sets><Tile type='Free' kids='1'/></Sets></Tutorial>
  <Starter><Sets><Tile type='Free' kids='0'/><Tile type='Bridge' kids='0'/><Tile type='FreeFlipped' kids='1'/><Tile type='Free' kids='1'/></Sets></Starter>
</MapDatas>";

    /// <summary>
    /// The tile sequence each difficulty's six Layouts entries are expected to show, in Shown's
    /// naming, e.g. Medium's FreeFlipped shows as "FreeTile~"; only the keys a test row names are
    /// present, and Parts[t] throws for any other.
    /// </summary>
    private static readonly Dictionary<string, string> Parts = new Dictionary<string, string>
    {
        // Runs of a type show their opening, running and closing variants.
        { "Easy", "MiddleStart Middle MiddleEnd LeftOnlyStart LeftOnlyEnd RightBarrier" },
        { "Medium", "Junction FreeTile FreeTile FreeTile FreeTile~ FreeTile" },
        { "Hard", "FrontTraffic FreeTile FreeTile FreeTile FreeTile~ FreeTile" },
    };

    /// <summary>The shown variant of a placed tile; "~" when its kids stand in the flipped lane.</summary>
    private static string Shown(TileActivator tile)
    {
        // Single throws unless exactly one Tile sits under the placed tile, so a tile holding no
        // variant or two fails the test here.
        Tile shown = tile.GetComponentsInChildren<Tile>().Single();
        // The lane is judged by the parent of the first kid position only; a tile with no kid
        // positions (kids='0') is never marked flipped.
        bool flipped = shown.kidsPositions.Length > 0 && shown.kidsPositions[0].pos.parent.name == "kidPositions_flipped";
        // Stripping "(Clone)" leaves the bare object name, so "SchoolTile(Clone)" compares as
        // "SchoolTile".
        return shown.name.Replace("(Clone)", "") + (flipped ? "~" : "");
    }

    /// <summary>
    /// Rows pair a start stage with the number of six-tile layouts expected and the difficulties
    /// each layout may come from; in the last row each group may match either Medium or Hard.
    /// </summary>
    [Theory]
    [InlineData(0, 2, "Easy")]
    [InlineData(5, 4, "Medium")]
    [InlineData(9, 5, "Medium Hard")]
    public void MapGenerator_StageIsStarterThenLayoutsByDifficultyThenSchool(int startStage, int parts, string types)
    {
        Play play = Play.Menu();
        // The level scene as it is, holding these layouts.
        EngineHost.RegisterScene("City", 2, () =>
        {
            LevelScene.BuildScene();
            GameHost.Find("MapGenerator").GetComponent<MapGenerator>().MapDatas = new TextAsset(Layouts);
        });
        play.Run(() => Play.Settings.StartStage = startStage);
        // God mode lets the bus survive whatever it meets while the test waits for enough of the
        // road to be laid.
        Play.Settings.debugGoodmode = true;
        // Three tiles shown from Starter, six per layout, three from School: with parts 4 that is
        // 3 + 24 + 3 = 30.
        int count = 3 + 6 * parts + 3;
        // Keyed by z so Values come out in road order; a tile seen again on a later frame
        // overwrites its own entry, and entries stay after the tile leaves Road.Tiles.
        SortedDictionary<float, string> placed = new SortedDictionary<float, string>();
        play.Until(() =>
        {
            foreach (TileActivator tile in Road.Tiles)
            {
                placed[tile.transform.position.z] = Shown(tile);
            }
            return placed.Count >= count;
        }, 3000, "the stage's tiles");

        // The stage difficulty (stage - 1) / 10 of the linear curve gives 2 + 4 x difficulty layouts.
        string[] stage = placed.Values.Take(count).ToArray();
        // Starter lists four entries but shows three, Free, FreeFlipped with kids, Free, because
        // "Bridge" places nothing; its first Free has no kids, so it carries no "~".
        Assert.Equal("FreeTile FreeTile~ FreeTile", string.Join(" ", stage.Take(3)));
        // School's Free, SchoolZone and Free come last, the zone showing as SchoolTile.
        Assert.Equal("FreeTile SchoolTile FreeTile", string.Join(" ", stage.Skip(count - 3)));
        for (int i = 0; i < parts; i++)
        {
            // Group i starts after the three Starter tiles, e.g. i = 1 covers positions 9 to 14.
            string part = string.Join(" ", stage.Skip(3 + 6 * i).Take(6));
            Assert.Contains(part, types.Split(' ').Select(t => Parts[t]));
        }
    }

    /// <summary>
    /// Rows give the road type, whether the bus starts in the left lane, and whether the hit should
    /// push it over; only the Free row pushes.
    /// </summary>
    [Theory]
    [InlineData(TileType.Left, true, false)]
    [InlineData(TileType.Right, false, false)]
    [InlineData(TileType.BarrierRight, true, false)]
    [InlineData(TileType.BarrierLeft, false, false)]
    [InlineData(TileType.Free, false, true)]
    public void ChangeLane_AHitPushesTheBusOverUnlessThatSideIsClosed_ATapAlwaysSwitches(TileType road, bool onLeft, bool pushed)
    {
        Play play = Play.Menu();
        play.Run();
        Play.Settings.debugGoodmode = true;
        play.PastCountdown();
        Road.Clear(6);
        // A tap moves the bus to the left lane first; the 60 frames let that switch finish before
        // the road ahead is laid.
        if (onLeft)
        {
            play.Click("Canvas/HUD/Tap");
            play.Frames(60);
        }
        for (int i = 0; i <= 4; i++)
        {
            Road.Ahead(i).Make(road, road == TileType.Left || road == TileType.Right ? 1 : 0);
        }
        // Something in the bus's lane to run into.
        Road.Put(MapGenerator.Instance.barriers[0].transform.Find("Barrier").gameObject, 10);
        play.Until(() => Road.Bus.wobbleAnim.isPlaying, 90, "the hit");
        // The wobble plays either way; a push then keeps the lanes locked for about a second.
        play.Frames(70);
        // Worked: Free, starting right, pushed gives sideOnLeft true and x about -4; Left,
        // starting left, not pushed, stays left at -4; BarrierLeft, starting right, stays right at
        // 4.
        Assert.Equal(onLeft != pushed, Road.Bus.sideOnLeft);
        // The last argument is decimal places, so x must round to ±4 at one place.
        Assert.Equal(onLeft != pushed ? -4f : 4f, Road.At.x, 1);

        play.Click("Canvas/HUD/Tap");
        // Checked straight after the click with no frames stepped, so the side flag flips on the
        // tap itself, even within the lock that follows a push.
        Assert.Equal(onLeft == pushed, Road.Bus.sideOnLeft);
    }

    [Theory]
    [InlineData("shield")]
    [InlineData("debug god mode")]
    public void Damage_DropsNothingUnderTheShieldOrTheDebugGodMode(string protection)
    {
        Play play = Play.Menu();
        play.Run();
        play.PastCountdown();
        // Cruise and Board(3) put three kids aboard, the count asserted unchanged after the hit.
        play.Cruise(1);
        play.Board(3);
        if (protection == "shield")
        {
            Road.Put(puType.Shield, 10);
            play.Until(() => Road.Bus.inviolable, 60, "the shield");
        }
        else
        {
            Play.Settings.debugGoodmode = true;
        }
        Road.Clear(2);
        Road.BarrierAhead(3);
        // The hit is detected by the bus object moving to layer 11.
        play.Until(() => Road.Bus.gameObject.layer == 11, 120, "the hit");
        Assert.Equal(3, ScoreController.Instance.KidsNumber);
        Assert.True(Road.Bus.IsBusAlive);
    }

    [Fact]
    public void Damage_TheBollardKillsEvenAFullBus()
    {
        Play play = Play.Menu();
        play.Run();
        play.PastCountdown();
        play.Cruise(1);
        // Eight kids aboard, yet the count is asserted to fall to 0, so the crash ignores how full
        // the bus is.
        play.Board(8);
        Road.Clear(2);
        // The island's head: a switch into it ends the run, however many kids are aboard.
        Transform island = Road.Ahead(3).Make(TileType.Middle, 0).transform;
        // The tap is held back until the island is at most 4 units ahead, so the lane switch runs
        // into its head.
        play.Until(() => island.position.z - Road.At.z <= 4, 120, "the bus before the island");
        play.Click("Canvas/HUD/Tap");
        play.Until(() => !Road.Bus.IsBusAlive, 60, "the crash");
        Assert.Equal(0, ScoreController.Instance.KidsNumber);
        Assert.True(play.Shown("Canvas/Continue"));
    }

    /// <summary>
    /// Rows map stored Fame to the shown level and the bus's damagePoints: 0 to level 1 and 7, 1000
    /// to 4 and 6, 5500 to 10 and 4.
    /// </summary>
    [Theory]
    [InlineData(0, 1, 7)]
    [InlineData(1000, 4, 6)]
    [InlineData(5500, 10, 4)]
    public void ScoreController_HitPointsFallWithTheLevel(int fame, int level, int damagePoints)
    {
        Play play = Play.Menu(prefs: new (string, object)[] { ("Fame", fame) });
        play.Run();
        Assert.Equal(level.ToString(), play.Text("Canvas/HUD/Fame/Level"));
        Assert.Equal(damagePoints, Road.Bus.damagePoints);
        // The seats a hit would empty are marked red on the HUD.
        Image[] dots = GameHost.Find("Canvas/HUD/Kids/Seats").GetComponentsInChildren<Image>().Where(i => i.name.StartsWith("Dot")).ToArray();
        // One fewer than damagePoints dots differ from grey, e.g. 7 points give 6 coloured dots.
        Assert.Equal(damagePoints - 1, dots.Count(d => d.color != Color.grey));
    }

    [Fact]
    public void ScoreController_DoublingCountsMetersAndKidsTwice()
    {
        Play play = Play.Menu();
        play.Run();
        play.PastCountdown();
        play.Cruise(1);
        Road.Put(puType.Doubling, 10);
        play.Until(() => ScoreController.Instance.doubling, 60, "the doubler");
        int fame = Play.Settings.Fame;
        // Distance is counted in whole tens of units, so z 205 gives 20.
        int meters = (int)Road.At.z / 10;
        play.Cruise(60);
        // Worked: doubler on at z 200 (20) and Fame 500; at z 800 (80) Fame must be 500 + 2 × 60 =
        // 620.
        Assert.Equal(fame + 2 * ((int)Road.At.z / 10 - meters), (int)Play.Settings.Fame);

        // Taking away twice the current distance count cancels what the road adds, so the next
        // check sees only the boarding.
        fame = Play.Settings.Fame - 2 * ((int)Road.At.z / 10);
        play.Board(1);
        // One kid boarded raises the distance-free Fame by 2, the kid counted twice under the
        // doubler.
        Assert.Equal(fame + 2, Play.Settings.Fame - 2 * ((int)Road.At.z / 10));
    }

    /// <summary>
    /// Rows give the pickup, stored Fame and its expected lasting time in seconds.
    /// </summary>
    [Theory]
    [InlineData(puType.Magnet, 0, 9)]
    [InlineData(puType.Doubling, 150, 10)]
    [InlineData(puType.Shield, 700, 12)]
    public void Pickups_LastTheirTimeAndANinthOfItMoreForEachLevel(puType type, int fame, int seconds)
    {
        Play play = Play.Menu(prefs: new (string, object)[] { ("Fame", fame) });
        play.Run();
        play.PastCountdown();
        play.Cruise(1);
        // Each pickup type is judged on by its own flag: the magnet object, the score doubler or
        // the bus's inviolable flag.
        Func<bool> on = () => type == puType.Magnet ? Road.Bus.kidMagnet.activeSelf : type == puType.Doubling ? ScoreController.Instance.doubling : Road.Bus.inviolable;
        Road.Put(type, 10);
        play.Until(on, 60, "the pickup");
        // Stepping seconds × 60 − 10 and then 20 more requires the effect to end inside that
        // window, e.g. 530 to 550 for the 9-second magnet.
        play.Cruise(seconds * 60 - 10);
        Assert.True(on());
        play.Frames(20);
        Assert.False(on());
        // Once the effect has ended the HUD timer is hidden too.
        Assert.False(play.Shown("Canvas/HUD/Timer"));
    }

    [Fact]
    public void Continue_LostConnectionAtTheContinueMenuLeadsToTheResults()
    {
        Play play = Play.Menu();
        play.Run();
        play.Crash();
        Assert.True(play.Shown("Canvas/Continue"));
        // The connection is cut only after the Continue menu is up, so the menu is shown but
        // pressing Continue leads to the results.
        play.Do("net off");
        play.Click("Canvas/Continue/Continue");
        Assert.True(play.Shown("Canvas/Results"));
        // The refused continue still counts as used.
        Assert.True(Play.Settings.UsedContinue);
        // Offline there is no video to double the coins.
        Assert.False(play.Shown("Canvas/Results/Panel/DoubleCoins"));
    }

    [Fact]
    public void Kill_OfflineGoesStraightToTheResults()
    {
        Play play = Play.Menu();
        play.Run();
        // With the connection cut before the crash, no Continue menu appears and the continue
        // stays unused.
        play.Do("net off");
        play.Crash();
        Assert.False(play.Shown("Canvas/Continue"));
        Assert.True(play.Shown("Canvas/Results"));
        Assert.False(Play.Settings.UsedContinue);
    }

    [Fact]
    public void CollectReward_TheNextRunStartsAfreshAndCountsAsANewGame()
    {
        Play play = Play.Menu();
        // Starting at stage 3 makes the reset to stage 1 after Restart visible.
        play.Run(() => Play.Settings.StartStage = 3);
        play.Crash();
        play.Click("Canvas/Continue/Continue");
        play.WaitForTap();
        play.Click("Canvas/TapToContinue");
        play.Until(() => Road.Bus != null && Road.Bus.IsBusAlive, 60, "the continued run");
        // The continued run is no new game for the interstitials (one every second game).
        play.Crash();
        Assert.True(play.Shown("Canvas/Results"));
        // No interstitial after the continued run's crash: it counts as the same game.
        Assert.False(play.Logged("[ads] interstitial shown"));

        play.Click("Canvas/Results/Panel/Restart");
        play.WaitForTap();
        play.Click("Canvas/TapToContinue");
        play.Until(() => Road.Bus != null && Road.Bus.IsBusAlive, 60, "the next run");
        // After Restart the stage, coins and score all start from zero again.
        Assert.Equal("STAGE 1", play.Text("Canvas/Stage/Text"));
        Assert.Equal("0", play.Text("Canvas/HUD/Coins/Count"));
        Assert.Equal(0, ScoreController.Instance.totalScore);
        play.Crash();
        Assert.True(play.Shown("Canvas/Continue"));
        play.Click("Canvas/Continue/NoThanks");
        // The restarted run is a new game, so declining its continue logs an interstitial tagged
        // "Every".
        Assert.True(play.Logged("[ads] interstitial shown: Every"));
    }

    [Fact]
    public void Play_AfterAContinuedRunLeftThroughThePauseStartsAfresh()
    {
        Play play = Play.Menu();
        play.Run();
        Road.Clear(6);
        // A coin put 12 ahead on a cleared road is picked within the 60 frames, giving the 1
        // checked after the continue.
        Road.Put(puType.Coin, 12);
        play.Frames(60);
        play.Crash();
        play.Click("Canvas/Continue/Continue");
        play.WaitForTap();
        play.Click("Canvas/TapToContinue");
        play.Until(() => Road.Bus != null && Road.Bus.IsBusAlive, 60, "the continued run");
        Assert.Equal("1", play.Text("Canvas/HUD/Coins/Count"));
        play.Click("Canvas/HUD/Pause");
        play.Click("Canvas/Pause/MainMenu");
        play.WaitForTap();
        play.Click("Canvas/TapToContinue");
        play.Until(() => play.Shown("Canvas/MenuMain"), 60, "the main menu");

        // The new run from the menu drops the coin and score and offers a continue again, though
        // the last run already used one.
        play.Run();
        Assert.Equal("0", play.Text("Canvas/HUD/Coins/Count"));
        Assert.Equal(0, ScoreController.Instance.totalScore);
        play.Crash();
        Assert.True(play.Shown("Canvas/Continue"));
    }

    [Fact]
    public void CollectChar_FillsOnlyTheFirstOpenSlotOfALetter()
    {
        // "school" with both O missing: each word pickup gives an O.
        Play play = Play.Menu(prefs: new (string, object)[] { ("wordIndex", 0), ("collectedLetters", "SCH**L") });
        play.Run();
        play.PastCountdown();
        play.Cruise(1);
        Road.Put(puType.Word, 10);
        // Waits for any change to the stored letters rather than a set time.
        play.Until(() => Play.Settings.collectedLetters != "SCH**L", 60, "the letter");
        Assert.Equal("SCHO*L", Play.Settings.collectedLetters);
        // The HUD marks the collected O in one colour and the still-open O in grey.
        Assert.Contains("<COLOR=#FFCC00>O</COLOR>  <COLOR=#808080>O</COLOR>", play.Text("Canvas/HUD/Word/Background/Letters"));
        Assert.True(Play.Settings.WordGameAvailable);

        play.Cruise(1);
        Road.Put(puType.Word, 10);
        play.Until(() => !Play.Settings.WordGameAvailable, 60, "the word completed");
        Assert.True(Play.Settings.WordReward);
        // Completing the word advances wordIndex from 0 to 1 and stores "***" as the new collected
        // letters.
        Assert.Equal(1, PlayerPrefs.GetInt("wordIndex", 0));
        Assert.Equal("***", PlayerPrefs.GetString("collectedLetters", ""));
    }

    [Theory]
    [InlineData(0, false)]
    [InlineData(1, true)]
    public void DailyWord_ClosedOnTheDayItWasCompletedOpenAgainNextDay(int daysAgo, bool open)
    {
        // The completion time is stored as DateTime ticks in a string; daysAgo 0 keeps the word
        // closed today, 1 opens it.
        long completed = DateTime.Now.AddDays(-daysAgo).Ticks;
        Play play = Play.Menu(prefs: new (string, object)[] { ("wordIndex", 1), ("wordComplatedTime", completed.ToString()) });
        play.Run();
        Assert.Equal(open, Play.Settings.WordGameAvailable);
        Assert.Equal(open, play.Shown("Canvas/HUD/Word"));
    }

    [Fact]
    public void Driver_ShowsMessagesInTurnHidesTimedOnesAndResets()
    {
        Play play = Play.Menu();
        play.Run();
        // A fresh Driver from Resources, so its queue starts empty.
        Driver driver = UnityEngine.Object.Instantiate(Resources.Load("Driver") as GameObject).GetComponent<Driver>();
        List<GameObject> panels = IngameMenuController.Instance.TutorialParts;
        // Counts OnHide calls, to tell hides that raise it from the one Reset does silently.
        int hidden = 0;
        driver.OnHide += () => hidden++;

        // The false, 0.5 message is still up after 60 frames, so it does not hide on its own time.
        driver.SendDrivermessenge(new Drivermessenge(panels[0], false, 0.5f));
        play.Frames(60);
        Assert.True(panels[0].activeSelf);
        // A message that does not hide by itself gives way to the next one.
        driver.SendDrivermessenge(new Drivermessenge(panels[5], true, 1f));
        Assert.False(panels[0].activeSelf);
        Assert.True(panels[5].activeSelf);
        Assert.Equal(1, hidden);
        // A timed one stays its time (real seconds) while the next waits.
        driver.SendDrivermessenge(new Drivermessenge(panels[1], false, 0.5f));
        play.Frames(50);
        Assert.True(panels[5].activeSelf);
        Assert.False(panels[1].activeSelf);
        play.Frames(15);
        Assert.False(panels[5].activeSelf);
        Assert.True(panels[1].activeSelf);
        Assert.Equal(2, hidden);

        // Reset hides the shown one without OnHide and drops the waiting ones.
        driver.SendDrivermessenge(new Drivermessenge(panels[7], true, 3f));
        driver.SendDrivermessenge(new Drivermessenge(panels[2], false, 0.5f));
        // Panel 1 gave way to panel 7, raising hidden to 3, while panel 2 waits behind panel 7's
        // three seconds.
        Assert.Equal(3, hidden);
        driver.Reset();
        Assert.False(panels[7].activeSelf);
        driver.SendDrivermessenge(new Drivermessenge(panels[4], false, 0.5f));
        Assert.True(panels[4].activeSelf);
        // Panel 4 shows at once and panel 2 never does, so Reset emptied the queue.
        Assert.False(panels[2].activeSelf);
        Assert.Equal(3, hidden);
    }

    [Fact]
    public void SoundManager_DriverLinesWaitForTheirCooldownUnlessForced()
    {
        Play play = Play.Menu();
        play.Run();
        play.PastCountdown();
        play.Cruise(60);
        SoundManager sound = SoundManager.Instance;
        sound.PlaySoundGroup("driver_Continue");
        // The driver voice is the one AudioSource routed to the mixer group "Driver"; Single fails
        // if there are none or several.
        AudioSource voice = sound.GetComponentsInChildren<AudioSource>().Single(s => s.outputAudioMixerGroup != null && s.outputAudioMixerGroup.name == "Driver");
        Assert.Equal("driver_lets_go", voice.clip.name);
        Assert.True(voice.isPlaying);

        // Within three seconds another line is dropped, unless forced: then it follows the fading one.
        sound.PlaySoundGroup("driver_LevelUp");
        play.Frames(120);
        Assert.Equal("driver_lets_go", voice.clip.name);
        // The fourth argument forces the line; it replaces the playing one within 70 frames.
        sound.PlaySoundGroup("driver_Coll", -1, -1f, true);
        play.Frames(70);
        Assert.Equal("driver_watch_out", voice.clip.name);
        // After 200 more steps the cooldown has passed, so an unforced line plays at once.
        play.Cruise(200);
        sound.PlaySoundGroup("driver_LevelUp");
        Assert.Equal("driver_level_up", voice.clip.name);

        // Two forced lines over a playing one: one fade, then the last line plays through.
        sound.PlaySoundGroup("driver_Coll", -1, -1f, true);
        sound.PlaySoundGroup("driver_Continue", -1, -1f, true);
        play.Until(() => voice.clip.name == "driver_lets_go", 90, "the forced line");
        play.Frames(30);
        // The last forced line plays at full volume once the fade is over.
        Assert.Equal(1f, voice.volume);

        // A delayed line plays its own clip, not that of a line dropped in the meantime.
        play.Cruise(200);
        sound.PlaySoundGroup("driver_LevelUp");
        play.Cruise(150);
        // driver_EmoGood is asked with 0 and 1f and driver_Coll follows at once; 70 steps later
        // the voice plays driver_great.
        sound.PlaySoundGroup("driver_EmoGood", 0, 1f);
        sound.PlaySoundGroup("driver_Coll");
        play.Cruise(70);
        Assert.Equal("driver_great", voice.clip.name);
    }

    [Fact]
    public void Loading_GoesStraightIntoTheLevelFromTheThirdRunOn()
    {
        // With 2 runs stored, Play goes straight to the level and the count becomes 3.
        Play play = Play.Menu(prefs: new (string, object)[] { ("roulades", 2) });
        play.Click("Canvas/MenuMain/Play");
        play.Until(() => Road.Bus != null, 60, "the level");
        Assert.Equal(3, Play.Settings.Roulades);
    }

    [Theory]
    [InlineData("key Escape")]
    [InlineData("focus off")]
    [InlineData("pause on")]
    public void Pause_OpensOnEscapeAndWhenTheAppLosesFocus_EscapeThenLeaves(string command)
    {
        Play play = Play.Menu();
        play.Run();
        play.Frames(60);
        // Each row opens the pause a different way: the Escape key, losing focus, or a pause
        // event.
        play.Do(command);
        play.Frames(2);
        Assert.True(play.Shown("Canvas/Pause"));
        play.Do("key Escape");
        // A second Escape leaves the pause, shown by reaching the tap-to-continue screen.
        play.WaitForTap();
    }

    // A continue refused for want of a video leaves the sound as it was.
    [Fact]
    public void Ads_AVideoThatCannotBeShownLeavesTheSoundOn()
    {
        Play play = Play.Menu();
        play.Run();
        play.Crash();
        play.Do("net off");
        play.Click("Canvas/Continue/Continue");
        Assert.True(play.Shown("Canvas/Results"));
        CoreContent.Mixer.GetFloat("MusicVol", out float music);
        // MusicVol read back as 0 is what the test takes as the sound left on.
        Assert.Equal(0f, music);
    }

    // An interstitial that is not ready leaves the sound on, and one shows once a counter has
    // reached two, also when it went past two without one.
    [Fact]
    public void Ads_InterstitialsMuteOnlyWhenShownAndGoOnAfterTheirCountersPassTwo()
    {
        // Five stored runs, so the game goes past the first-runs handling into the ad counting.
        Play play = Play.Menu(prefs: new (string, object)[] { ("roulades", 5) });
        // Counts printed lines starting with the shown prefix, including the "Every" tagged ones.
        int shown() => play.Printed.Count(line => line.StartsWith("[ads] interstitial shown"));
        void ToMenu(string button)
        {
            play.Click(button);
            // Up to 600 steps are allowed, since an interstitial may come before the menu.
            play.Until(() => play.Shown("Canvas/MenuMain"), 600, "the main menu");
        }
        void ToMenuByPause()
        {
            play.Run();
            play.Click("Canvas/HUD/Pause");
            ToMenu("Canvas/Pause/MainMenu");
        }
        play.Run();
        play.Crash();
        play.Click("Canvas/Continue/NoThanks");
        ToMenu("Canvas/Results/Panel/Collect");
        // Game 2 offline: its interstitial isn't ready at the results.
        play.Run();
        play.Do("net off");
        play.Crash();
        Assert.True(play.Shown("Canvas/Results"));
        // Both mixer volumes stay at 0, so the interstitial that was not ready muted nothing.
        Assert.Equal((0f, 0f), (Menus.Volume("MusicVol"), Menus.Volume("soundVol")));
        play.Do("net on");
        // That reset the game count, so the second menu visit had none; the third has one.
        ToMenu("Canvas/Results/Panel/Collect");
        ToMenuByPause();
        Assert.Equal(1, shown());
        // Two games left through the pause: the menu's at the second visit; the third game's
        // results, the game count past two, show one too.
        ToMenuByPause();
        ToMenuByPause();
        Assert.Equal(2, shown());
        play.Run();
        play.Crash();
        play.Click("Canvas/Continue/NoThanks");
        Assert.Equal(3, shown());
        // A shown one is not also reported as not ready.
        Assert.DoesNotContain(play.Printed.Zip(play.Printed.Skip(1)), pair => pair.First.StartsWith("[ads] interstitial shown") && pair.Second == "Interstitial NOT ready");
    }
}
