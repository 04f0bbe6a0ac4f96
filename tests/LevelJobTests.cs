// One short test a job of the Loading and level scenes (J18 to J33 of the jobs list), played
// through host/. Road holds the helpers that both level test files use.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public static class Road
{
    public static BusController Bus
    {
        get { return BusController.Instance; }
    }

    public static Vector3 At
    {
        get { return Bus.transform.position; }
    }

    /// <summary>Frames until the start's countdown and slow motion are over.</summary>
    public static void PastCountdown(this Play play)
    {
        play.Until(() => Time.timeScale == 1f && !play.Shown("Canvas/HUD/Countdown"), 400, "the end of the countdown");
    }

    /// <summary>Drives on over free road (cleared ahead every half second): nothing to meet.</summary>
    public static void Cruise(this Play play, int frames)
    {
        for (int i = 0; i < frames; i += 30)
        {
            Clear(6);
            play.Frames(Math.Min(30, frames - i));
        }
    }

    /// <summary>The level's pooled road tiles.</summary>
    public static TileActivator[] Tiles
    {
        get { return MapGenerator.Instance.transform.Find("MapTiles").GetComponentsInChildren<TileActivator>(); }
    }

    /// <summary>The pooled tile n tiles ahead of the one under the bus.</summary>
    public static TileActivator Ahead(int n)
    {
        float z = Mathf.Floor(At.z / 10f) * 10f + 10f * n;
        return Tiles.Single(t => Mathf.Approximately(t.transform.position.z, z));
    }

    /// <summary>The tile shows another of its pooled variants in place, as MapGenerator does.</summary>
    public static TileActivator Make(this TileActivator tile, TileType type, int index = 0)
    {
        tile.ActivateTile(tile.transform.position, type, index, MapGenerator.Instance.kids, 0);
        return tile;
    }

    /// <summary>The tile under the bus and the next ones turned into free road.</summary>
    public static void Clear(int tiles)
    {
        for (int i = 0; i <= tiles; i++)
        {
            Ahead(i).Make(TileType.Free);
        }
    }

    /// <summary>A copy of a kid or pickup prefab on the road, in the bus's lane, ahead of it.</summary>
    public static GameObject Put(GameObject prefab, float ahead)
    {
        return UnityEngine.Object.Instantiate(prefab, new Vector3(At.x, 0, At.z + ahead), Quaternion.identity);
    }

    public static GameObject Put(puType type, float ahead)
    {
        return Put(MapGenerator.Instance.pickups.First(p => p.pickUpType == type).gameObject, ahead);
    }

    /// <summary>Kids put on the road one after another until that many are aboard.</summary>
    public static void Board(this Play play, int kids)
    {
        while (ScoreController.Instance.KidsNumber < kids)
        {
            int before = ScoreController.Instance.KidsNumber;
            Put(MapGenerator.Instance.kids[0], 8);
            play.Until(() => ScoreController.Instance.KidsNumber > before, 120, "a kid aboard");
        }
    }

    /// <summary>A barrier across the bus's lane, tiles ahead.</summary>
    public static void BarrierAhead(int tiles)
    {
        Ahead(tiles).Make(Bus.sideOnLeft ? TileType.BarrierLeft : TileType.BarrierRight);
    }

    /// <summary>The bus, with fewer kids aboard than a hit drops, runs into a barrier: the run ends.</summary>
    public static void Crash(this Play play)
    {
        Clear(2);
        BarrierAhead(3);
        play.Until(() => !Bus.IsBusAlive, 600, "the crash");
        play.Frames(2);
    }
}

public class LevelJobTests
{
    [Fact]
    public void J18_Loading_WaitsForTheTapThenShowsTheLevel()
    {
        Play play = Play.Menu();
        play.Click("Canvas/MenuMain/Play");
        play.WaitForTap();
        Assert.Equal("Tap to Continue!", play.Text("Canvas/LoadingText"));
        Assert.True(play.Shown("Canvas/ItemTutorial"));
        play.Frames(60);
        Assert.True(BusController.Instance == null);

        play.Click("Canvas/TapToContinue");
        play.Until(() => play.Shown("Canvas/HUD/Tap"), 10, "the level's HUD");
        Assert.True(BusController.Instance != null);
        Assert.False(play.Shown("Canvas/LoadingText"));
    }

