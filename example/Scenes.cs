// The host's scenes: scene 0, the menu, and scene 1, the level, built in code from the game's own
// classes with the prefabs, animator controllers, layers and tags that Unity would load from assets.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

public static class Scenes
{
    public static void Start()
    {
        // The order sets the build indices: Menu is scene 0 and Level is scene 1, the index that
        // loadGame(1) asks for.
        Engine.Reset(Menu, Level);
    }

    /// <summary>A scene object by name, shown or hidden.</summary>
    public static GameObject Get(string name)
    {
        // Engine.Objects holds hidden objects too, but not objects turned into assets by
        // Engine.Asset; with duplicate names the earliest made is returned.
        return Engine.Objects.FirstOrDefault(g => g.name == name);
    }

    static GameObject Make(string name, GameObject parent = null, float x = 0f, float y = 0f, float z = 0f)
    {
        var g = new GameObject(name);
        // A null parent leaves the object at the root, so the position below is then a world
        // position.
        g.transform.SetParent(parent?.transform);
        g.transform.localPosition = new Vector3(x, y, z);
        return g;
    }

    static GameObject Hidden(string name, GameObject parent = null)
    {
        GameObject g = Make(name, parent);
        // Live skips inactive objects, so the behaviours under a hidden object get no Awake, Start
        // or Update until it is shown.
        g.SetActive(false);
        return g;
    }

    static T Add<T>(string name, GameObject parent) where T : Component, new()
    {
        return Make(name, parent).AddComponent<T>();
    }

    /// <summary>A clip whose events are spread over its length, the last at its end.</summary>
    static Clip Clip(string state, float length, params string[] events)
    {
        // Event i of n fires at length * (i + 1) / n: the Chara's 0.5 s Attack clip with two
        // events sends Shoot at 0.25 and MaybeDestroy at 0.5, and a clip with no events gets an
        // empty array.
        return new Clip { State = state, Length = length, Events = events.Select((e, i) => (length * (i + 1) / events.Length, e)).ToArray() };
    }

    static Button Button(string name, GameObject canvas, System.Action click)
    {
        Button b = Add<Button>(name, canvas);
        // This is the action that Program.Click calls.
        b.onClick = click;
        return b;
    }

    public static void Menu()
    {
        GameObject menuObject = Make("MainMenu");
        Animator anim = menuObject.AddComponent<Animator>();
        // The Intro clip has one event, so HideBELNENEX fires at its end, 2.5 s after the first
        // frame.
        anim.Controller["Intro"] = Clip("Intro", 2.5f, "HideBELNENEX");
        // The six events fall at sixths of a second. The EventSystem goes first and returns last,
        // so the buttons cannot be clicked midway; each event is sent by name to every behaviour
        // on this object, MainMenu among them.
        anim.Controller["MainmenuToCredits"] = Clip("MainmenuToCredits", 1f,
            "HideEventSystem", "HideMainmenu", "HideGameTitle", "ShowCredits", "SelectCreditBackBtn", "ShowEventSystem");
        anim.Controller["CreditsToMainmenu"] = Clip("CreditsToMainmenu", 1f,
            "HideEventSystem", "HideCredits", "ShowMainmenu", "ShowGameTitle", "SelectCreditsBtn", "ShowEventSystem");
        MainMenu menu = menuObject.AddComponent<MainMenu>();
        // BELNENEX is the only canvas shown at the start; the others and the EventSystem wait to
        // be shown.
        menu.BELNENEXCanvas = Make("BELNENEX");
        menu.MainmenuCanvas = Hidden("Mainmenu");
        menu.GameTitle = Hidden("GameTitle");
        menu.CreditsCanvas = Hidden("Credits");
        menu.StartCanvas = Hidden("Start");
        menu.EventSystem = Hidden("EventSystem");
        menu.playBtn = Button("playBtn", menu.MainmenuCanvas, menu.letsGo);
        menu.CreditsBtn = Button("CreditsBtn", menu.MainmenuCanvas, menu.MainmenuToCredits);
        // The quit button is kept on no menu field; only its click action matters.
        Button("quitBtn", menu.MainmenuCanvas, menu.ApplicationQuit);
        menu.backCreditsBtn = Button("backCreditsBtn", menu.CreditsCanvas, menu.CreditsToMainmenu);
        // letsGoBtn asks for scene 1, the Level builder registered in Start.
        menu.letsGoBtn = Button("letsGoBtn", menu.StartCanvas, () => menu.loadGame(1));
        menu.clickSound = new AudioClip("Click");
        Image bar = Add<Image>("LoadingBar", menu.StartCanvas);
        // The bar starts empty, so the menu screen shows 0.00 until it is filled.
        bar.fillAmount = 0f;
        InfirmiereAttack loading = bar.gameObject.AddComponent<InfirmiereAttack>();
        loading.LoadingBar = bar.transform;
        loading.speed = 20f;
        // The trigger is set while building, so the clip starts counting on the first frame's
        // animator tick.
        anim.SetTrigger("Intro");
    }

