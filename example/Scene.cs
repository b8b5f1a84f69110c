/*
 * Builds in code the objects the game's components expect and advances them frame by frame through
 * Engine.Step. The constructor first clears the engine and the static input, mode and network
 * flags, so each new Scene starts empty. It then adds the GameManager with its match state, a
 * level radius of 20 and a HUD whose bars and crosshair start hidden, a spawner with one
 * registered prefab per PowerUp.Type plus a snowball prefab, the ball, a shared sound set and two
 * players. Nothing added here runs until the next step, when the engine calls Awake and Start.
 */
using System.Reflection;
using Client;
using Photon.Pun;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// What the game scene holds, built in code, with its frames and the player's touches. The tests
/// use it too.
/// </summary>
public class Scene
{
    /// <summary>
    /// 0.05 s per frame, so one simulated second is 20 frames.
    /// </summary>
    public const float FrameTime = 0.05f;

    public GameManager GameManager;
    public PowerUpSpawner Spawner;
    public Player Player;
    public Player Opponent;
    public Ball Ball;
    protected PowerUpSounds Sounds;

    public Scene(bool bomb)
    {
        Engine.Reset();
        Input.Axes.Clear();
        MenuManager.Game_Mode = bomb ? GameManager.GameMode.BOMB : GameManager.GameMode.NORMAL;
        MenuManager.Demo = false;
        PhotonNetwork.IsMasterClient = true;

        GameManager = new GameObject("GameManager").AddComponent<GameManager>();
        GameManager.GameInfo = GameManager.gameObject.AddComponent<GameInfo>();
        GameManager.LevelGenerator = GameManager.gameObject.AddComponent<LevelGenerator>();
        GameManager.LevelGenerator.Radius = 20;

        GUIManager gui = GameManager.GUIManager = new GameObject("HUD").AddComponent<GUIManager>();
        gui.PowerUpGravityGun = Bar(gui, "PowerUpGravityGun");
        gui.PowerUpFrostGun = Bar(gui, "PowerUpFrostGun");
        gui.PowerUpRun = Bar(gui, "PowerUpRun");
        gui.PowerUpWall = Bar(gui, "PowerUpWall");
        gui.PowerUpShield = Bar(gui, "PowerUpShield");
        gui.Crosshair = Child(gui.gameObject, "Crosshair", false).AddComponent<Image>();
        gui.ShotButton = Child(gui.gameObject, "ShotButton", true).AddComponent<FixedButton>();

        Spawner = new GameObject("PowerUpSpawner").AddComponent<PowerUpSpawner>();
        Spawner.SpawnsIntervalInSeconds = 10;
        Spawner.Duration = 20;
        Spawner.SnowBallProjectilePrefab = Prefab("SnowBall", 0.3f).AddComponent<SnowBall>();
        string[] names = { "FastRun", "Wall", "Shield", "GravityGun", "FrostGun" };
        // names is indexed by the enum's value, so its order must follow PowerUp.Type; each prefab
        // is registered under that name, the name InstantiateSceneObject takes, and an enum with
        // more than five values would throw here.
        foreach (PowerUp.Type type in System.Enum.GetValues<PowerUp.Type>())
        {
            GameObject prefab = PhotonNetwork.Prefabs[names[(int)type]] = Prefab(names[(int)type], 1);
            prefab.AddComponent<PowerUp>().PowerUpType = type;
        }

        GameObject ball = new GameObject("Ball");
        // View ID 3 keeps the ball apart from the players, which get 1 and 2.
        ball.AddComponent<PhotonView>().ViewID = 3;
        ball.AddComponent<Rigidbody>();
        ball.AddComponent<SphereCollider>();
        ball.AddComponent<AudioSource>();
        Child(ball, "BallTrail", false).AddComponent<TrailRenderer>();
        Ball = ball.AddComponent<Ball>();

        Sounds = ScriptableObject.CreateInstance<PowerUpSounds>();
        // Every public field of PowerUpSounds gets its own clip named after the field, so a test
        // can tell which sound was set.
        foreach (FieldInfo field in typeof(PowerUpSounds).GetFields())
        {
            field.SetValue(Sounds, new AudioClip { name = field.Name });
        }

        Player = AddPlayer("You", new Vector3(0, 0, -4), true, 1, true);
        Opponent = AddPlayer("Opponent", new Vector3(0, 0, 8), false, 2, true);
        Child(Player.gameObject, "Camera", true).AddComponent<Camera>().transform.localPosition = new Vector3(0, 1, -4);
    }