    [Fact]
    public void J19_MapGeneration_RoadKeptAheadWithKidsCoinsAndBorders()
    {
        Play play = Play.Menu();
        play.Run();
        // The pool of ten tiles starts one tile behind the bus, the Starter layout's free tiles first.
        Assert.Equal(Enumerable.Range(-1, 10).Select(i => i * 10f), Road.Tiles.Select(t => t.transform.position.z).OrderBy(z => z));
        Assert.All(Road.Tiles.OrderBy(t => t.transform.position.z).Take(4), t => Assert.Equal(TileType.Free, t.activatedTileType));

        // The debug god mode keeps the empty bus going through the obstacles it meets. Each stage
        // has its own power-ups: shields come in more than one stage.
        Play.Settings.debugGoodmode = true;
        var shieldStages = new Dictionary<Pickups, int>();
        for (int i = 0; i < 1200; i++)
        {
            play.Frames(1);
            foreach (Pickups shield in Road.Tiles.SelectMany(t => t.GetComponentsInChildren<Pickups>()).Where(p => p.pickUpType == puType.Shield))
            {
                shieldStages.TryAdd(shield, MapGenerator.Instance.CurrentStage);
            }
        }
        Assert.True(shieldStages.Values.Distinct().Count() > 1);
        Assert.True(Road.At.z > 250);
        float[] zs = Road.Tiles.Select(t => t.transform.position.z).OrderBy(z => z).ToArray();
        // Tiles that fell behind were moved ahead: still ten in a row, the last one far ahead.
        Assert.All(zs.Skip(1).Zip(zs), pair => Assert.Equal(10f, pair.First - pair.Second));
        Assert.InRange(zs[0], Road.At.z - 40, Road.At.z);
        // Each recycled tile got one kid (none at the school), and coins lie on the road ahead.
        TileActivator[] ahead = Road.Tiles.Where(t => t.transform.position.z > Road.At.z + 10).ToArray();
        Assert.All(ahead, t => Assert.Equal(t.activatedTileType == TileType.SchoolZone ? 0 : 1, t.GetComponentsInChildren<Kid>().Count(k => k.transform.parent == t.transform)));
        Assert.Contains(ahead.SelectMany(t => t.GetComponentsInChildren<Pickups>()), p => p.pickUpType == puType.Coin);
        // The borders that fell 150 behind were moved ahead too, each showing one border pair.
        Transform[] borders = MapGenerator.Instance.transform.Find("BorderTiles").Cast<Transform>().ToArray();
        Assert.All(borders, b => Assert.True(b.position.z > Road.At.z - 150 - 140));
        Assert.Contains(borders, b => b.position.z > 270);
        Assert.All(borders, b => Assert.Equal(2, b.Cast<Transform>().Count(c => c.gameObject.activeSelf)));
    }

    [Fact]
    public void J20_Driving_CountdownThenForwardAtStageSpeedAndLaneSwitches()
    {
        Play play = Play.Menu();
        play.Run();
        // The 3-2-1-Go countdown starts the run in slow motion, sped up to full speed.
        Assert.Equal("3", play.Text("Canvas/HUD/Countdown"));
        Assert.True(Time.timeScale < 0.3f);
        string seen = "";
        play.Until(() =>
        {
            string shown = play.Shown("Canvas/HUD/Countdown") ? play.Text("Canvas/HUD/Countdown") : "";
            if (shown != "" && !seen.EndsWith(shown))
            {
                seen += shown;
            }
            return !play.Shown("Canvas/HUD/Countdown");
        }, 300, "the end of the countdown");
        Assert.Equal("321Go!", seen);
        Assert.Equal(1f, Time.timeScale);

        // Stage 1 runs at originalSpeed.forward (15) times difficultySpeed[0] (1.0): 15 m a second.
        float z = Road.At.z;
        play.Frames(60);
        Assert.InRange(Road.At.z - z, 14.5f, 15.5f);
        // One point (fame) per 10 m; no kid has been met on the first tiles.
        Assert.Equal((int)Road.At.z / 10, (int)Play.Settings.Fame);
        Assert.Equal((int)Road.At.z / 10 + "/100", play.Text("Canvas/HUD/Fame/Points"));

        // Free tiles ahead, so that no island or bollard is in the way of the switches.
        Road.Clear(6);
        Assert.Equal(4f, Road.At.x);
        play.Click("Canvas/HUD/Tap");
        play.Frames(90);
        Assert.Equal(-4f, Road.At.x, 3);
        play.Do("key Space");
        play.Frames(90);
        Assert.Equal(4f, Road.At.x, 3);
    }