    public static void Level()
    {
        Image lifeBar = Make("LifeBar").AddComponent<Image>();
        // The bar becomes a template out of the scene; every patient and nurse gets it as HPHUD.
        Engine.Asset(lifeBar.gameObject);

        SC_Manager manager = Make("Manager").AddComponent<SC_Manager>();
        manager.Work = false;
        manager.StartTime = 60f;
        manager.TimeBeforChangeScene = 3f;
        manager.SickPeople = new List<GameObject>();
        // Two nurse spawn points, at x = -12 and x = 12, both at z = 14.
        manager.SpawnInfirmier = new[] { Make("Spawn1", null, -12f, 0f, 14f).transform, Make("Spawn2", null, 12f, 0f, 14f).transform };
        // The cooldown and its running timer both start at 20.
        manager.SpawnInfirmierCD = manager.SpawnInfirmierCDTimer = 20f;
        manager.NumberofinfirmierPowerUp = 2f;
        manager.InfirmierLiveMax = 5;
        manager.InfirmierParent = Make("Nurses").transform;

        GameObject hudObject = Make("HUD");
        SC_HUD hud = hudObject.AddComponent<SC_HUD>();
        hud.Timer = Add<Text>("Timer", hudObject);
        hud.Score = Add<Text>("Score", hudObject);
        hud.BestScore = Add<Text>("BestScore", hudObject);
        hud.Infected = Add<Text>("Infected", hudObject);
        hud.HP = Add<Image>("HP", hudObject);
        hud.Endurance = Add<Image>("Endurance", hudObject);
        hud.CDUltime = Add<Image>("CDUltime", hudObject);
        hud.Lose = Hidden("Lose", hudObject);
        hud.Win = Hidden("Win", hudObject);
        hud.WinScore = Add<Text>("WinScore", hud.Win);
        hud.WinBestScore = Add<Text>("WinBestScore", hud.Win);
        hud.Pause = Hidden("Pause", hudObject);

        SC_EnemyLife enemyLife = Make("EnemyLife").AddComponent<SC_EnemyLife>();
        enemyLife.Parent = Make("LifeBars").transform;
        enemyLife.Offset = new Vector3(0f, 40f, 0f);

        GameObject chara = Make("Chara");
        // The Chara, the enemies and the exit are each put on their own layer: 9, 10 and 11.
        chara.layer = 9;
        chara.tag = "Player";
        chara.AddComponent<Rigidbody>();
        chara.AddComponent<Collider>();
        Animator charaAnim = chara.AddComponent<Animator>();
        charaAnim.DefaultState = "Move";
        // Both clips end back in Move, the default state; the 0.3 s Hit clip sends no events.
        charaAnim.Controller["Attack_Trigger"] = Clip("Attack", 0.5f, "Shoot", "MaybeDestroy");
        charaAnim.Controller["Hit_Trigger"] = Clip("Hit", 0.3f);
        chara.AddComponent<AudioSource>();
        SC_Chara player = chara.AddComponent<SC_Chara>();
        player.AttackSpawn = Make("AttackSpawn", chara, 0f, 1f, 0.5f).transform;
        player.UltimeSpawn = Make("UltimeSpawn", chara, 0f, 1f, 1f).transform;
        // Spit and Special are built as scene objects and then turned into assets, so they act
        // only as templates for the player's particle systems.
        GameObject spit = Make("Spit");
        spit.tag = "Spit";
        player.AttackSystem = spit.AddComponent<ParticleSystem>();
        GameObject special = Make("Special");
        player.UltimeSystem = special.AddComponent<ParticleSystem>();
        // A Special copy carries SC_Destroy with a timer of 1.
        special.AddComponent<SC_Destroy>().Timer = 1f;
        Engine.Asset(spit);
        Engine.Asset(special);
        player.LiveMax = 100;
        player.Speed = 250f;
        player.EnduranceMax = 100f;
        player.EnduranceSpeedUp = 20f;
        player.EnduranceSpeedDown = 40f;
        player.AttackRange = 5f;
        player.AttackRadius = 0.5f;
        player.AttackDamage = 2;
        player.AttackCD = 0.25f;
        player.AttackForce = 300f;
        player.UltimeRange = 10f;
        player.UltimeDamage = 4;
        player.UltimeCD = 4f;
        player.UltimeCost = 40f;
        player.AnimTransition = 0.2f;
        // UltimeIndex 1 picks the "Special" clip from this array; index 0 is "Spit".
        player.Sounds = new[] { new AudioClip("Spit"), new AudioClip("Special") };
        player.AttackVolume = 0.5f;
        player.UltimeIndex = 1;
        player.UltimeVolume = 1f;

        GameObject mainCamera = Make("Main Camera");
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();
        SC_Camera follow = mainCamera.AddComponent<SC_Camera>();
        follow.Target = chara;
        follow.FollowOffset = new Vector3(0f, 10f, -8f);
        follow.LookAtOffset = new Vector3(0f, 0f, 2f);
        follow.FollowStrengthView = 0.5f;
        GameObject miniMap = Make("MiniMap", null, 0f, 30f, 0f);
        miniMap.AddComponent<Camera>();
        miniMap.AddComponent<SC_MiniMap>().Player = chara;

        Patient("Patient1", lifeBar, 0f, 4f);
        // Patient1 has no route and so an empty IATarget. Patient2 walks three waypoints placed at
        // its start point and then east and north of it.
        Patient("Patient2", lifeBar, -6f, 10f, Make("Waypoint1", null, -6f, 0f, 10f), Make("Waypoint2", null, 6f, 0f, 10f), Make("Waypoint3", null, 6f, 0f, 16f));

        GameObject box = Make("Box", null, 3f, 0f, 3f);
        box.tag = "MoveAble";
        box.AddComponent<Collider>();
        // Only the box is tagged MoveAble, and its drag slows it once it is pushed.
        box.AddComponent<Rigidbody>().drag = 2f;
        GameObject exit = Make("Exit", null, 0f, 0f, -15f);
        exit.layer = 11;
        Collider exitZone = exit.AddComponent<Collider>();
        exitZone.isTrigger = true;
        // The exit is a trigger zone of radius 1.5 at z = -15, on the far side of the start point
        // from the spawns.
        exitZone.radius = 1.5f;

        // The manager keeps the prefab, which stays out of the scene, to spawn nurses later.
        manager.Infirmier = NursePrefab(lifeBar);
        // One nurse starts in the scene at (8, 0, 14), turned 270° about y, and is renamed so that
        // it matches the prefab's name.
        Object.Instantiate(manager.Infirmier, new Vector3(8f, 0f, 14f), Quaternion.Euler(0f, 270f, 0f), null).name = "Infirmier";
    }

