// The engine's part: builds the scenes and prefabs Unity would load, runs frames, reads commands.
using System;
using System.Globalization;
using System.Linq;
using CnControls;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Registers the scene builder and the prefabs, then runs the Cover scene's first frames before any
// command is read.
Host.Start();
// Reads one command per line until input ends or a quit command sets quitRequested; Run prints its
// own errors, so a bad line never stops the loop.
for (string line; !Application.quitRequested && (line = Console.ReadLine()) != null;)
    Host.Run(line);

/// <summary>
/// Feeds text commands to the engine and builds, in code, every scene and prefab the game asks for
/// by name.
/// </summary>
public static class Host
{
    public static void Start()
    {
        // This must be set before the first load, because the frame that ends with a pending scene
        // calls it to fill that scene.
        Engine.BuildScene = Build;
        // Each lambda captures its own n because a foreach variable is fresh on every pass, so
        // Level/Level2 builds Level(2), not Level(3).
        foreach (int n in new[] { 1, 2, 3 })
            Resources.prefabs["Level/Level" + n] = () => Level(n);
        Resources.prefabs["Bus/Bus1"] = () => Bus("Bus1", 7);
        Resources.prefabs["Bus/Bus2"] = () => Bus("Bus2", 9);
        Resources.prefabs["Tip1"] = () => Go("Tip1");
        Resources.prefabs["Tip2"] = () => Go("Tip2");
        // This only marks Cover as pending; the engine builds it at the end of the next frame.
        SceneManager.LoadScene("Cover");
        // Two frames: the first ends by building Cover and running Awake, and the second runs
        // Start and the first Update for its active scripts.
        Engine.Run(2 * Engine.frame);
    }

    static GameObject Go(string name, GameObject parent = null, bool active = true, float x = 0, float y = 0, float z = 0)
    {
        var g = new GameObject(name);
        // The parent must be set before the position, because the position setter stores the value
        // relative to the current parent.
        g.transform.parent = parent?.transform;
        g.transform.position = new Vector3(x, y, z);
        // SetActive asks the engine for Awake calls, which it skips while a scene or prefab is
        // being built.
        g.SetActive(active);
        return g;
    }

    static T Add<T>(string name, GameObject parent = null, bool active = true, float x = 0, float y = 0, float z = 0) where T : Component, new() =>
        Go(name, parent, active, x, y, z).AddComponent<T>();

    // A UI panel shown and hidden by its tween name.
    static GameObject Tween(string name, GameObject parent = null, bool active = false)
    {
        // Panels start inactive unless asked otherwise; the static UITween calls still reach them
        // because they search inactive objects too.
        var t = Add<UITween>(name, parent, active);
        t.tweenName = name;
        return t.gameObject;
    }

    static CameraData Setting(string name, float distance, float height) => new() { name = name, distance = distance, height = height };

    /// <summary>
    /// The engine calls this with building raised, so Awake waits until the whole scene exists with
    /// every reference set.
    /// </summary>
    static void Build(string scene)
    {
        switch (scene)
        {
            case "Cover":
                var cover = Add<Cover>("Canvas");
                cover.sound = Add<Toggle>("Sound");
                cover.music = Add<Toggle>("Music");
                Tween("Cover");
                Tween("Setting");
                Add<Coins>("Coins").text = Add<Text>("CoinsText");
                var choose = Add<CtrlChoose>("CtrlChoose");
                choose.yess = new[] { Go("Mark1", choose.gameObject), Go("Mark2", choose.gameObject), Go("Mark3", choose.gameObject) };
                Add<ExitGame>("ExitGame");
                break;
            case "Loading":
                Add<Loading>("Loading");
                break;
            case "Game":
                Game();
                break;
            default:
                // An unknown name still replaces the old scene, leaving an empty one.
                Console.WriteLine("empty scene " + scene);
                break;
        }
    }