    [Fact]
    public void J21_Kids_SeatedOnContactPulledInByTheMagnetAndAFullBusTakesNoMore()
    {
        Play play = Play.Menu();
        play.Run();
        Road.Clear(6);
        GameObject kid = Road.Put(MapGenerator.Instance.kids[0], 12);
        play.Until(() => ScoreController.Instance.KidsNumber == 1, 120, "the kid picked up");
        Assert.Equal(Road.Bus.SpotsRoot, kid.transform.parent.parent);
        Assert.False(kid.transform.Find("Sparkle").gameObject.activeSelf);
        // Its seat's dot on the HUD is filled, and the kid counts one fame besides the meters.
        Assert.Equal(7, GameHost.Find("Canvas/HUD/Kids/Seats").GetComponentsInChildren<Text>().Length);
        Assert.Equal((int)Road.At.z / 10 + 1, (int)Play.Settings.Fame);

        // With the magnet on, a kid in the other lane is pulled in.
        Road.Put(puType.Magnet, 10);
        play.Until(() => Road.Bus.kidMagnet.activeSelf, 90, "the magnet taken");
        Road.Clear(6);
        kid = Road.Put(MapGenerator.Instance.kids[0], 10);
        kid.transform.position = new Vector3(-Road.At.x, 0, kid.transform.position.z);
        play.Until(() => ScoreController.Instance.KidsNumber == 2, 120, "the kid pulled in");

        // A full bus (eight seats) takes no more kids aboard, though each still counts its fame.
        play.Board(8);
        int fame = Play.Settings.Fame - (int)Road.At.z / 10;
        kid = Road.Put(MapGenerator.Instance.kids[0], 8);
        play.Until(() => !kid.activeSelf, 90, "the kid met");
        Assert.Equal(8, ScoreController.Instance.KidsNumber);
        Assert.Equal(fame + 1, Play.Settings.Fame - (int)Road.At.z / 10);
    }

    [Fact]
    public void J22_SchoolZone_KidsDroppedForFameByDifficultyThenTheNextStage()
    {
        Play play = Play.Menu();
        // Stage 3, as a run continued from stage 4 would start: difficulty 2, each kid worth 3 fame.
        play.Run(() => Play.Settings.StartStage = 2);
        Play.Settings.debugGoodmode = true;
        Assert.Equal(2, Road.Bus.Difficulty);
        play.Until(() => Road.Bus.inSchoolZone && !Road.Bus.IsBusAlive, 3000, "the bus parked at the school");
        play.Frames(1);
        float parked = Road.At.z;
        int kids = ScoreController.Instance.KidsNumber;
        int fame = Play.Settings.Fame;
        Assert.True(kids > 0);
        play.Until(() => ScoreController.Instance.KidsNumber == 0, 120, "the kids dropped");
        Assert.Equal(fame + kids * 3 * (ScoreController.Instance.doubling ? 2 : 1), (int)Play.Settings.Fame);
        // Confetti flies meanwhile.
        ParticleSystem confetti = Road.Tiles.Single(t => t.activatedTileType == TileType.SchoolZone).GetComponentInChildren<ParticleEmitAnimation>().parti;
        Assert.True(confetti.isPlaying);

        // Set free, the bus goes on into stage 4, its speed blended up to difficultySpeed[3].
        play.Until(() => Road.Bus.IsBusAlive, 180, "the bus set free");
        Assert.False(confetti.isPlaying);
        Assert.Equal("STAGE 4", play.Text("Canvas/Stage/Text"));
        play.Frames(60);
        Assert.Equal(3, Road.Bus.Difficulty);
        Assert.InRange(Road.Bus.currDiffSpeed, 1.29f, 1.3f);
        Assert.True(Road.At.z > parked + 10);
    }

