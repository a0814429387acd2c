using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the engine's and the scenes' part: builds each scene from the game's own scripts, wires
/// their fields as the scene does, steps frames and passes on buttons, tilt, keys and collisions.
/// </summary>
public static class Play
{
    /// <summary>
    /// Engine.Load calls sceneBuilder without a null check, so this must have run before the first
    /// load.
    /// </summary>
    static Play() => Engine.sceneBuilder = Build;

    /// <summary>
    /// Index 0 is the splash, 1 the menu and 2 the level; any other index leaves the cleared scene
    /// empty.
    /// </summary>
    public static void Build(int index)
    {
        if (index == 0) Splash();
        if (index == 1) Console.WriteLine("scene 1, the menu: its scripts are not part of this project, so it is empty");
        if (index == 2) Level();
    }

    public static LoadingBar Splash()
    {
        var loader = new GameObject("Loading").AddComponent<LoadingBar>();
        loader.loadingTime = 3;
        loader.loadingBar = Ui<Slider>("Loading bar");
        loader.percent = Ui<Text>("Percent");
        return loader;
    }

    /// <summary>The Game manager comes first, so that its Start sets the truck's goal and body before the truck's Start.</summary>
    public static Gamemanager Level()
    {
        var manager = new GameObject("Game manager").AddComponent<Gamemanager>();
        manager.gameObject.AddComponent<AudioSource>();
        var truck = new GameObject("truck").AddComponent<CarAI>();
        truck.gameObject.AddComponent<AudioSource>();

        // The only panel left active; Off makes the other panels and the loading image start
        // hidden.
        manager.gamPlay_panal = new GameObject("gameplay");
        manager.panal_pause = Off("pause");
        manager.Panal_levelfaild = Off("failed");
        manager.panal_compleate = Off("complete");
        manager.loading_img = Off("loading");
        manager.loadingBar = manager.loading_img.AddComponent<Slider>();
        manager.loadingTime = 2;
        manager.ScoreText = Ui<Text>("Score");
        manager.broken_glass = Off("broken glass");
        // levels[n − 1] is level_n, e.g. levels[2] is level_3.
        var levels = Enumerable.Range(1, 10).Select(n => Off("level_" + n)).ToArray();
        (manager.level_1, manager.level_2, manager.level_3, manager.level_4, manager.level_5) = (levels[0], levels[1], levels[2], levels[3], levels[4]);
        (manager.level_6, manager.level_7, manager.level_8, manager.level_9, manager.level_10) = (levels[5], levels[6], levels[7], levels[8], levels[9]);
        manager.truckBody = Enumerable.Range(1, 6).Select(n => Off("truck body " + n)).ToArray();
        manager.button_sound = manager.crashSound = truck.clapingSound = new AudioClip();

        truck.car_body = new GameObject("car body");
        truck.car_body.AddComponent<RectTransform>();
        // Status reads steering[sA], so sA has to stay within 0..5.
        truck.steering = Enumerable.Range(1, 6).Select(n => new GameObject("steering " + n)).ToArray();
        truck.manCamere = new GameObject("Main Camera");
        truck.acclaration_12 = Ui<Text>("dial");
        truck.distance_slider = Ui<Slider>("distance");
        truck.fireEfect = Off("fire");
        truck.target = new Transform[3];
        var lanes = new target_collision[3];
        for (int i = 0; i < 3; i++)
        {
            var marker = new GameObject("lane " + i);
            // Parented before positioning, so the setter stores an offset and each marker rides
            // with the truck: x is −3, 0 and 3 for i = 0, 1 and 2, ten units ahead.
            marker.transform.parent = truck.transform;
            marker.transform.position = new Vector3(3 * i - 3, 0, 10);
            truck.target[i] = marker.transform;
            lanes[i] = marker.AddComponent<target_collision>();
        }
        (truck.left_1, truck.center_1, truck.right_1) = (lanes[0], lanes[1], lanes[2]);
        // Instantiate copies name and tag, so a copy of "trafic 2" is named "trafic 2(Clone)",
        // which Copies counts under "trafic".
        truck.trafic = Enumerable.Range(0, 5).Select(n => new GameObject("trafic " + n) { tag = "trafic" }.transform).ToArray();
        truck.coin = Enumerable.Range(0, 3).Select(n => new GameObject("coin " + n) { tag = "coin" }.transform).ToArray();
        truck.Bomb = new GameObject("Bomb").transform;
        truck.finishLine = new GameObject("finishLine").transform;
        return manager;
    }

