using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The scripts and the engine keep static state (time, prefs, the scene), so the tests run one by one.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The game's jobs, played through the scenes that examples/Play builds, in frames of 1/60 s.</summary>
public class JobTests
{
    /// <summary>
    /// Collects everything written to standard output during one test, including ad lines and the
    /// menu scene's notice, which Ads filters out.
    /// </summary>
    private readonly StringWriter output = new StringWriter();

    /// <summary>
    /// xUnit makes a new instance for each test, so this runs before every test and undoes saved
    /// prefs, a pause's time scale of 0 and a leftover tilt.
    /// </summary>
    public JobTests()
    {
        PlayerPrefs.DeleteAll();
        Time.timeScale = 1;
        Input.acceleration = new Vector3(0, 0, 0);
        // Redirecting standard output is what lets Ads see the ad lines; script logs go to
        // standard error and are dropped.
        Console.SetOut(output);
        Console.SetError(TextWriter.Null);
    }

    /// <summary>The level scene as the menu leaves it, after its first frame.</summary>
    private static Gamemanager Level(int level, int truckSelected = 1)
    {
        // Set before the load so that the first frame's Start sees them, as it would after the
        // menu.
        PlayerPrefs.SetInt("level", level);
        PlayerPrefs.SetInt("truckSelected", truckSelected);
        Play.Do("scene 2");
        // One frame: Start runs, Game manager first, then the first Update.
        Run(1 / 60.0);
        return GameObject.Find("Game manager").GetComponent<Gamemanager>();
    }

    /// <summary>
    /// Looked up on each use, since a reload replaces the truck object.
    /// </summary>
    private static CarAI Truck => GameObject.Find("truck").GetComponent<CarAI>();

    /// <summary>
    /// Invariant formatting matches Do's invariant parse; 1/60.0 becomes exactly one frame after
    /// Do's rounding.
    /// </summary>
    private static void Run(double seconds) => Play.Do("run " + seconds.ToString(CultureInfo.InvariantCulture));

    /// <summary>
    /// Keeps only lines beginning with "ad:", in the order the ads were shown.
    /// </summary>
    private string[] Ads() => output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Where(l => l.StartsWith("ad:")).ToArray();

    [Fact]
    public void StartLevel_TurnsOnTheSavedLevelGoalAndTruck()
    {
        // Truck choices count from 1, so truck 2 maps to index 1 for both the body and sA; level 3
        // expects a 5000-unit distance.
        var manager = Level(3, 2);

        Assert.True(manager.level_3.activeSelf);
        Assert.Equal(5000, Truck.distance_slider.maxValue);
        Assert.True(manager.truckBody[1].activeSelf);
        Assert.Equal(1, Truck.sA);
    }

    [Fact]
    public void StartLevel_LastLevelNeverFinishes_AndAnUnknownTruckTurnsOnNoBody()
    {
        // Truck 7 is past the six bodies, so none turns on and sA stays 0; over 2 s, level 10
        // spawns no finish line.
        var manager = Level(10, 7);
        Run(2);

        Assert.True(manager.level_10.activeSelf);
        Assert.DoesNotContain(manager.truckBody, body => body.activeSelf);
        Assert.Equal(0, Truck.sA);
        Assert.Equal(0, Play.Spawned("finishLine"));
        Assert.False(Truck.gamecompleat);
    }

    [Fact]
    public void Pedals_AccelerateCoastAndBrakeWithinTheirLimits()
    {
        Level(1);
        var truck = Truck;
        // At rest, the speed is 0.5 after one second.
        Run(1);
        Assert.Equal(0.5f, truck.speed);

        Play.Do("press acclerator_dwn");
        Run(1);
        // Holding the accelerator for 60 frames takes the speed from 0.5 to 0.8, and the dial
        // shows round(speed × 50), which is 40 at 0.8.
        Assert.Equal(0.8, truck.speed, 0.002);
        Assert.Equal(Mathf.RoundToInt(truck.speed * 50).ToString(), truck.acclaration_12.text);
        // A lower Maxspeed stops the rise, allowing at most 0.006 of overshoot, about one frame's
        // gain of 0.3 / 60.
        truck.Maxspeed = 0.9f;
        Run(1);
        Assert.InRange(truck.speed, 0.9f, 0.906f);

        float top = truck.speed;
        Play.Do("press acclerator_up");
        Run(1);
        // Releasing loses 0.04 over a second, braking for 15 frames loses 0.2 more, and one more
        // second ends in 0.48..0.5.
        Assert.Equal(top - 0.04, truck.speed, 0.002);
        Play.Do("press Break_dwn");
        Run(0.25);
        Assert.Equal(top - 0.24, truck.speed, 0.002);
        Run(1);
        Assert.InRange(truck.speed, 0.48f, 0.5f);
    }

