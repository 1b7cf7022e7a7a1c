/*
 * Builds each scene's objects in code and registers the builders with SceneManager under a name
 * and a build index, so loading a scene by either runs its builder. Make, Add and MakeButton
 * create named objects, optionally parented and placed, with one component or click listener each.
 * Menu wires a camera with five viewpoints, the buttons that move between them, the options and
 * pad-tester objects, and a console. Level lays out ground and water, prefab templates, four
 * players with ammo sliders, trees, an enemy spawner, a beacon, the pause menu and a console.
 * SceneManager wakes the new root objects only after a builder returns, so every field set here is
 * in place by then.
 */
using System.Collections.Generic;
using IxreLor.Console;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The scenes as the editor would save them: each builder makes the objects and sets the fields
/// and button listeners. Art is blank placeholders.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// LevelName is also what the Start button passes to LoadLevel.
    /// </summary>
    public const string MenuName = "menu", LevelName = "level";

    public static void Register()
    {
        // Build index 0 is the menu, which Program loads first; registering a name again replaces
        // its entry.
        SceneManager.Register(MenuName, 0, Menu);
        SceneManager.Register(LevelName, 1, Level);
    }

    static GameObject Make(string name, Transform parent = null, Vector3 position = default, bool active = true)
    {
        GameObject go = new GameObject(name);
        // The parent is set before the local position, so the position is relative to the parent,
        // or to the world when the parent is null.
        go.transform.parent = parent;
        go.transform.localPosition = position;
        // Only the console panel, the menu panels other than MainMenu, and the pause menu are made
        // inactive.
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Each component gets its own new object, named so that Program's click, pick and show
    /// commands can find it.
    /// </summary>
    static T Add<T>(string name, Transform parent = null, Vector3 position = default) where T : Component =>
        Make(name, parent, position).AddComponent<T>();

    static Button MakeButton(string name, Transform parent, UnityEngine.Events.UnityAction onClick = null)
    {
        Button b = Add<Button>(name, parent);
        // Buttons made without an action get no listener here. Play, Options, Quit, PlayersBack,
        // TestPads, Keep and Bye are only handed to the camera's lists.
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    static EventSystem MakeEventSystem() => Add<EventSystem>("EventSystem");

    /// <summary>The console: scaled to nothing, its panel (first child) hidden until opened.</summary>
    static ConsoleManager MakeConsole(CinematicCamera cc, GameObject gib)
    {
        ConsoleManager console = Add<ConsoleManager>("Console");
        console.transform.localScale = new Vector3(0, 0, 1);
        GameObject panel = Make("ConsolePanel", console.transform, active: false);
        console.input = Add<Text>("ConsoleInput", panel.transform);
        console.message = Add<Text>("ConsoleMessage", panel.transform);
        // The menu passes its camera and no gib; the level passes a gib template and no camera.
        console.cc = cc;
        console.gib = gib;
        return console;
    }

    /// <summary>Scene 0: the cinematic main menu with its five viewpoints, options and pad tester.</summary>
    public static void Menu()
    {
        EventSystem es = MakeEventSystem();
        GameObject rig = Make("CameraRig");
        GameObject arm = Make("CameraArm", rig.transform);
        GameObject cam = Make("Main Camera", arm.transform);
        // Camera.main finds the camera by this tag, and Renderer.isVisible relies on Camera.main.
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        CinematicCamera cc = cam.AddComponent<CinematicCamera>();
        cc.es = es;
        // Viewpoints: 0 main menu, 1 players and pad tester, 2 options, 3 keep the new settings?, 4 goodbye (quits).
        cc.positions = new List<Vector3> { new Vector3(0, 2, -10), new Vector3(12, 2, -6), new Vector3(-12, 2, -6), new Vector3(-12, 6, -12), new Vector3(0, 20, -20) };
        // Rotations are Euler degrees, paired by index with the positions. For example, viewpoint
        // 1 sits at (12, 2, -6), turned 60 degrees about y.
        cc.rotations = new List<Vector3> { new Vector3(0, 0, 0), new Vector3(0, 60, 0), new Vector3(0, 300, 0), new Vector3(20, 300, 0), new Vector3(60, 0, 0) };
        CinematicCameraAssigner assigner = Add<CinematicCameraAssigner>("CameraAssigner");
        assigner.mainCam = cc;

        ControllerTester ct = Add<ControllerTester>("ControllerTester");
        // The clips are named so Show can report which one this AudioSource is playing.
        ct.gameObject.AddComponent<AudioSource>();
        ct.audio_Up = new AudioClip { name = "Up" };
        ct.audio_Down = new AudioClip { name = "Down" };
        ct.audio_Confirm = new AudioClip { name = "Confirm" };
        ct.audio_Back = new AudioClip { name = "Back" };
        OptionsManager om = Add<OptionsManager>("OptionsManager");
        om.cc = cc;
        om.ct = ct;

        GameObject canvas = Make("Canvas");
        string[] panelNames = { "MainMenu", "Players", "Options", "KeepSettings", "Goodbye" };
        Transform[] groups = new Transform[5];
        for (int k = 0; k < 5; k++)
            groups[k] = Make(panelNames[k] + "Buttons", Make(panelNames[k] + "Panel", canvas.transform, active: k == 0).transform).transform;

        // menuB[i] sends settings[i] (key, speed); KeyFrameToButton selects menuB 0, 3, 4 and 5's groups.
        cc.menuB = new List<Button>
        {
            MakeButton("Play", groups[0]), MakeButton("Options", groups[0]), MakeButton("Quit", groups[0]),
            MakeButton("PlayersBack", groups[1]), MakeButton("TestPads", groups[2]), MakeButton("Keep", groups[3]),
        };
        // These pair by index with menuB: Play (1, 2), Options (2, 2), Quit (4, 2), PlayersBack
        // (0, 2), TestPads (1, 2) and Keep (0, 2).
        cc.settings = new List<Vector2> { new Vector2(1, 2), new Vector2(2, 2), new Vector2(4, 2), new Vector2(0, 2), new Vector2(1, 2), new Vector2(0, 2) };
        Button start = MakeButton("Start", groups[1], () => om.LoadLevel(LevelName));
        Button apply = MakeButton("Apply", groups[2], om.OptionsChanged);
        MakeButton("Back", groups[2], om.GoBackCheckSettings);
        // The old settings are restored before the camera gets the override key.
        MakeButton("Revert", groups[3], () => { om.RestoreOldSettings(); cc.OverrideKey("2|2"); });
        // There is one button per viewpoint, in the order of the viewpoint list; Play and Keep are
        // the same instances as menuB[0] and menuB[5].
        cc.menuObjects = new List<Button> { cc.menuB[0], start, apply, cc.menuB[5], MakeButton("Bye", groups[4]) };
        // The first selection is the MainMenuButtons group that holds Play, not the Play button
        // itself.
        es.firstSelectedGameObject = cc.menuB[0].transform.parent.gameObject;

        om.res = Add<Dropdown>("Resolution", groups[2]);
        om.quality = Add<Dropdown>("Quality", groups[2]);
        // Each dropdown gets a caption Text, which Dropdown fills with the chosen option's text
        // when its value is set.
        foreach (Dropdown d in new[] { om.res, om.quality }) d.captionText = Add<Text>(d.name + "Caption", d.transform);
        om.fullscreen = Add<Toggle>("Fullscreen", groups[2]);
        om.vsync = Add<Toggle>("VSync", groups[2]);
        // VSync starts on, while Fullscreen keeps its default of off.
        om.vsync.isOn = true;

        // The pad tester on the players panel: an icon per pad, connected (XBC) or not (XB).
        Transform pads = groups[1];
        Image Icon(string name) => Add<Image>(name, pads);
        ct.XB1 = Icon("XB1"); ct.XB2 = Icon("XB2"); ct.XB3 = Icon("XB3"); ct.XB4 = Icon("XB4");
        // XBC1 to XBC4 are bare objects, not Images, all parented to the players panel's Buttons
        // group.
        ct.XBC1 = Make("XBC1", pads); ct.XBC2 = Make("XBC2", pads); ct.XBC3 = Make("XBC3", pads); ct.XBC4 = Make("XBC4", pads);
        ct.POneleftStick = Icon("P1LeftStick"); ct.PTwoleftStick = Icon("P2LeftStick"); ct.PThreeleftStick = Icon("P3LeftStick"); ct.PFourleftStick = Icon("P4LeftStick");
        ct.POnerightStick = Icon("P1RightStick"); ct.PTworightStick = Icon("P2RightStick"); ct.PThreerightStick = Icon("P3RightStick"); ct.PFourrightStick = Icon("P4RightStick");
        ct.POneABtn = Icon("P1A"); ct.PTwoABtn = Icon("P2A"); ct.PThreeABtn = Icon("P3A"); ct.PFourABtn = Icon("P4A");

        MakeConsole(cc, null);
    }

    /// <summary>The level: ground with water beside it, four players, trees, enemies, the pause menu and the console.</summary>
    public static void Level()
    {
        EventSystem es = MakeEventSystem();
        GameObject cam = Make("Main Camera", null, new Vector3(0, 25, -25));
        // Pitched 45 degrees down from (0, 25, -25), the forward (0, -0.71, 0.71) reaches the
        // origin after 25·√2 ≈ 35.4 units, so the view centres on the ground.
        cam.transform.rotation = Quaternion.Euler(45, 0, 0);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();

        // Every box also gets a MeshRenderer; the size is the full extent, centred on the object's
        // position.
        Collider Box(GameObject go, Vector3 size, bool trigger = false)
        {
            Collider c = go.AddComponent<Collider>();
            c.size = size;
            c.isTrigger = trigger;
            go.AddComponent<MeshRenderer>();
            return c;
        }
        // Ground from x -15 to 15, its top at 0; the water trigger beside it from x 15 to 35, its top at 1.
        Box(Make("Ground", null, new Vector3(0, -0.5f, 0)), new Vector3(30, 1, 30));
        GameObject water = Make("Water", null, new Vector3(25, 0, 0));
        water.tag = "Water";
        // Because the water is a trigger, bodies that overlap it get OnTriggerEnter.
        Box(water, new Vector3(20, 2, 30), true);

        Shader standard = new Shader { name = "Standard" };
        // The index order is red, blue, green, yellow. Every player gets the whole array, and
        // trees use green as their transparent material.
        Material[] colours =
        {
            new Material(standard) { name = "Red", color = Color.red }, new Material(standard) { name = "Blue", color = new Color(0, 0, 1) },
            new Material(standard) { name = "Green", color = Color.green }, new Material(standard) { name = "Yellow", color = new Color(1, 1, 0) },
        };
        GameObject jet = GameObject.Prefab("WaterJet");
        jet.AddComponent<LineRenderer>();
        GameObject splash = GameObject.Prefab("Splash"), winSplash = GameObject.Prefab("WinSplash"), gib = GameObject.Prefab("Gib");
        GameObject bullet = GameObject.Prefab("Bullet");
        // The bullet template gets fire force 20, a Rigidbody and a 0.2 box, and is handed to each
        // player as bulletTemplate.
        bullet.AddComponent<Bullet_Script>().fireForce = 20;
        bullet.AddComponent<Rigidbody>();
        Box(bullet, new Vector3(0.2f, 0.2f, 0.2f));

        GameObject canvas = Make("Canvas");
        // A y of 0.5 puts each unit-box player's base on the ground top at 0. Players 1 and 2
        // start at x 11, 4 units short of the water's edge at 15.
        Vector3[] starts = { new Vector3(11, 0.5f, -4), new Vector3(11, 0.5f, 4), new Vector3(-5, 0.5f, -4), new Vector3(-5, 0.5f, 4) };
        for (int n = 1; n <= 4; n++)
        {
            GameObject go = Make("Player" + n, null, starts[n - 1]);
            go.tag = "Player";
            // With drag 3, each physics step of 1/60 s keeps 1/(1 + 3/60) ≈ 0.952 of the velocity.
            go.AddComponent<Rigidbody>().drag = 3;
            Box(go, Vector3.one);
            go.AddComponent<AudioSource>();
            Player p = go.AddComponent<Player>();
            p.playerNum = n;
            p.speed = 6;
            p.fireDelta = 0.1f;
            p.range = 15;
            p.maxAmmo = 100;
            p.line = jet;
            p.splash = splash;
            p.winSplash = winSplash;
            p.bulletTemplate = bullet;
            p.playerMaterials = colours;
            p.explodeAudio = new AudioClip { name = "Explode" };
            // Both halves sit at the player's origin.
            p.topHalf = Make("TopHalf", go.transform);
            p.bottomHalf = Make("BottomHalf", go.transform);
            foreach (GameObject half in new[] { p.topHalf, p.bottomHalf })
            {
                // Each half's model is a child object carrying an Animator and a MeshRenderer.
                Add<Animator>(half.name + "Model", half.transform).gameObject.AddComponent<MeshRenderer>();
            }
            // The firing point is a child of the top half, 0.5 up and 0.8 ahead, so it turns with
            // the top half.
            p.firingPoint = Make("FiringPoint", p.topHalf.transform, new Vector3(0, 0.5f, 0.8f));
            p.ps = Add<ParticleSystem>("ParticleEmitter", p.firingPoint.transform);
            p.ps.gameObject.AddComponent<Renderer>();
            p.boostLine = Add<LineRenderer>("BoostLine", go.transform).gameObject;
            // The sliders are numbered and parented to the canvas; FollowPlayer links each one to
            // its player with offset 1.5.
            p.ammoSlider = Add<Slider>("AmmoSlider" + n, canvas.transform);
            FollowPlayer follow = p.ammoSlider.gameObject.AddComponent<FollowPlayer>();
            follow.following = go;
            follow.offset = 1.5f;
        }

        // The two trees at x 20 and 24 stand in the water, whose top is at 1, so their y is 1.5
        // rather than 0.5.
        Vector3[] trees = { new Vector3(-10, 0.5f, 10), new Vector3(4, 0.5f, 12), new Vector3(20, 1.5f, 10), new Vector3(24, 1.5f, -8) };
        foreach (Vector3 at in trees)
        {
            TreeSlaveSript tree = Add<TreeSlaveSript>("Tree", null, at);
            Box(tree.gameObject, Vector3.one, true);
            tree.transparent = colours[2];
        }

        GameObject enemy = GameObject.Prefab("Enemy");
        enemy.AddComponent<Enemy>();
        enemy.AddComponent<Rigidbody>();
        Box(enemy, Vector3.one);
        enemy.AddComponent<NavMeshAgent>();
        // The spawner sits at the (-12, -12) corner of the ground and holds the single enemy
        // template.
        Add<EnemySpawn>("EnemySpawn", null, new Vector3(-12, 0.5f, -12)).enemyTemplate = enemy;

        // A beacon whose light is shown only while the beacon is on screen.
        DisableOnNotVisible beacon = Add<DisableOnNotVisible>("Beacon", null, new Vector3(0, 0.5f, 13));
        beacon.gameObject.AddComponent<MeshRenderer>();
        // The light is a child object one unit above the beacon.
        beacon.objectToCheck = Make("BeaconLight", beacon.transform, Vector3.up);

        PauseMenu pause = Add<PauseMenu>("PauseManager");
        pause.es = es;
        pause.pauseMenu = Make("PauseMenu", canvas.transform, active: false);
        // The pause menu starts both inactive and at zero scale.
        pause.pauseMenu.transform.localScale = Vector3.zero;
        // There is one image per pad, kept in pad order in xbParts.
        for (int n = 1; n <= 4; n++) pause.xbParts.Add(Add<Image>("PausePad" + n, pause.pauseMenu.transform));
        // Only Resume is stored on the pause manager; MainMenu and QuitGame are just wired to
        // their actions.
        pause.resume = MakeButton("Resume", pause.pauseMenu.transform, pause.Resume);
        MakeButton("MainMenu", pause.pauseMenu.transform, pause.LoadMainMenu);
        MakeButton("QuitGame", pause.pauseMenu.transform, pause.Quit);

        MakeConsole(null, gib);
    }
}