    [Fact]
    public void J23_Pickups_EachTakenWithItsEffect()
    {
        Play play = Play.Menu(prefs: new (string, object)[] { ("wordIndex", 1), ("collectedLetters", "***") });
        play.Run();
        void Take(puType type)
        {
            Road.Clear(6);
            GameObject pickup = Road.Put(type, 12);
            play.Until(() => !pickup.activeSelf, 90, type + " taken");
        }

        Take(puType.Coin);
        Assert.Equal("1", play.Text("Canvas/HUD/Coins/Count"));
        Take(puType.Doubling);
        Assert.True(ScoreController.Instance.doubling);
        Assert.True(play.Shown("Canvas/HUD/Timer"));
        Take(puType.Coin);
        Assert.Equal("3", play.Text("Canvas/HUD/Coins/Count"));
        // One power-up at a time: the magnet ends the doubling.
        Take(puType.Magnet);
        Assert.True(Road.Bus.kidMagnet.activeSelf);
        Assert.False(ScoreController.Instance.doubling);
        Take(puType.Shield);
        Assert.True(Road.Bus.inviolable);
        Assert.False(Road.Bus.kidMagnet.activeSelf);
        float fill = GameHost.Find("Canvas/HUD/Timer").GetComponent<Image>().fillAmount;
        play.Frames(30);
        Assert.True(GameHost.Find("Canvas/HUD/Timer").GetComponent<Image>().fillAmount < fill);
        Take(puType.Word);
        Assert.Equal(2, Play.Settings.collectedLetters.Count(c => c == '*'));
        Take(puType.Puzzle);
        Assert.Equal(1, PlayerPrefs.GetInt("scene_Forest", 0));
        Assert.Equal("FOREST", Play.Settings.RandomScene.Name);

        // Stop time lies in the free lane of the crossing: it slows the bus down for a while.
        Road.Clear(2);
        GameObject stopTime = Road.Ahead(3).Make(TileType.Junction).transform.GetComponentsInChildren<Pickups>().Single(p => p.pickUpType == puType.StopTime).gameObject;
        Assert.Equal(-4f, stopTime.transform.position.x, 3);
        play.Click("Canvas/HUD/Tap");
        play.Until(() => !stopTime.activeSelf, 120, "stop time taken");
        play.Frames(60);
        Assert.True(Road.Bus.currDiffSpeed < 0.5f);
        Assert.True(play.Shown("Canvas/HUD/Timer"));
    }

    [Fact]
    public void J24_DamageAndDeath_AHitDropsKidsAndAHitOnAFewKidsEndsTheRun()
    {
        Play play = Play.Menu();
        play.Run();
        Road.Clear(6);
        play.Board(8);
        // At level 1 a hit drops seven kids (damagePoints), thrown out of the bus.
        Assert.Equal(7, Road.Bus.damagePoints);
        Kid seated = Road.Bus.SpotsRoot.GetComponentsInChildren<Kid>().First();
        Road.BarrierAhead(3);
        play.Until(() => ScoreController.Instance.KidsNumber < 8, 120, "the hit");
        Assert.Equal(1, ScoreController.Instance.KidsNumber);
        Assert.Equal(11, Road.Bus.gameObject.layer);
        // The dropped kids are thrown out of the bus.
        Assert.Null(seated.transform.parent);
        Assert.Equal("Untagged", seated.tag);

        // A short god mode follows; after it, the next hit finds too few kids and ends the run.
        play.Frames(100);
        Assert.Equal(0, Road.Bus.gameObject.layer);
        play.Crash();
        Assert.Equal(0, ScoreController.Instance.KidsNumber);
        Assert.True(play.Shown("Canvas/Continue"));
        Assert.False(play.Shown("Canvas/HUD"));
    }