    [Fact]
    public void Drive_MovesBySpeedEachFrame_AndTurnsTheSelectedWheelOnlyPastTheJitter()
    {
        Level(1, 2);
        var truck = Truck;
        var wheel = truck.steering[1].transform;
        float z = truck.transform.position.z;

        // With a tilt of 0.2 for one frame, the truck moves forward by its speed and 0.1 sideways.
        // The selected wheel, steering[1] for truck 2, reads 344 degrees (−16), and steering[0]
        // stays at 0.
        Play.Do("tilt 0.2");
        Run(1 / 60.0);
        Assert.Equal(z + truck.speed, truck.transform.position.z, 0.001);
        Assert.Equal(0.1, truck.transform.position.x, 0.001);
        Assert.Equal(344, wheel.eulerAngles.z, 0.01);
        Assert.Equal(0, truck.steering[0].transform.eulerAngles.z);

        // Each step: the tilt, then the wheel's angle after one frame.
        foreach (var (tilt, angle) in new[] { ("0.204", 344), ("0.21", 343.2), ("0.207", 343.2), ("0.2", 344) })
        {
            // The wheel reads 360 − 80 × tilt, so 0.21 gives 343.2. Moves of 0.004 and 0.003 leave
            // it unchanged, while moves of 0.01 turn it.
            Play.Do("tilt " + tilt);
            Run(1 / 60.0);
            Assert.Equal(angle, wheel.eulerAngles.z, 0.01);
        }
    }

    [Fact]
    public void Finish_SpawnsTheLineCompletesOnceAndShowsThePanelWhenTheTruckStops()
    {
        // un_lock 1 with level 2, so completing this level should raise un_lock to 2.
        PlayerPrefs.SetInt("un_lock", 1);
        var manager = Level(2);
        var truck = Truck;
        Play.Do("press acclerator_dwn");

        while (Play.Spawned("finishLine") == 0) Run(1 / 60.0);
        // The line appears once the distance reaches about 2800, and the slider holds z − speed,
        // the position before the latest frame's move.
        Assert.InRange(truck.distance_slider.value, 2800, 2810);
        Assert.Equal(truck.transform.position.z - truck.speed, truck.distance_slider.value, 0.1);
        while (!truck.gamecompleat) Run(1 / 60.0);
        Assert.Equal(2, PlayerPrefs.GetInt("un_lock"));

        // 3.9 s after completing, the panel is still off; a traffic hit then brings it up within
        // 0.2 s and disables the truck, with no glass or gameover.
        Run(3.9);
        Assert.False(manager.panal_compleate.activeSelf);
        Play.Do("hit trafic");
        Run(0.2);
        Assert.True(manager.panal_compleate.activeSelf);
        Assert.False(truck.enabled);
        Assert.False(truck.gameover || manager.broken_glass.activeSelf);
        // Completion is counted once: un_lock stays 2 and only one finish line exists.
        Assert.Equal(2, PlayerPrefs.GetInt("un_lock"));
        Assert.Equal(1, Play.Spawned("finishLine"));
    }

    [Fact]
    public void Finish_UnlocksOnlyAtOrPastTheUnlockedLevel()
    {
        PlayerPrefs.SetInt("un_lock", 3);
        var manager = Level(2);
        // Called directly, outside a frame. With un_lock 3, above level 2, nothing changes; with
        // un_lock 2, equal to the level, it rises to 3.
        manager.levelCompleat();
        Assert.Equal(3, PlayerPrefs.GetInt("un_lock"));

        PlayerPrefs.SetInt("un_lock", 2);
        manager.levelCompleat();
        Assert.Equal(3, PlayerPrefs.GetInt("un_lock"));
    }

