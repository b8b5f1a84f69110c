/*
 * xUnit tests that check power-up, gun, freeze and file behaviour by stepping a Scene frame by
 * frame. Each test gets a fresh Scene with spawning stopped and one frame already run, so only
 * what the test places is on the field; Give drops a power-up on a player and steps once, and
 * OpponentThrowsAtYou feeds a remote shot. Parallel runs are switched off because the engine's
 * object list, Input.Axes and the network and menu flags are static and would be shared.
 */
using System.IO;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PowerUpTests
{
    readonly Scene Scene = new Scene(false);
    Player You => Scene.Player;
    Player Opponent => Scene.Opponent;
    GUIManager Gui => Scene.GameManager.GUIManager;

    public PowerUpTests()
    {
        // The tests treat interval 0 as no spawning, so the field holds only what a test adds.
        Scene.Spawner.SpawnsIntervalInSeconds = 0;
        Scene.Run(Scene.FrameTime);
    }

    Transform[] Field(Scene scene) => scene.GameManager.transform.Cast<Transform>().ToArray();

    // A power-up placed on the player, who picks it up on the next frame.
    void Give(Player player, string name)
    {
        // The new object's Awake, Start and trigger check all happen in this one step, because the
        // engine tests overlaps after starting new behaviours.
        PhotonNetwork.InstantiateSceneObject(name, player.transform.position, Quaternion.identity);
        Engine.Step(Scene.FrameTime);
    }

    // The opponent's shot, as its owner's input would arrive.
    void OpponentThrowsAtYou()
    {
        Opponent.LookRotation = Quaternion.LookRotation(new Vector3(0, 0, -1));
        Give(Opponent, "FrostGun");
        // The opponent's InputByMe is false, so its Update leaves Input.Shot alone; the flag is
        // true for exactly one step.
        Opponent.Input.Shot = true;
        Engine.Step(Scene.FrameTime);
        Opponent.Input.Shot = false;
    }

    [Theory]
    [InlineData(false, "Wall")]
    [InlineData(true, "Shield")]
    public void SpawnsEachKindWithinTheRadiusAndExpiresIt(bool bomb, string third)
    {
        Scene scene = new Scene(bomb);
        // A fixed seed makes the spawned kinds and places the same on every run.
        Random.InitState(1);
        scene.Spawner.SpawnsIntervalInSeconds = 0.1f;
        scene.Spawner.Duration = 0.5f;
        var seen = new System.Collections.Generic.HashSet<string>();
        // 200 frames are ten seconds, with a power-up every 0.1 s lasting 0.5 s.
        for (int frame = 0; frame < 200; frame++)
        {
            Engine.Step(Scene.FrameTime);
            seen.UnionWith(Field(scene).Select(t => t.name));
            Assert.All(Field(scene), t => Assert.True(t.position.magnitude <= 20));
        }
        // The fourth kind depends on the mode, Wall in normal play and Shield in bomb mode; both
        // sort after GravityGun, so one expected order serves both cases.
        Assert.Equal(new[] { "FastRun", "FrostGun", "GravityGun", third }, seen.OrderBy(n => n));
        scene.Spawner.SpawnsIntervalInSeconds = 0;
        // 0.6 s outlasts the 0.5 s duration, so every spawned power-up must have expired.
        scene.Run(0.6f);
        Assert.Empty(Field(scene));
        // A Wall made while not master must still be gone after another 0.6 s as master.
        PhotonNetwork.IsMasterClient = false;
        Engine.Step(Scene.FrameTime);
        PhotonNetwork.InstantiateSceneObject("Wall", Vector3.zero, Quaternion.identity);
        PhotonNetwork.IsMasterClient = true;
        scene.Run(0.6f);
        Assert.Null(Object.FindObjectOfType<PowerUp>());
    }

    [Theory]
    [InlineData("master")]
    [InlineData("demo")]
    [InlineData("ended")]
    [InlineData("interval")]
    public void SpawningIsOff(string reason)
    {
        // Each case turns off one condition: not master, demo, match ended, or a negative
        // interval; the other cases keep a 0.1 s interval.
        Scene.Spawner.SpawnsIntervalInSeconds = reason == "interval" ? -1 : 0.1f;
        PhotonNetwork.IsMasterClient = reason != "master";
        MenuManager.Demo = reason == "demo";
        Scene.GameManager.GameInfo.State = reason == "ended" ? GameInfo.States.ENDED : GameInfo.States.PLAYING;
        Scene.Run(1);
        Assert.Empty(Field(Scene));
    }

    [Fact]
    public void ResetPowerUpsClearsTheField()
    {
        Scene.Spawner.SpawnsIntervalInSeconds = 0.1f;
        Scene.Run(1);
        Assert.NotEmpty(Field(Scene));
        Scene.Spawner.SpawnsIntervalInSeconds = 0;
        Scene.Spawner.ResetPowerUps();
        Engine.Step(Scene.FrameTime);
        Assert.Empty(Field(Scene));
    }

    [Fact]
    public void PlayerPicksUpASpawnedPowerUp()
    {
        // An interval shorter than the frame spawns in this step, and the test expects exactly one
        // power-up.
        Scene.Spawner.SpawnsIntervalInSeconds = 0.01f;
        Engine.Step(Scene.FrameTime);
        Scene.Spawner.SpawnsIntervalInSeconds = 0;
        Transform powerUp = Field(Scene).Single();
        You.transform.position = powerUp.position;
        Engine.Step(Scene.FrameTime);
        // The pickup hides the power-up in the overlap step; it leaves the field one step later.
        Assert.False(powerUp.gameObject.activeSelf);
        Assert.Equal(You.PowerUp.Sounds.Collect, You.GetComponent<AudioSource>().clip);
        // These three checks cover every kind spawned in normal mode: either gun, FastRun and
        // Wall.
        Assert.True(You.PowerUp.HasGun || You.CurrentSpeed == 20 || You.Goal.Wall);
        Engine.Step(Scene.FrameTime);
        Assert.Empty(Field(Scene));
    }

    [Fact]
    public void FastRunSpeedsUpForFiveSecondsAndASecondPickupRefreshes()
    {
        PowerUpUI bar = Gui.PowerUpRun;
        Give(You, "FastRun");
        Give(Opponent, "FastRun");
        Input.Axes["Vertical"] = 1;
        Scene.Run(1);
        // You starts at z -4 and stands still through both Give steps; 20 frames at speed 20 move
        // it 1 unit each, to z 16.
        Assert.Equal(16, You.transform.position.z, 0.01);
        Assert.True(You.GetComponentInChildren<TrailRenderer>() != null && bar.gameObject.activeSelf);
        Assert.Equal(0.78, bar.Bar.fillAmount, 0.01);
        Assert.Equal(20, Opponent.CurrentSpeed);
        // A second pickup restarts the five seconds: 4.5 s after it the speed is still 20, and 0.6
        // s more, past five, brings it back to 10.
        Give(You, "FastRun");
        Scene.Run(4.5f);
        Assert.Equal(20, You.CurrentSpeed);
        Scene.Run(0.6f);
        Assert.Equal(10, You.CurrentSpeed);
        Assert.False(You.GetComponentInChildren<TrailRenderer>() != null || bar.gameObject.activeSelf);
    }

    [Fact]
    public void WallGuardsTheGoalForTenSeconds()
    {
        Give(You, "Wall");
        Assert.True(You.Goal.Wall && Gui.PowerUpWall.gameObject.activeSelf);
        // 10.1 s is 202 frames, just past ten seconds.
        Scene.Run(10.1f);
        Assert.False(You.Goal.Wall || Gui.PowerUpWall.gameObject.activeSelf);
    }

    [Fact]
    public void ShieldProtectsForTenSecondsWithItsLoop()
    {
        AudioSource loop = You.LoopSounds[1];
        Give(You, "Shield");
        Assert.True(You.PowerUp.IsProtected && loop.isPlaying && loop.loop && Gui.PowerUpShield.gameObject.activeSelf);
        Assert.Equal(You.PowerUp.Sounds.ShieldActive, loop.clip);
        Scene.Run(10.1f);
        Assert.False(You.PowerUp.IsProtected || loop.isPlaying || Gui.PowerUpShield.gameObject.activeSelf);
    }

    [Fact]
    public void GravityGunGrabsCarriesAndThrowsTheBall()
    {
        Give(You, "GravityGun");
        Assert.True(You.GetComponentInChildren<TagGravGun>() != null && You.GetComponentInChildren<TagGravGunCircle>() != null);
        Assert.True(Gui.PowerUpGravityGun.gameObject.activeSelf && Gui.Crosshair.gameObject.activeSelf);
        // The ball starts at the origin, 4 units straight ahead of You, which faces +z.
        Scene.Shot();
        Assert.True(Scene.Ball.Grabbed && Scene.Ball.photonView.IsMine);
        Input.Axes["Vertical"] = 1;
        Scene.Run(0.1f);
        Input.Axes["Vertical"] = 0;
        Scene.Run(Scene.FrameTime);
        // Two frames at speed 10 move You from z -4 to -3; the held ball must sit 2 up and 1 ahead
        // of it.
        Assert.Equal(0, Vector3.Distance(You.transform.position + new Vector3(0, 2, 1), Scene.Ball.transform.position), 0.01);
        Assert.Equal(0.8, Gui.PowerUpGravityGun.Bar.fillAmount, 0.01);
        Scene.Shot();
        // The throw goes along the facing, +z, at 30.
        Assert.Equal(30, Scene.Ball.Rigidbody.velocity.z, 0.01);
        Assert.True(Scene.Ball.GetComponentInChildren<TrailRenderer>() != null && Scene.Ball.GetComponent<AudioSource>().isPlaying);
        Assert.False(Scene.Ball.Grabbed || You.PowerUp.HasGun || Gui.Crosshair.gameObject.activeSelf);
    }

    [Fact]
    public void RemoteGravityGunTakesTheNearestBall()
    {
        // The ball is 3 units from the opponent at (0,0,8); the remote shot comes from Input.Shot
        // set directly.
        Scene.Ball.transform.position = new Vector3(3, 0, 8);
        Give(Opponent, "GravityGun");
        Assert.Null(Opponent.GetComponentInChildren<TagGravGunCircle>());
        Opponent.Input.Shot = true;
        Engine.Step(Scene.FrameTime);
        Assert.True(Scene.Ball.Grabbed && Scene.Ball.GrabbedBy == Opponent.PowerUp);
    }

    [Theory]
    [InlineData(20, 0)]
    [InlineData(0, 20)]
    public void GravityShotWithoutABallInReachDisposesTheGun(float x, float z)
    {
        // (20,0,0) is off to the side and (0,0,20) is 24 units ahead; in both cases the shot finds
        // no ball and the gun is used up.
        Scene.Ball.transform.position = new Vector3(x, 0, z);
        Give(You, "GravityGun");
        Scene.Shot();
        Assert.False(Scene.Ball.Grabbed || You.PowerUp.HasGun);
    }

    [Fact]
    public void HeldBallDropsPastTheRadius()
    {
        Give(You, "GravityGun");
        Scene.Shot();
        Input.Axes["Vertical"] = -1;
        // Walking back for 0.6 s covers 6 units, 12 frames of 0.5; the last Shot, with no gun
        // left, must only not throw.
        Scene.Run(0.6f);
        Assert.False(Scene.Ball.Grabbed || You.PowerUp.HasGun);
        Scene.Shot();
    }

    [Fact]
    public void SecondGunPickupIsIgnored()
    {
        Give(You, "GravityGun");
        Give(You, "FrostGun");
        Assert.Null(You.GetComponentInChildren<TagFrostGun>());
        Scene.Shot();
        Assert.True(Scene.Ball.Grabbed);
    }

    [Fact]
    public void FrostGunFiresThreeSnowBalls()
    {
        PowerUpUI bar = Gui.PowerUpFrostGun;
        // The opponent is moved off the +z line so no snowball hits it.
        Opponent.transform.position = new Vector3(30, 0, 0);
        Give(You, "FrostGun");
        Assert.Equal(1, bar.Bar.fillAmount);
        Scene.Shot();
        SnowBall snowBall = Object.FindObjectOfType<SnowBall>();
        Assert.False(You.PowerUp.IsFrozen);
        float start = snowBall.transform.position.z;
        Scene.Run(1);
        // One second moves the snowball 20 units, 1 per frame.
        Assert.Equal(start + 20, snowBall.transform.position.z, 0.01);
        // Each of the three shots takes a third of the bar: 1, then 2/3, then 1/3, then the gun is
        // gone.
        Assert.Equal(2 / 3f, bar.Bar.fillAmount, 0.01);
        Scene.Shot();
        Assert.Equal(1 / 3f, bar.Bar.fillAmount, 0.01);
        Scene.Shot();
        Assert.False(You.PowerUp.HasGun || bar.gameObject.activeSelf);
        Scene.Run(3);
        Assert.Null(Object.FindObjectOfType<SnowBall>());
    }

    [Fact]
    public void SnowBallFreezesTheOtherPlayerForFiveSeconds()
    {
        OpponentThrowsAtYou();
        Scene.Run(1);
        Assert.True(You.PowerUp.IsFrozen && You.Animator.speed == 0 && You.GetComponentInChildren<TagFrostBlock>() != null);
        Assert.False(Opponent.PowerUp.IsFrozen);
        Give(You, "FrostGun");
        Input.Axes["Vertical"] = 1;
        Scene.Shot();
        Scene.Run(1);
        // Frozen, You neither moves despite Vertical 1 nor fires, so z stays -4 and the frost bar
        // stays full.
        Assert.Equal(-4, You.transform.position.z);
        Assert.Equal(1, Gui.PowerUpFrostGun.Bar.fillAmount);
        Scene.Run(3.5f);
        Assert.False(You.PowerUp.IsFrozen || You.Animator.speed == 0 || You.GetComponentInChildren<TagFrostBlock>() != null);
    }

    [Fact]
    public void FrozenPlayerDropsTheBallAndASecondHitDoesNotExtend()
    {
        Give(You, "GravityGun");
        Scene.Shot();
        OpponentThrowsAtYou();
        Scene.Run(1);
        Assert.False(Scene.Ball.Grabbed || You.PowerUp.HasGun);
        Scene.Run(3);
        OpponentThrowsAtYou();
        Scene.Run(1);
        Assert.True(You.PowerUp.IsFrozen);
        // The half second takes the first freeze past five seconds; a freeze restarted by the
        // second hit would still be running.
        Scene.Run(0.5f);
        Assert.False(You.PowerUp.IsFrozen);
    }

    [Fact]
    public void OwnerCopiesReplayGunAndFreezeEventsWithoutEcho()
    {
        // Same view ID as You with isMine false: the copy of You on another client.
        Player copy = Scene.AddPlayer("Copy", new Vector3(30, 0, 0), false, 1, false);
        Engine.Step(Scene.FrameTime);
        Give(copy, "FrostGun");
        Give(You, "FrostGun");
        Scene.Shot();
        SnowBall mirrored = Object.FindObjectOfType<SnowBall>();
        // You's shot is replayed by its copy, in the same direction.
        Assert.Equal(copy, mirrored.Owner);
        Assert.Equal(1, mirrored.Direction.z);
        OpponentThrowsAtYou();
        Scene.Run(1);
        Assert.True(copy.PowerUp.IsFrozen);
        // Disposing the owner's gun also clears the copy's gun.
        You.PowerUp.DisposeGun();
        Assert.False(copy.PowerUp.HasGun);
    }

    [Fact]
    public void ResetPlayerEndsEveryEffect()
    {
        Give(You, "FastRun");
        Give(You, "Shield");
        Give(You, "FrostGun");
        You.PowerUp.ResetPlayer();
        Engine.Step(Scene.FrameTime);
        Assert.False(You.PowerUp.IsProtected || You.PowerUp.HasGun || You.GetComponentInChildren<TagFrostGun>() != null);
        Assert.Equal(10, You.CurrentSpeed);
        Scene.Shot();
        Assert.Null(Object.FindObjectOfType<SnowBall>());
        Give(You, "GravityGun");
        Scene.Shot();
        You.PowerUp.ResetPlayer();
        Assert.False(Scene.Ball.Grabbed);
    }

    [Fact]
    public void ShotButtonShootsOnceWhileHeld()
    {
        FixedButton button = Gui.ShotButton;
        button.OnPointerDown(new PointerEventData());
        Engine.Step(Scene.FrameTime);
        // On the first step Pressed is true and ShotHeld false, giving Shot; on the next both are
        // true, so Shot is false while the button stays down.
        Assert.True(button.Pressed && You.Input.Shot);
        Engine.Step(Scene.FrameTime);
        Assert.False(You.Input.Shot);
        button.OnPointerUp(new PointerEventData());
        Assert.False(button.Pressed);
    }
}

public class FileManagerTests
{
    public class Settings
    {
        public int Volume = 5;
    }

    [Fact]
    public void LoadWritesADefaultAndReadsWhatWasSaved()
    {
        // A fresh temporary folder keeps the test away from any saved files.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        // Load on a missing file gives the class's defaults, Volume 5, and writes them out.
        Assert.Equal(5, FileManager.Load<Settings>("settings.json").Volume);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "settings.json")));
        FileManager.Save("settings.json", new Settings { Volume = 7 });
        Assert.Equal(7, FileManager.Load<Settings>("settings.json").Volume);
        // Saving into a folder that does not exist yet must not throw; nothing else is checked.
        FileManager.Save("missing/settings.json", new Settings());
    }
}