    [Fact]
    public void J25_Continue_AfterAVideoTheRunGoesOnFromTheStageWithItsScoreOncePerRun()
    {
        Play play = Play.Menu();
        play.Run(() => Play.Settings.StartStage = 3);
        Assert.Equal("STAGE 4", play.Text("Canvas/Stage/Text"));
        Road.Clear(6);
        Road.Put(puType.Coin, 12);
        play.Frames(60);
        play.Crash();
        int stage = MapGenerator.Instance.CurrentStage;
        int score = ScoreController.Instance.totalScore;
        Assert.Equal(1, ScoreController.Instance.coins);

        play.Click("Canvas/Continue/Continue");
        Assert.True(play.Logged("[ads] rewarded video shown: Continue"));
        play.WaitForTap();
        play.Click("Canvas/TapToContinue");
        play.Until(() => Road.Bus != null && Road.Bus.IsBusAlive, 60, "the level again");
        Assert.Equal(stage - 1, Play.Settings.StartStage);
        Assert.Equal("STAGE " + stage, play.Text("Canvas/Stage/Text"));
        Assert.Equal("1", play.Text("Canvas/HUD/Coins/Count"));
        Assert.Equal(score, ScoreController.Instance.totalScore);

        // The continue is used up: the next crash goes to the results.
        play.Crash();
        Assert.False(play.Shown("Canvas/Continue"));
        Assert.True(play.Shown("Canvas/Results"));
    }

    [Fact]
    public void J26_Results_StageScoreCoinsAndBonusDoubledForAVideoThenCollected()
    {
        Play play = Play.Menu(prefs: new (string, object)[] { ("Coins", 100) });
        play.Run();
        Road.Clear(6);
        // The run's score and coins as a long run would hold them.
        ScoreController.Instance.totalScore = 250;
        ScoreController.Instance.coins = 7;
        play.Crash();
        play.Click("Canvas/Continue/NoThanks");
        Assert.Equal("You have reached Stage 1", play.Text("Canvas/Results/Panel/Stage"));
        int score = ScoreController.Instance.totalScore;
        Assert.Equal(score.ToString(), play.Text("Canvas/Results/Panel/Score"));
        // The bonus is the score divided by CoinDivider (100).
        Assert.Equal("7+" + score / 100, play.Text("Canvas/Results/Panel/Coins"));
        play.Click("Canvas/Results/Panel/DoubleCoins");
        Assert.Equal("14+" + score / 100 * 2, play.Text("Canvas/Results/Panel/Coins"));
        Assert.False(play.Shown("Canvas/Results/Panel/DoubleCoins"));

        // Collected: the coins are saved, and the menu follows without a tap.
        play.Click("Canvas/Results/Panel/Collect");
        int coins = 100 + 14 + score / 100 * 2;
        Assert.Equal(coins, PlayerPrefs.GetInt("Coins", 0));
        play.Until(() => play.Shown("Canvas/MenuMain"), 60, "the main menu");
        Assert.Equal(coins.ToString(), play.Text("Canvas/MenuMain/Coins"));
    }

    [Fact]
    public void J27_Pause_FreezesTheRunResumesWithACountdownAndLeavesToTheMenu()
    {
        Play play = Play.Menu();
        play.Run();
        // Regaining the focus leaves the run going; a pause during the start's countdown starts
        // it over, still one count a second.
        play.Do("focus on");
        Assert.False(play.Shown("Canvas/Pause"));
        play.Click("Canvas/HUD/Pause");
        play.Click("Canvas/Pause/Resume");
        play.Frames(66);
        Assert.Equal("2", play.Text("Canvas/HUD/Countdown"));
        play.Frames(240);
        play.Click("Canvas/HUD/Pause");
        Assert.True(play.Shown("Canvas/Pause"));
        float z = Road.At.z;
        play.Frames(300);
        Assert.Equal(z, Road.At.z, 1);

        play.Click("Canvas/Pause/Resume");
        Assert.True(play.Shown("Canvas/HUD"));
        Assert.Equal("3", play.Text("Canvas/HUD/Countdown"));
        Assert.True(Time.timeScale < 0.3f);
        play.Frames(240);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Road.At.z > z + 20);