    [Fact]
    public void Spawns_TrafficOnlyIntoFreeLanes_CoinsEvery1Point5s_OneBombPer15s()
    {
        Level(1);
        var truck = Truck;
        // All lanes are blocked, so no traffic may spawn; before counts the cars from the first
        // frame, which stay first in the object list.
        Play.Do("lane 0 blocked");
        Play.Do("lane 1 blocked");
        Play.Do("lane 2 blocked");
        int before = Play.Spawned("trafic");
        // The 3.05 s run is 183 frames; it yields three coins and one bomb while traffic stays
        // put.
        Run(3.05);
        Assert.Equal(before, Play.Spawned("trafic"));
        Assert.Equal(3, Play.Spawned("coin"));
        Assert.Equal(1, Play.Spawned("Bomb"));

        Play.Do("lane 2 free");
        // At about 14.87 s into the level there is still one bomb; 0.3 s later, past 15 s, there
        // are two.
        Run(11.8);
        Assert.Equal(1, Play.Spawned("Bomb"));
        // Skip(before) drops the cars spawned before blocking, since Copies keeps creation order;
        // the rest must all sit at lane 2's x.
        var trafic = Play.Copies("trafic").Skip(before).ToList();
        // Tries into a blocked lane start no timer, so the freed lane still gets one car per 3 s.
        Assert.InRange(trafic.Count, 1, 4);
        Assert.All(trafic, car => Assert.Equal(truck.target[2].position.x, car.transform.position.x));
        Run(0.3);
        Assert.Equal(2, Play.Spawned("Bomb"));
    }

    [Theory]
    [InlineData(1, 3)]
    [InlineData(3, 2)]
    public void Spawns_TrafficAtLowSpeedEvery3s_From2sFromLevel3(int level, double seconds)
    {
        // Level already ran one frame, so Run(seconds − 0.05) stops just short of the interval
        // with two cars, and 0.15 s more passes it for a third.
        Level(level);
        Run(seconds - 0.05);
        Assert.Equal(2, Play.Spawned("trafic"));
        Run(0.15);
        Assert.Equal(3, Play.Spawned("trafic"));
    }

    [Fact]
    public void Crash_AboveSpeed0Point8ShowsBrokenGlassThenTheFailedPanel()
    {
        var manager = Level(1);
        var truck = Truck;
        // Speed is set directly and the hits come without frames, so the glass is checked at once:
        // a trafic hit at 0.8 and a side_block hit at 0.9 both leave it off.
        truck.speed = 0.8f;
        Play.Do("hit trafic");
        truck.speed = 0.9f;
        Play.Do("hit side_block");
        Assert.False(manager.broken_glass.activeSelf);

        // A trafic hit at 0.9 breaks the glass; the failed panel follows between 2.9 and 3.1 s
        // later, with the truck disabled.
        Play.Do("hit trafic");
        Assert.True(manager.broken_glass.activeSelf);
        Run(2.9);
        Assert.False(manager.Panal_levelfaild.activeSelf);
        Run(0.2);
        Assert.True(manager.Panal_levelfaild.activeSelf);
        Assert.False(truck.enabled);
    }

    [Fact]
    public void Pause_EscapeFreezesAndResumes_ButNotOverAnEndPanel()
    {
        var manager = Level(1);
        var truck = Truck;
        Play.Do("press acclerator_dwn");
        Run(1);
        float speed = truck.speed, z = truck.transform.position.z;

        // Escape is seen by one frame only. For the next second the time scale is 0, the pause
        // panel is up and z has not moved, not even in the escape's own frame.
        Play.Do("key escape");
        Run(1);
        Assert.Equal(0, Time.timeScale);
        Assert.True(manager.panal_pause.activeSelf);
        Assert.Equal(z, truck.transform.position.z);

        // A second escape restores time scale 1 and the speed from before the pause, within 0.01.
        Play.Do("key escape");
        Run(1 / 60.0);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(speed, truck.speed, 0.01);

        // With the accelerator still held, this hit is expected to end the level; 3.1 s later,
        // escape leaves time running and the pause panel shut.
        Play.Do("hit trafic");
        Run(3.1);
        Play.Do("key escape");
        Run(1 / 60.0);
        Assert.Equal(1, Time.timeScale);
        Assert.False(manager.panal_pause.activeSelf);
    }

    [Fact]
    public void NextLevel_FillsTheBarShowsAdsSavesTheLevelAndReloads()
    {
        var manager = Level(2);
        Play.Do("press next_btn");
        // The bar is half full after 1 s, so it fills over 2 s.
        Run(1);
        Assert.Equal(0.5, manager.loadingBar.value, 0.02);

        // By 2.1 s, level 3 is saved and two ads have shown: AdMob native, then either AppLovin or
        // Unity Ads.
        Run(1.1);
        Assert.Equal(3, PlayerPrefs.GetInt("level"));
        Assert.Equal("ad: AdMob native", Ads()[0]);
        Assert.Contains(Ads()[1], new[] { "ad: AppLovin interstitial", "ad: Unity Ads" });
        // A load happens at the end of a frame and Start only in the next, so this frame lets the
        // rebuilt manager turn on level_3.
        Run(1 / 60.0);
        var next = GameObject.Find("Game manager").GetComponent<Gamemanager>();
        Assert.NotSame(manager, next);
        Assert.True(next.level_3.activeSelf);
    }