    /// <summary>One command of the README; false for a line it does not understand.</summary>
    public static bool Do(string line)
    {
        // Looked up per command, since a scene load replaces every object; Find sees only active
        // objects, so either may be null.
        var manager = GameObject.Find("Game manager")?.GetComponent<Gamemanager>();
        var truck = GameObject.Find("truck");
        // Empty entries are dropped, so extra spaces are fine; a wrong word count or a failed
        // parse falls through to false.
        switch (line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            case ["scene", var n] when int.TryParse(n, out int index):
                Engine.Load(index);
                return true;
            case ["set", var key, var n] when int.TryParse(n, out int value):
                PlayerPrefs.SetInt(key, value);
                return true;
            // DeclaredOnly limits buttons to Gamemanager's own public methods and leaves out
            // inherited ones such as StartCoroutine; the method is invoked with no arguments.
            case ["press", var name] when manager != null && typeof(Gamemanager).GetMethod(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly) is { } button:
                // Scripts not yet started get Start first, as the engine delivers input inside a
                // frame.
                Engine.StartAll();
                button.Invoke(manager, null);
                return true;
            // Invariant culture, so "0.2" parses the same everywhere; the tilt holds until the
            // next tilt command.
            case ["tilt", var x] when float.TryParse(x, NumberStyles.Float, CultureInfo.InvariantCulture, out float tilt):
                Input.acceleration = new Vector3(tilt, 0, 0);
                return true;
            case ["key", "escape"]:
                // Step clears keyDown at the end of its frame, so one command is seen by one
                // frame's Update.
                Input.keyDown = KeyCode.Escape;
                return true;
            case ["hit", var tag] when truck != null:
                Engine.StartAll();
                // Only the new obstacle's tag tells the truck what it hit, e.g. "trafic" or
                // "side_block".
                truck.SendMessage("OnCollisionEnter", new Collision { gameObject = new GameObject("obstacle") { tag = tag } });
                return true;
            case ["lane", var n, var state] when truck != null && state is "blocked" or "free" && int.TryParse(n, out int lane) && lane >= 0 && lane < 3:
                Engine.StartAll();
                var car = new GameObject("car") { tag = "trafic" }.AddComponent<Collider>();
                // Entering makes the lane's target_collision report blocked, and exiting makes it
                // free.
                truck.GetComponent<CarAI>().target[lane].gameObject.SendMessage(state == "blocked" ? "OnTriggerEnter" : "OnTriggerExit", car);
                return true;
            case ["run", var s] when float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                // Rounded to whole frames of 1/60 s: "run 1" is 60 frames, "run 0.25" is 15, and
                // anything under 1/120 s runs none.
                for (int frame = 0; frame < Math.Round(seconds * 60); frame++) Engine.Step(1 / 60f);
                return true;
        }
        return false;
    }

    /// <summary>What a player would see, on one line.</summary>
    public static string Status()
    {
        if (Application.loadedLevel == 0)
        {
            var loader = GameObject.Find("Loading").GetComponent<LoadingBar>();
            return $"splash: bar {loader.loadingBar.value:0.00} {loader.percent.text}";
        }
        if (Application.loadedLevel != 2) return "scene " + Application.loadedLevel;
        var manager = GameObject.Find("Game manager").GetComponent<Gamemanager>();
        var truck = GameObject.Find("truck").GetComponent<CarAI>();
        var sound = manager.GetComponent<AudioSource>();
        // Active panels only, by these names, in this fixed order.
        var panels = new[] { ("gameplay", manager.gamPlay_panal), ("pause", manager.panal_pause), ("failed", manager.Panal_levelfaild), ("complete", manager.panal_compleate), ("broken glass", manager.broken_glass) }
            .Where(p => p.Item2.activeSelf).Select(p => p.Item1).ToList();
        // The bar's 0..1 range prints as a percent, e.g. 0.5 as loading 50%.
        if (manager.loading_img.activeSelf) panels.Add($"loading {manager.loadingBar.value:0%}");
        // FindIndex gives −1 when no body is active, which makes body 0, shown as none; otherwise
        // counting starts at 1.
        int body = Array.FindIndex(manager.truckBody, b => b.activeSelf) + 1;
        return $"level: dial {truck.acclaration_12.text} | distance {truck.distance_slider.value:0}/{truck.distance_slider.maxValue:0}"
            + $" | score {manager.ScoreText.text} | panels {string.Join(",", panels)} | timeScale {Time.timeScale}"
            + $" | pitch {sound.pitch:0.00} volume {sound.volume:0.0} | body {(body > 0 ? body.ToString() : "none")}"
            + $" | truck x {truck.transform.position.x:0.00} wheel {truck.steering[truck.sA].transform.eulerAngles.z:0}"
            + $" | spawned trafic {Spawned("trafic")} coin {Spawned("coin")} bomb {Spawned("Bomb")} finish {Spawned("finishLine")}"
            + $" | saved level {PlayerPrefs.GetInt("level")} un_lock {PlayerPrefs.GetInt("un_lock")} totalScore {PlayerPrefs.GetInt("totalScore")}";
    }

    /// <summary>
    /// Templates do not end in (Clone), so only spawned copies count, oldest first, since objects
    /// keep creation order.
    /// </summary>
    public static GameObject[] Copies(string template) => Engine.objects.Where(o => o.name.StartsWith(template) && o.name.EndsWith("(Clone)")).ToArray();

    public static int Spawned(string template) => Copies(template).Length;

    /// <summary>
    /// Inactive from the start, so Find and StartAll skip it and Status leaves it out until a
    /// script turns it on.
    /// </summary>
    static GameObject Off(string name)
    {
        var off = new GameObject(name);
        off.SetActive(false);
        return off;
    }

    static T Ui<T>(string name) where T : Component, new() => new GameObject(name).AddComponent<T>();
}