    // A second player with the same viewId and isMine false is that player's copy on another client.
    public Player AddPlayer(string name, Vector3 position, bool inputByMe, int viewId, bool isMine)
    {
        GameObject root = new GameObject(name);
        root.transform.position = position;
        PhotonView view = root.AddComponent<PhotonView>();
        view.ViewID = viewId;
        view.IsMine = isMine;
        root.AddComponent<Animator>();
        root.AddComponent<AudioSource>();
        root.AddComponent<SphereCollider>().radius = 1;
        root.AddComponent<PlayerInfo>();
        Player player = root.AddComponent<Player>();
        player.InputByMe = inputByMe;
        root.AddComponent<PowerUpPlayerLogic>().Sounds = Sounds;

        Child(root, "RunTrail", true).AddComponent<TrailRenderer>();
        Child(root, "GravityGun", true).AddComponent<TagGravGun>();
        Child(root, "FrostGun", true).AddComponent<TagFrostGun>().transform.localPosition = new Vector3(0.5f, 1, 0.5f);
        Child(root, "GravGunCircle", false).AddComponent<TagGravGunCircle>();
        Child(root, "Shield", false).AddComponent<TagShieldSphere>();
        Child(root, "FrostBlock", false).AddComponent<TagFrostBlock>();
        GameObject loops = Child(root, "LoopSounds", true);
        // Two loop sources on one child; the tests read index 1 as the shield loop.
        player.LoopSounds = new[] { loops.AddComponent<AudioSource>(), loops.AddComponent<AudioSource>() };

        player.Goal = new GameObject(name + "Goal").AddComponent<Goal>();
        player.Goal.WallObject = Child(player.Goal.gameObject, "Wall", false);
        return player;
    }

    public void Run(float seconds)
    {
        // The frame count is seconds / FrameTime rounded: Run(1) runs 20 frames, Run(0.6f) 12,
        // Run(10.1f) 202, and anything under half a frame, such as 0.02, runs none.
        for (int frame = 0; frame < System.MathF.Round(seconds / FrameTime); frame++)
        {
            Engine.Step(FrameTime);
        }
    }

    // A touch on the shot button: down for a frame, then up for a frame.
    public void Shot()
    {
        // Player turns the button's state into a one-frame Shot, so pressing for one step and
        // releasing on the next gives exactly one shot and costs two frames.
        GameManager.GUIManager.ShotButton.OnPointerDown(new PointerEventData());
        Engine.Step(FrameTime);
        GameManager.GUIManager.ShotButton.OnPointerUp(new PointerEventData());
        Engine.Step(FrameTime);
    }

    static PowerUpUI Bar(GUIManager gui, string name)
    {
        PowerUpUI bar = Child(gui.gameObject, name, false).AddComponent<PowerUpUI>();
        bar.Bar = bar.gameObject.AddComponent<Image>();
        return bar;
    }

    /// <summary>
    /// MakePrefab takes the object out of the engine's list, so the template never updates or
    /// collides; only clones made from it run.
    /// </summary>
    static GameObject Prefab(string name, float radius)
    {
        GameObject prefab = new GameObject(name);
        SphereCollider collider = prefab.AddComponent<SphereCollider>();
        collider.isTrigger = true;
        collider.radius = radius;
        Engine.MakePrefab(prefab);
        return prefab;
    }

    static GameObject Child(GameObject parent, string name, bool active)
    {
        GameObject child = new GameObject(name);
        // The parent setter keeps the world pose, so the child stays at the world origin: under a
        // player at (0,0,-4) its localPosition becomes (0,0,4) unless set afterwards, as the
        // camera's and frost gun's are.
        child.transform.parent = parent.transform;
        child.SetActive(active);
        return child;
    }
}