    [Fact]
    public void Restart_ShowsTheHeyzapAdAndReloadsTheSameLevel()
    {
        var manager = Level(4);
        Play.Do("press Restart");
        // 2.1 s covers the 2 s bar, and the extra frame runs the rebuilt scene's Start; exactly
        // two ads appear, in this order.
        Run(2.1);
        Run(1 / 60.0);

        Assert.Equal(new[] { "ad: AdMob native", "ad: Heyzap interstitial" }, Ads());
        var reloaded = GameObject.Find("Game manager").GetComponent<Gamemanager>();
        Assert.NotSame(manager, reloaded);
        Assert.True(reloaded.level_4.activeSelf);
    }

    [Fact]
    public void Menu_LoadsScene1()
    {
        Level(1);
        Play.Do("press menue");
        // The load request is carried out at the end of this frame, leaving the empty scene 1.
        Run(1 / 60.0);

        Assert.Equal(1, Application.loadedLevel);
    }

    [Fact]
    public void EngineSound_PitchRisesWhileHeld_AndComesBackAfter3sOrOnRelease()
    {
        var sound = Level(1).GetComponent<AudioSource>();
        Play.Do("press acclerator_dwn");
        Run(1);
        // Held for 1 s, the engine sound has a pitch of 1.3 at full volume.
        Assert.Equal(1.3, sound.pitch, 0.01);
        Assert.Equal(1, sound.volume);

        // After about 3 s held, the pitch falls back into 1..1.1.
        Run(2.05);
        Assert.InRange(sound.pitch, 1, 1.1);
        // Releasing sets pitch 1 and volume 0.5 at once, with no frame run.
        Play.Do("press acclerator_up");
        Assert.Equal((1f, 0.5f), (sound.pitch, sound.volume));
    }

    [Fact]
    public void Coins_RaiseTheScoreAndTheSavedTotal()
    {
        PlayerPrefs.SetInt("totalScore", 5);
        var manager = Level(1);
        // Each press adds 1 to the shown score and to the saved total: 5 + 2 = 7.
        Play.Do("press scorAdd");
        Play.Do("press scorAdd");

        Assert.Equal("2", manager.ScoreText.text);
        Assert.Equal(7, PlayerPrefs.GetInt("totalScore"));
    }

    [Fact]
    public void Splash_FillsShowsOneAdPast70PercentThenLoadsTheMenu()
    {
        Play.Do("scene 0");
        var loader = GameObject.Find("Loading").GetComponent<LoadingBar>();
        // With a loadingTime of 3 s, 2.05 s is 68% and no ad has shown yet.
        Run(2.05);
        Assert.Equal("68%", loader.percent.text);
        Assert.Empty(Ads());

        // By 2.15 s, about 72% and past 70%, the StartApp ad has shown once, and the scene has not
        // changed yet.
        Run(0.1);
        Assert.Equal(new[] { "ad: StartApp splash" }, Ads());
        Assert.Equal(0, Application.loadedLevel);
        // At 3.05 s the 3 s have passed and the load into scene 1 has been carried out.
        Run(0.9);
        Assert.Equal(1, Application.loadedLevel);
    }

    [Fact]
    public void LaneTrigger_IsFreeUntilTrafficEnters_AndOtherTagsChangeNothing()
    {
        // A lone marker with no scene load: SendMessage reaches the script directly, and a coin
        // entering or leaving changes nothing.
        var lane = new GameObject("lane").AddComponent<target_collision>();
        var coin = new GameObject("coin") { tag = "coin" }.AddComponent<Collider>();
        var car = new GameObject("car") { tag = "trafic" }.AddComponent<Collider>();

        lane.gameObject.SendMessage("OnTriggerEnter", coin);
        Assert.True(lane.collision);
        lane.gameObject.SendMessage("OnTriggerEnter", car);
        Assert.False(lane.collision);
        lane.gameObject.SendMessage("OnTriggerExit", coin);
        Assert.False(lane.collision);
        lane.gameObject.SendMessage("OnTriggerExit", car);
        Assert.True(lane.collision);
    }
}