        play.Click("Canvas/HUD/Pause");
        play.Click("Canvas/Pause/MainMenu");
        play.WaitForTap();
        Assert.Equal(1f, Time.timeScale);
        play.Click("Canvas/TapToContinue");
        play.Until(() => play.Shown("Canvas/MenuMain"), 60, "the main menu");
    }

    [Fact]
    public void J28_Tutorial_FirstStartPlaysTheTutorialRunThenTheMenuTutorial()
    {
        Play play = Play.FirstStart();
        play.Until(() => Road.Bus != null && Road.Bus.IsBusAlive, 60, "the tutorial run");
        Assert.False(play.Shown("Canvas/HUD/Fame"));
        play.Until(() => play.Shown("Canvas/HUD/Tutorial/LaneSwitch"), 400, "the lane switch step");
        play.Click("Canvas/HUD/Tap");
        // The step's panel follows the short "Well done!" message.
        play.Until(() => play.Shown("Canvas/HUD/Tutorial/ThreeLaneSwitches"), 150, "the three switches step");
        for (int i = 1; i <= 3; i++)
        {
            Assert.False(GameHost.Find("Canvas/HUD/Tutorial/ThreeLaneSwitches/Switch" + i).GetComponent<Toggle>().isOn);
            play.Click("Canvas/HUD/Tap");
            play.Frames(20);
        }
        play.Until(() => play.Shown("Canvas/HUD/Tutorial/CollectKids"), 150, "the kids step");
        play.Until(() => play.Shown("Canvas/HUD/Tutorial/PuzzlePiece"), 1500, "the puzzle step");
        Assert.All(GameHost.Find("Canvas/HUD/Tutorial/CollectKids").GetComponentsInChildren<Toggle>(), t => Assert.True(t.isOn));
        play.Until(() => play.Shown("Canvas/HUD/Tutorial/End"), 1500, "the end of the tutorial run");
        Assert.True(Play.Settings.menuTutorial);
        play.Until(() => !Play.Settings.ingameTutorial, 600, "the tutorial stage over");
        Assert.Equal(0, PlayerPrefs.GetInt("FirstStart", 1));

        play.Click("Canvas/HUD/Pause");
        play.Click("Canvas/Pause/MainMenu");
        play.WaitForTap();
        play.Click("Canvas/TapToContinue");
        play.Until(() => play.Shown("Canvas/MenuMain"), 60, "the main menu");
        Assert.Equal("Open your free gift!", play.Text("Canvas/MenuMain/TutorialGift/Hint"));
        // The first gift needs no wait: its coins pay for the tutorial's lunchbox.
        play.Click("Canvas/MenuMain/TutorialGift/Gift");
        play.Click("Canvas/Gift/Open");
        play.Until(() => play.Shown("Canvas/Gift/Reward"), 120, "the gift's coins");
        Assert.Equal("300", play.Text("Canvas/Gift/Reward/Coins"));
        play.Click("Canvas/Gift/Reward/Collect");
        play.Until(() => play.Shown("Canvas/MenuMain/TutorialLunchbox"), 120, "the lunchbox step");
        play.Click("Canvas/MenuMain/TutorialLunchbox/Lunchbox");
        play.Click("Canvas/Lunchbox/Boxes/Box1");
        Assert.Equal(100, PlayerPrefs.GetInt("Coins"));
    }

    [Fact]
    public void J29_DailyWord_LettersKeptAcrossRunsAndTheCompletedWordRewarded()
    {
        // The last word, "recess", five of its letters collected in earlier runs.
        Play play = Play.Menu(prefs: new (string, object)[] { ("wordIndex", 6), ("collectedLetters", "RECES*") });
        play.Run();
        Assert.EndsWith("<COLOR=#FFCC00>S</COLOR>  <COLOR=#808080>S</COLOR> ", play.Text("Canvas/HUD/Word/Background/Letters"));
        Road.Clear(6);
        GameObject letter = Road.Put(puType.Word, 12);
        play.Until(() => !letter.activeSelf, 90, "the letter taken");
        Assert.DoesNotContain("#808080", play.Text("Canvas/HUD/Word/Background/Letters"));
        Assert.True(play.Shown("Canvas/HUD/WordComplete"));
        // The words start over, and the next one waits for tomorrow.
        Assert.False(Play.Settings.WordGameAvailable);
        Assert.Equal("SCHOOL", Play.Settings.DailyWord);
        Assert.Equal("******", PlayerPrefs.GetString("collectedLetters", ""));

        play.Crash();
        play.Click("Canvas/Continue/NoThanks");
        Assert.Equal("recess", play.Text("Canvas/WordGamePopup/Word"));
        Assert.Equal("60", play.Text("Canvas/WordGamePopup/Reward"));
        play.Click("Canvas/WordGamePopup/OK");
        Assert.Equal("60+0", play.Text("Canvas/Results/Panel/Coins"));
    }

    [Theory]
    [InlineData(TileType.Junction, 40)]
    [InlineData(TileType.FrontTraffic, 60)]
    public void J30_Traffic_CarsStartWhenTheBusComesNearAndResetWithTheirTile(TileType type, int startDistance)
    {
        Play play = Play.Menu();
        play.Run();
        Play.Settings.debugGoodmode = true;
        Road.Clear(5);
        TileActivator tile = Road.Ahead(6).Make(type);
        Car car = tile.GetComponentsInChildren<Car>().Single();
        Vector3 spot = car.transform.position;
        play.Until(() => car.transform.position.z - Road.At.z <= startDistance + 2, 300, "the bus near");
        Assert.Equal(spot, car.transform.position);
        if (type == TileType.Junction)
        {
            // The lamp on the car's side is lit.
            Transform lamp = tile.GetComponentsInChildren<Transform>().Single(t => t.name.StartsWith("Lamp"));
            Assert.Equal(Math.Sign(spot.x), Math.Sign(lamp.position.x));
        }
        play.Frames(30);
        Assert.NotEqual(spot, car.transform.position);
        // It jumps over the bump on its way.
        play.Until(() => car.transform.GetChild(0).localPosition.y > 0.1f, 120, "the jump");

        // Recycled, the tile parks its cars again and puts one on a start spot.
        tile.Make(type);
        Car placed = tile.GetComponentsInChildren<Car>().Single();
        Assert.StartsWith("Start", placed.transform.parent.name);
        Assert.Equal(Vector3.zero, placed.transform.localPosition);
        if (placed != car)
        {
            Assert.False(car.gameObject.activeSelf);
            Assert.Equal("CarPark", car.transform.parent.name);
        }

    }

    [Fact]
    public void J31_SoundAndMusic_BusSnapshotMusicPitchAndSoundGroups()
    {
        Play play = Play.Menu();
        play.Run(() => Play.Settings.StartStage = 2);
        Assert.Equal("Bus", StandIn.EngineHost.CurrentSnapshot(CoreContent.Mixer).name);
        play.Frames(300);
        AudioSource[] sources = SoundManager.Instance.GetComponentsInChildren<AudioSource>();
        // The music follows the stage's speed (stage 3: difficultySpeed[2], 1.2).
        AudioSource music = sources.Single(s => s.loop);
        Assert.InRange(music.pitch, 1.19f, 1.2f);

        Road.Clear(6);
        GameObject coin = Road.Put(puType.Coin, 12);
        play.Until(() => !coin.activeSelf, 90, "the coin taken");
        AudioSource coinSound = SoundManager.Instance.GetComponentsInChildren<AudioSource>().Single(s => s.clip != null && s.clip.name == "coin");
        Assert.True(coinSound.isPlaying);
        Assert.Equal("Sound", coinSound.outputAudioMixerGroup.name);

        // The engine hums on, its pitch wavering within 0.9 to 1.1.
        float pitch = Road.Bus.engine.pitch;
        play.Frames(120);
        Assert.True(Road.Bus.engine.isPlaying);
        Assert.NotEqual(pitch, Road.Bus.engine.pitch);
        Assert.InRange(Road.Bus.engine.pitch, 0.9f, 1.1f);
    }

    [Fact]
    public void J32_VisualEffects_BendShaderValuesSirenSpriteSheetFacingAndParticles()
    {
        Play play = Play.Menu(prefs: new (string, object)[] { ("bus_FIRE TRUCK", true) });
        Play.Settings.SelectedBus = Play.Settings.GetBusIndexByName("FIRE TRUCK");
        play.Run();
        Play.Settings.debugGoodmode = true;

        // The road bend's values go to the shaders each frame.
        Bend bend = Camera.main.GetComponent<Bend>();
        Assert.Equal(0.002f, Shader.GetGlobalFloat("_Turn"));
        bend.Turn = 0.005f;
        play.Frames(1);
        Assert.Equal(0.005f, Shader.GetGlobalFloat("_Turn"));
        Assert.Equal(10f, Shader.GetGlobalFloat("_ZOff"));

        // The fire truck's siren steps through its 2 x 2 sprite sheet, cell by cell, in game time
        // (slowed by the start's slow motion, so after it).
        play.PastCountdown();
        PostRenderEffect siren = Camera.main.GetComponent<PostRenderEffect>();
        Material material = (Material)typeof(PostRenderEffect).GetField("matPostRender", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(siren);
        string cells = "";
        for (int i = 0; i < 80; i++)
        {
            play.Frames(1);
            Vector4 st = material.GetVector("_MainTex_ST");
            string cell = st.z * 2 + st.w * 4 + ",";
            if (!cells.EndsWith(cell))
            {
                cells += cell;
            }
        }
        // Five or more cells, each followed by the next and the last by the first.
        Assert.True(cells.Length >= 10, cells);
        Assert.Contains(cells, "0,1,2,3,0,1,2,3,0,1,2,3,");
        Assert.Equal("siren_flash", material.GetTexture(Shader.PropertyToID("_MainTex")).name);

        // Billboards turn to the camera.
        Transform billboard = MapGenerator.Instance.GetComponentsInChildren<LookAt>().First().transform;
        Quaternion look = Quaternion.LookRotation(Camera.main.transform.position - billboard.position);
        look.eulerAngles += new Vector3(-90, 0, 0);
        Assert.True(Quaternion.Angle(look, billboard.rotation) < 1f);

        // A kid waits sparkling, in one of its idles played at a random speed.
        GameObject kid = Road.Put(MapGenerator.Instance.kids[0], 40);
        Assert.True(kid.transform.Find("Sparkle").gameObject.activeSelf);
        Assert.InRange(kid.GetComponent<Animator>().GetFloat("speed"), 0.8f, 1.2f);

        // A scraped obstacle throws sparks.
        Road.Clear(2);
        Road.BarrierAhead(3);
        ParticleSystem sparks = Road.Ahead(3).GetComponentsInChildren<OnCollisionParticle>().Single().go.GetComponent<ParticleSystem>();
        play.Until(() => sparks.particleCount > 0, 120, "the sparks");
        Assert.Equal(100, sparks.particleCount);
    }

    [Fact]
    public void J33_Ads_InterstitialEverySecondGameAndTheVideoMutesTheMixer()
    {
        Play play = Play.Menu();
        play.Run();
        play.Crash();
        play.Click("Canvas/Continue/NoThanks");
        Assert.False(play.Logged("[ads] interstitial shown"));

        // While the video plays the music and sounds are muted; they come back when it closes.
        float during = 1;
        Action opened = () => CoreContent.Mixer.GetFloat("MusicVol", out during);
        Supersonic.SupersonicEvents.onRewardedVideoAdOpenedEvent += opened;
        try
        {
            play.Click("Canvas/Results/Panel/DoubleCoins");
        }
        finally
        {
            Supersonic.SupersonicEvents.onRewardedVideoAdOpenedEvent -= opened;
        }
        Assert.Equal(-80f, during);
        CoreContent.Mixer.GetFloat("MusicVol", out float after);
        Assert.Equal(0f, after);

        play.Click("Canvas/Results/Panel/Restart");
        play.WaitForTap();
        play.Click("Canvas/TapToContinue");
        play.Until(() => Road.Bus != null && Road.Bus.IsBusAlive, 60, "the second game");
        play.Crash();
        play.Click("Canvas/Continue/NoThanks");
        Assert.True(play.Logged("[ads] interstitial shown: Every"));
    }
}