    static void Game()
    {
        var follow = Add<SmoothFollow>("Main Camera");
        follow.gameObject.AddComponent<Camera>();
        // SmoothFollow starts on Camera1, and a bus's OverrideYiliCamera swaps in its own setting
        // under that name.
        follow.cameraDatas = new[] { Setting("Camera1", 6, 3), Setting("Camera2", 12, 10), Setting("Camera3", 8, 5), Setting("Dead", 15, 8), Setting("FristCamera", 0, 2) };
        var ui = Add<CarParkUICtrl>("UI");
        var rule = ui.gameRule = Add<CarParkGameRule>("GameRule");
        rule.uiCtrl = ui;
        rule.followCamera = follow;
        rule.cameraList = new[] { "Camera1", "FristCamera", "Camera2" };
        ui.gameTimeText = Add<Text>("Time");
        ui.goodText = Add<Text>("Score");
        ui.bestTime = Add<Text>("BestTime");
        rule.musicText = Add<Text>("Music");
        // The text sits on an inactive panel, so Find and Show don't reach it until the panel is
        // shown.
        ui.infoText = Tween("ShowInfo").AddComponent<Text>();
        rule.scoreanim = Tween("Addscore");
        rule.scoreanim.AddComponent<Text>();
        ui.pause = Tween("Pause");
        ui.fail = Tween("Fail");
        ui.win = Tween("win");
        // The bonus texts are children of win, so they count as inactive while win is hidden.
        ui.starBonue = Add<Text>("StarBonus", ui.win);
        ui.timeBonus = Add<Text>("TimeBonus", ui.win);
        ui.totalBonus = Add<Text>("TotalBonus", ui.win);
        ui.starInfo = Add<Text>("StarInfo", ui.win);
        ui.timeInfo = Add<Text>("TimeInfo", ui.win);
        foreach (var name in new[] { "Star1", "Star2", "Star3", "winOver", "winOverButton" })
            Tween(name, ui.win);
        foreach (var name in new[] { "BestStar1", "BestStar2", "BestStar3", "ResetAnim" })
            Tween(name);
        Tween("BusInfoShow", active: true);
        ui.blackmask = Go("BlackMask");
        rule.blackbg = Tween("BlackBg");
        rule.blackanim = rule.blackbg.GetComponent<UITween>();
        rule.resetPlayButton = Add<Button>("ResetButton");
        rule.resetPlayButton.interactable = false;
        // Because it is inactive, GameObject.Find and the move command can't reach it until
        // something activates it.
        rule.finalPoint = Go("FinalPoint", active: false, z: 80);
        var controls = Add<CarControlUI>("CarControlUI");
        controls.ctrls = new[] { Go("Ctrl1", controls.gameObject), Go("Ctrl2", controls.gameObject), Go("Ctrl3", controls.gameObject) };
        foreach (var name in new[] { "Horizontal", "Vertical", "Jump" })
            Add<DpadAxis>(name).AxisName = name;
        // This is a 200 by 1 by 200 box centred at y -0.5, so its top face lies at y 0.
        var ground = Add<BoxCollider>("Ground", y: -0.5f);
        ground.size = new Vector3(200, 1, 200);
        ground.gameObject.layer = 8;
        var people = rule.NowPeople = Add<DancePeople>("DancePeople", x: 3, y: 2, z: 10);
        people.gameObject.AddComponent<Animator>();
        people.gameObject.AddComponent<AudioSource>();
        // Mask 256 has only bit 8 set, the ground's layer; a ray cast with it straight down from
        // (3, 2, 10) meets the box top at (3, 0, 10).
        people.groundLayer = 1 << 8;
        // Every public AudioClip[] field of DancePeople gets two clips named after it, so a field
        // f gets f1 and f2, whatever fields the class has.
        foreach (var clips in typeof(DancePeople).GetFields().Where(f => f.FieldType == typeof(AudioClip[])))
            clips.SetValue(people, new[] { new AudioClip { name = clips.Name + "1" }, new AudioClip { name = clips.Name + "2" } });
        var stop = Go("Stop1");
        Go("Point1", stop, x: 0, z: 14);
        Go("Point2", stop, x: 2, z: 16);
        Go("Point3", stop, x: 4, z: 16);
        Add<Renderer>("ColorDoor", x: -4, z: 30).gameObject.AddComponent<ColorDoor>();
    }

    // Level n: the bus start, n + 1 mission points and a checkpoint.
    static GameObject Level(int n)
    {
        var level = Go("Level" + n);
        Go("CarStartPoint", level);
        for (int i = 1; i <= n + 1; i++)
            Go("MissionPoint" + i, level, z: 20 * i).tag = "MissionPoint";
        var check = Add<RecordPosition>("Checkpoint", level, z: 30);
        check.position = check.transform.position;
        // Resources.Load drops these objects from the scene list, so they exist only as a prefab
        // until they are instantiated.
        return level;
    }