    /// <summary>What patients and nurses share: tag, layer 10, collider, agent, animator and a body.</summary>
    static GameObject Enemy(string name, string tag, float x, float z, float speed, float stoppingDistance)
    {
        // Enemies stand at y = 0; only x and z are given.
        GameObject g = Make(name, null, x, 0f, z);
        g.tag = tag;
        g.layer = 10;
        g.AddComponent<Collider>();
        NavMeshAgent agent = g.AddComponent<NavMeshAgent>();
        agent.speed = speed;
        agent.stoppingDistance = stoppingDistance;
        Animator anim = g.AddComponent<Animator>();
        anim.DefaultState = "Move";
        anim.Controller["Hit_Trigger"] = Clip("Hit", 0.3f);
        // With Hold set and no length, IdleInfected stays as the state until another trigger
        // replaces the clip.
        anim.Controller["Infected_Trigger"] = new Clip { State = "IdleInfected", Hold = true };
        // Move_Trigger plays a 0.1 s clip of Move and then falls back to Move, the default state.
        anim.Controller["Move_Trigger"] = Clip("Move", 0.1f);
        Add<SkinnedMeshRenderer>("Body", g);
        return g;
    }

    static void Patient(string name, Image lifeBar, float x, float z, params GameObject[] route)
    {
        // Patients move at 2 and stop 0.5 short of a target; nurses use 3 and 1.5.
        SC_Patient patient = Enemy(name, "Patient", x, z, 2f, 0.5f).AddComponent<SC_Patient>();
        patient.LifeStart = 10;
        patient.Points = 10;
        patient.IATarget = route.Select(w => w.transform).ToArray();
        patient.HPHUD = lifeBar;
        patient.AnimTransition = 0.2f;
    }

    static GameObject NursePrefab(Image lifeBar)
    {
        // The nurse is built at the origin, because it becomes a prefab; Instantiate gives each
        // copy its place.
        GameObject g = Enemy("Infirmier", "Infirmier", 0f, 0f, 3f, 1.5f);
        // The one-second clip sends Playsounds at 0.5 s and LaunchAttack at its end.
        g.GetComponent<Animator>().Controller["Attack_Trigger"] = Clip("Attack", 1f, "Playsounds", "LaunchAttack");
        g.AddComponent<AudioSource>().clip = new AudioClip("Syringe");
        SC_Infirmier nurse = g.AddComponent<SC_Infirmier>();
        nurse.AttackImage = Add<Image>("AttackImage", g);
        nurse.AttackImage.fillAmount = 0f;
        // The attack image starts empty and in red at 0.1 alpha.
        nurse.AttackImage.color = new Color(1f, 0f, 0f, 0.1f);
        nurse.ParticuleSpawn = Make("ParticuleSpawn", g, 0f, 1f, 0.8f).transform;
        nurse.ParticuleSeringue = Make("Syringe");
        nurse.ParticuleSeringue.AddComponent<SC_Destroy>().Timer = 0.5f;
        nurse.HPHUD = lifeBar;
        nurse.LifeStart = 10;
        nurse.Point = 20;
        nurse.HealSpeed = 2f;
        nurse.DetectionPatient = 15f;
        nurse.DistanceDetection = 8f;
        nurse.AngleDetection = 45f;
        nurse.AttackRange = 2f;
        nurse.AttackCD = 2f;
        nurse.AttackDamage = 10;
        nurse.AttackImageSpeed = 1f;
        nurse.AnimTransition = 0.2f;
        // The syringe is made with no parent, so Asset on the nurse below does not reach it and it
        // needs its own call.
        Engine.Asset(nurse.ParticuleSeringue);
        Engine.Asset(g);
        return g;
    }
}