    static GameObject Bus(string name, float distance)
    {
        var bus = Go(name);
        bus.AddComponent<RCCCarControllerV2>();
        bus.AddComponent<Rigidbody>();
        var objects = bus.AddComponent<BusObjects>();
        objects.outsideBusObject = Go("Outside", bus);
        objects.insideBusObject = Go("Inside", bus, false);
        objects.firstcamer = Add<Camera>("FirstCamera", bus, y: 2);
        objects.firstcamer.enabled = false;
        // The name Camera1 lets OverrideTargetData put this setting in place of the follow
        // camera's Camera1, giving distance 9 for Bus2.
        bus.AddComponent<OverrideYiliCamera>().data = Setting("Camera1", distance, 4);
        return bus;
    }

    public static void Run(string line)
    {
        // Blank entries are dropped, so extra spaces don't matter, and an empty line has no first
        // word and falls into the null case.
        var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (a.FirstOrDefault())
            {
                case "load":
                    // One frame: the scene is built and awake; its Start comes with the next frame.
                    SceneManager.LoadScene(a[1]);
                    Engine.Run(0);
                    break;
                case "call":
                    // Words after the member are joined back with single spaces into one argument,
                    // so text may contain spaces; with no words, arg is null.
                    Call(a[1], a[2], a.Length > 3 ? string.Join(" ", a[3..]) : null);
                    break;
                case "post":
                    // Observers receive a Notification whose sender is null.
                    NotificationCenter.DefaultCenter.PostNotification(null, a[1]);
                    break;
                case "move":
                    Find(a[1]).transform.position = new Vector3(Number(a[2]), Number(a[3]), Number(a[4]));
                    break;
                case "wait":
                    // The time is in seconds at 30 frames a second, so wait 1 runs 30 frames, and
                    // wait 0.01 rounds to none but still runs one.
                    Engine.Run(Number(a[1]));
                    break;
                case "show":
                    Show();
                    break;
                case "quit":
                    Application.Quit();
                    break;
                case null:
                    break;
                default:
                    throw new Exception("unknown command " + a[0]);
            }
        }
        catch (Exception e)
        {
            // Reflection wraps an error thrown by a called method in TargetInvocationException, so
            // the inner message is the one that tells what failed.
            Console.WriteLine("error: " + (e.InnerException ?? e).Message);
        }
    }

    /// <summary>
    /// Invariant culture makes 0.5 parse the same under any system locale.
    /// </summary>
    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static GameObject Find(string name) => GameObject.Find(name) ?? throw new Exception("no active object " + name);

    // As a button, toggle or trigger would: a public method or field of the first active TYPE.
    static void Call(string type, string member, string arg)
    {
        // This matches the short type name among active objects only and takes the first in
        // creation order.
        var c = UnityEngine.Object.FindObjectsOfType<Component>().FirstOrDefault(x => x.GetType().Name == type) ?? throw new Exception("no active " + type);
        // A public field takes precedence over a method of the same name.
        var field = c.GetType().GetField(member);
        if (field != null)
        {
            field.SetValue(c, Arg(arg, field.FieldType));
            return;
        }
        var method = c.GetType().GetMethod(member) ?? throw new Exception(type + " has no " + member);
        // Every parameter gets the same text, and when there is no text a parameter with a default
        // uses it; call CarControlUI ChangeCtrl 1 passes the int 1 and leaves only Ctrl2 active.
        var result = method.Invoke(c, method.GetParameters().Select(p => arg == null && p.HasDefaultValue ? p.DefaultValue : Arg(arg, p.ParameterType)).ToArray());
        if (method.ReturnType != typeof(void))
            Console.WriteLine(member + " returned " + result);
    }

    static object Arg(string arg, Type type)
    {
        if (type == typeof(Transform[]))
            return Find(arg).transform.Cast<Transform>().ToArray();
        if (type == typeof(GameObject))
            return Find(arg);
        // This takes the first component on the named object that has the type or derives from it.
        if (typeof(Component).IsAssignableFrom(type))
            return Find(arg).GetComponents<Component>().FirstOrDefault(type.IsInstanceOfType) ?? throw new Exception(arg + " has no " + type.Name);
        // Anything else goes through Convert.ChangeType, for example 2.5 for a float or true for a
        // bool.
        return Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
    }

    static void Show()
    {
        // Only active objects are listed, in creation order, each with its world position.
        foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>())
        {
            var line = t.name + " " + t.position;
            foreach (var c in t.gameObject.GetComponents<Component>())
            {
                line += c switch
                {
                    Text x => " text=\"" + x.text + "\"",
                    Toggle x => " isOn=" + x.isOn,
                    Button x => " interactable=" + x.interactable,
                    Renderer x => " color=" + x.material.color,
                    _ => "",
                };
            }
            Console.WriteLine(line);
        }
    }
}
