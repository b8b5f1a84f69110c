/*
 * Applies collected power-ups to one player. The timed effects (speed, goal wall, shield) each run
 * as a coroutine that counts down its own timer field. The two guns (gravity, frost) install a
 * ShotAction that Update runs when the shot input is set. Only one gun is held at a time, and
 * DisposeGun clears the gun, its UI and ShotAction. The gravity gun pins a grabbed ball in front
 * of the player until it is shot out or the player leaves a 5-unit circle. On the owning client,
 * frost shots, gun disposal and freezing are sent to other clients by Photon RPCs.
 */
using Photon.Pun;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PowerUpPlayerLogic : MonoBehaviour
{
    protected Player Player;

    // Grav
    protected TagGravGun GravityGun;
    protected TagFrostGun FrostGun;
    protected TagShieldSphere ShieldSphere;

    // Common
    protected PowerUpSpawner Spawner;
    protected AudioSource AudioSource;
    /// <summary>
    /// Action run by the next shot input; while it is null, shot input does nothing.
    /// </summary>
    protected System.Action ShotAction;
    protected TrailRenderer RunTrail;

    // Speed
    protected float SpeedUpTimer;
    protected const float SpeedUpDuration = 5;

    // Wall
    protected float WallTimer;
    protected const float WallDuration = 10;

    // Shield
    protected float ShieldTimer;
    protected const float ShieldDuration = 10;

    // Grav
    [HideInInspector]
    public Ball GravBall;
    protected TagGravGunCircle GravGunCircle;       
    /// <summary>
    /// Player's position when the gravity gun grabbed its ball, and the center of the range circle.
    /// </summary>
    protected Vector3 GravGunCirclePos;
    /// <summary>
    /// Serves both as the farthest a ball may be when grabbed and as the farthest the holder may
    /// move from GravGunCirclePos before dropping it.
    /// </summary>
    protected const float GravGunCircleRadius = 5;
    public PowerUpSounds Sounds;

    // Frost
    protected TagFrostBlock FrostBlock;
    /// <summary>
    /// Seconds of freeze left; Freeze sets it to 5 and Update counts it down.
    /// </summary>
    protected float FreezeTime;
    protected byte FrostShotsLeft;

    public bool HasGun { get; protected set; }
    public bool IsProtected => ShieldSphere != null && ShieldSphere.gameObject.activeSelf;
    public bool IsFrozen => FreezeTime > 0;
    
    /// <summary>
    /// The frost block, range circle and shield sphere are searched with inactive children included
    /// because they start hidden. The guns are searched without that flag, so they are found only
    /// if they are active at this point.
    /// </summary>
    private void Awake()
    {            
        RunTrail = GetComponentInChildren<TrailRenderer>();
        RunTrail.gameObject.SetActive(false);

        ShotAction = null;
        GravBall = null;

        Spawner = FindObjectOfType<PowerUpSpawner>();
        FrostBlock = GetComponentInChildren<TagFrostBlock>(true);
        GravGunCircle = GetComponentInChildren<TagGravGunCircle>(true);
        ShieldSphere = GetComponentInChildren<TagShieldSphere>(true);

        Player = GetComponent<Player>();
        GravityGun = GetComponentInChildren<TagGravGun>();
        FrostGun = GetComponentInChildren<TagFrostGun>();
        AudioSource = GetComponent<AudioSource>();       
    }

    void Start()
    {
        ResetPlayer();
    }
  
    void Update()
    {        
        // A frozen player drops the held ball. While frozen, the rest of Update is skipped, so
        // shots pause until the freeze ends.
        if (IsFrozen && GravBall != null)
        {
            // DisposeGun does not clear GravBall, so it is cleared here; otherwise the held-ball
            // block below would pin the ball again once the freeze ends.
            GravBall = null;
            DisposeGun();
        }

        if (FreezeTime > 0)
        {
            FreezeTime -= Time.deltaTime;

            // During freeze
            Player.Animator.speed = 0;
           
            // Freeze ends
            if (FreezeTime <= 0)
            {
                FreezeTime = 0;
                Player.Animator.speed = 1f;
                FrostBlock.gameObject.SetActive(false);
            }

            return;
        }


        if (Player.Input.Shot)
        {
            if (ShotAction != null)
            {
                // Copying and clearing before invoking lets the action install its follow-up
                // (ShootFrost re-arms itself, ShootGravity sets ShootPowerGravOut) without it
                // being overwritten afterwards.
                System.Action action = ShotAction;
                ShotAction = null;
                action();
            }
        }

        if (GravBall != null)
        {
            if (GravGunCircle != null)
            {
                // The circle is a child of the player, so its world position is reset each frame
                // to keep it at the grab point, lifted by 0.05.
                GravGunCircle.transform.position = GravGunCirclePos + Vector3.up * 0.05f;
            }

            // Ball follows player
            GravBall.Rigidbody.position = transform.position + Player.LookRotation * new Vector3(0, 2f, 1f);
            // Zeroing both velocities each frame keeps physics from drifting the ball away from
            // the held spot.
            GravBall.Rigidbody.velocity = Vector3.zero;
            GravBall.Rigidbody.angularVelocity = Vector3.zero;

            if (Player.PlayerInfo.photonView.IsMine)
            {
                // Keeps ball under control
                GravBall.Touch();
            }

            if (Player.InputByMe)
            {
                // Fill shows remaining range: 2 units from the grab point gives 1 - 2/5 = 0.6,
                // falling to 0 at the circle edge.
                Player.GameManager.GUIManager.PowerUpGravityGun.SetProcess(1 - Vector3.Distance(this.transform.position, GravGunCirclePos) / GravGunCircleRadius);
            }
            if (Vector3.Distance(this.transform.position, GravGunCirclePos) > GravGunCircleRadius)
            {
                GravBall = null;
                DisposeGun();
            }
        }
    }

    /// <summary>
    /// For timed power-ups, a pickup while the effect runs only refills its timer, and the running
    /// coroutine, which reads that field, lasts longer. For example, speed with 1.5 s left is reset
    /// to 5 s without starting a second coroutine.
    /// </summary>
    internal void ActivatePowerUp(PowerUp.Type type)
    {
        PlayAudio(Sounds.Collect, false);

        switch (type)
        {
            case PowerUp.Type.FAST:
                bool isActiveAlready = SpeedUpTimer > 0;
                SpeedUpTimer = SpeedUpDuration;
                if (!isActiveAlready)
                {
                    StartCoroutine(CoActivateSpeed());
                }
                break;
            case PowerUp.Type.WALL:

                isActiveAlready = WallTimer > 0;
                WallTimer = WallDuration;
                if (!isActiveAlready)
                {
                    StartCoroutine(CoActivateWall());
                }
                break;
            case PowerUp.Type.SHIELD:

                isActiveAlready = ShieldTimer > 0;
                ShieldTimer = ShieldDuration;
                if (!isActiveAlready)
                {
                    StartCoroutine(CoActivateShield());
                }
                break;
            case PowerUp.Type.GRAVITIY_GUN:
                // The range circle is shown only on the local player's screen; it is reset under
                // the player here and pinned to the grab point by Update.
                if (GravGunCircle != null && !HasGun)
                {                  
                    if (Player.InputByMe)
                    {
                        GravGunCircle.gameObject.SetActive(true);
                    }

                    GravGunCircle.transform.localPosition = Vector3.up * 0.05f;
                }
                // With a gun already held, the hold sound is not started and ActivateGun returns
                // early, so the current gun stays.
                if (!HasGun)
                {
                    PlayAudio(Sounds.GravGunHold, true);
                }
                ActivateGun(GravityGun.gameObject, Player.GameManager.GUIManager.PowerUpGravityGun, () => ShootGravity());
                break;
            case PowerUp.Type.FROST_GUN:
                // Set before ActivateGun, so the count is also reset when a gun is already held
                // and ActivateGun returns early.
                FrostShotsLeft = 3;
                // The lambda reads LookRotation when the shot fires, so the snowball follows the
                // aim at that moment, not at pickup.
                ActivateGun(FrostGun.gameObject, Player.GameManager.GUIManager.PowerUpFrostGun, () => ShootFrost(Player.LookRotation * Vector3.forward));
                break;
        }
    }

    IEnumerator CoActivateSpeed()
    {
        Player.CurrentSpeed = 20;

        SpeedUpTimer = SpeedUpDuration;
        RunTrail.gameObject.SetActive(true);
        if (Player.InputByMe)
        {
            Player.GameManager.GUIManager.PowerUpRun.gameObject.SetActive(true);
        }

        while (SpeedUpTimer > 0)
        {
            // Each pass waits for the end of a frame and subtracts that frame's time. A timer
            // zeroed by ResetPlayer ends the loop on its next check, and the effect is then
            // undone.
            yield return new WaitForEndOfFrame();
            SpeedUpTimer -= Time.deltaTime;
            if (Player.InputByMe)
            {
                Player.GameManager.GUIManager.PowerUpRun.SetProcess(SpeedUpTimer / SpeedUpDuration);
            }
        }


        Player.CurrentSpeed = 10;
        RunTrail.gameObject.SetActive(false);
        if (Player.InputByMe)
        {
            Player.GameManager.GUIManager.PowerUpRun.gameObject.SetActive(false);
        }                
    }

    IEnumerator CoActivateWall()
    {
        Player.Goal.Wall = true;

        WallTimer = WallDuration;
        if (Player.InputByMe)
        {
            Player.GameManager.GUIManager.PowerUpWall.gameObject.SetActive(true);
        }

        while (WallTimer > 0)
        {
            yield return new WaitForEndOfFrame();
            WallTimer -= Time.deltaTime;
            if (Player.InputByMe)
            {
                Player.GameManager.GUIManager.PowerUpWall.SetProcess(WallTimer / WallDuration);
            }
        }

        Player.Goal.Wall = false;
        if (Player.InputByMe)
        {
            Player.GameManager.GUIManager.PowerUpWall.gameObject.SetActive(false);
        }
    }

    IEnumerator CoActivateShield()
    {
        PlayAudio(Sounds.ShieldActive, true);

        ShieldSphere.gameObject.SetActive(true);

        ShieldTimer = ShieldDuration;
        if (Player.InputByMe)
        {
            Player.GameManager.GUIManager.PowerUpShield.gameObject.SetActive(true);
        }

        while (ShieldTimer > 0)
        {
            yield return new WaitForEndOfFrame();
            ShieldTimer -= Time.deltaTime;
            if (Player.InputByMe)
            {
                Player.GameManager.GUIManager.PowerUpShield.SetProcess(ShieldTimer / ShieldDuration);
            }
        }

        // Player.LoopSounds[1] is shared with the gravity-gun hold sound, so this pauses whichever
        // looping clip it holds.
        StopAudioLoop();

        ShieldSphere.gameObject.SetActive(false);
        if (Player.InputByMe)
        {
            Player.GameManager.GUIManager.PowerUpShield.gameObject.SetActive(false);
        }
    }

    public void ResetPlayer()
    {
        GravityGun.gameObject.SetActive(false);
        FrostGun.gameObject.SetActive(false);
        ShieldSphere.gameObject.SetActive(false);

        SpeedUpTimer = 0;
        WallTimer = 0;
        ShieldTimer = 0;
        GravBall = null;
        DisposeGun();
    }

    public void ShootFrost(Vector3 direction)
    {
        // Counts down from 3: after the first shot the bar reads 2/3, and the third shot reaches 0
        // and disposes the gun.
        FrostShotsLeft--;

        if (Player.PlayerInfo.photonView.IsMine)
        {
            Player.PlayerInfo.photonView.RPC("PowerUpFrostShoot", RpcTarget.Others, direction.x, direction.z);
        }

        PlayAudio(Sounds.FrostFire, false);

        SnowBall snowBall = Instantiate(Spawner.SnowBallProjectilePrefab).GetComponent<SnowBall>();
        snowBall.Owner = Player;
        snowBall.Direction = direction;
        // Spawned at the gun's horizontal position, at a fixed height of 0.5.
        snowBall.transform.position = new Vector3(FrostGun.transform.position.x, 0.5f, FrostGun.transform.position.z);

        if (Player.InputByMe)
        {
            Player.GameManager.GUIManager.PowerUpFrostGun.SetProcess(FrostShotsLeft / 3f);
        }

        if (FrostShotsLeft > 0)
        {
            ShotAction = () => ShootFrost(Player.LookRotation * Vector3.forward);
        }
        else
        {
            DisposeGun();
        }
    }

    void ShootGravity()
    {
        GravGunCirclePos = transform.position;
        PlayAudio(Sounds.GravGunFire, false);

        Ball closestBall = null;

        if (Player.InputByMe)
        {
            // The local player aims through the screen center with a radius-1 sphere cast. It
            // takes the first hit in array order whose collider has a Ball. Other copies pick the
            // ball closest to the player instead.
            Ray ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2f, Screen.height / 2f));
            RaycastHit[] hits = Physics.SphereCastAll(ray, 1);

            // The body is empty: the increment reads the current hit's Ball and advances i. The
            // condition stops the loop once a Ball is found. For example, a hit without a Ball
            // followed by one with a Ball leaves closestBall set after two increments.
            for (int i = 0; i < hits.Length && closestBall == null; closestBall = hits[i].collider.GetComponent<Ball>(), i++)
            {
            }
        } 
        else
        {
            closestBall = Player.GameManager.Balls.FindClosest(transform.position);
        }

        // A ball farther than 5 units is refused unless its Grabbed flag is set, and a refused
        // shot uses up the gun.
        if (closestBall == null || (Vector3.Distance(closestBall.transform.position, transform.position) > GravGunCircleRadius && !closestBall.Grabbed))
        {
            DisposeGun();         
        }
        else
        {
            // The next shot input launches the held ball.
            ShotAction = ShootPowerGravOut;
            GravBall = closestBall;
            closestBall.GrabbedBy = this;
        }
    }

    void ShootPowerGravOut()
    {
        PlayAudio(Sounds.GravGunFire, false);
        // LookRotation forward scaled by 30 goes to Ball.Shoot. GravBall is then cleared by hand,
        // because DisposeGun leaves it set.
        GravBall.Shoot(Player.LookRotation * Vector3.forward * 30);
        GravBall.MakeSound();
        GravBall.ShowTrail();           
        GravBall = null;
        DisposeGun();
    }

    /// <summary>
    /// While HasGun is true the call does nothing. Animator layer 1 gets full weight while a gun is
    /// held; DisposeGun sets it back to 0.
    /// </summary>
    void ActivateGun(GameObject Gun, PowerUpUI UiElement, System.Action shootAction)
    {
        if (HasGun)
        {
            return;
        }

        HasGun = true;
        Player.Animator.SetBool("HasGun", HasGun);
        Player.Animator.SetLayerWeight(1, 1);

        Gun.SetActive(true);
        ShotAction = shootAction;

        if (Player.InputByMe)
        {
            UiElement.gameObject.SetActive(true);
            UiElement.SetProcess(1);
            Player.GameManager.GUIManager.Crosshair.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Resets both guns whatever is held, so it serves either one. On the owner, every call also
    /// sends the dispose RPC to the other clients.
    /// </summary>
    public void DisposeGun()
    {
        if (Player.PlayerInfo.photonView.IsMine)
        {
            Player.PlayerInfo.photonView.RPC("PowerUpDisposeGun", RpcTarget.Others);
        }

        StopAudioLoop();
        HasGun = false;
        ShotAction = null;
        Player.Animator.SetBool("HasGun", HasGun);
        Player.Animator.SetLayerWeight(1, 0);

        GravityGun.gameObject.SetActive(false);
        FrostGun.gameObject.SetActive(false);

        if (GravGunCircle != null)
        {
            GravGunCircle.gameObject.SetActive(false);
        }

        if (Player.InputByMe)
        {
            Player.GameManager.GUIManager.PowerUpGravityGun.gameObject.SetActive(false);
            Player.GameManager.GUIManager.PowerUpFrostGun.gameObject.SetActive(false);
            Player.GameManager.GUIManager.Crosshair.gameObject.SetActive(false);
        }
    }

    internal void Freeze()
    {
        if (Player.PlayerInfo.photonView.IsMine)
        {
            Player.PlayerInfo.photonView.RPC("PowerUpFreezeMe", RpcTarget.Others);
        }

        PlayAudio(Sounds.Frost, false);

        // The RPC and sound still happen for a player who is already frozen, but the remaining
        // freeze time is not extended.
        if (IsFrozen)
        {
            return;
        }

        FreezeTime = 5;
        FrostBlock.gameObject.SetActive(true);

    }


    /// <summary>
    /// One-shot clips replace whatever this object's AudioSource is playing; looping clips go to
    /// the player's shared loop source at index 1.
    /// </summary>
    public void PlayAudio(AudioClip clip, bool loop)
    { 
        if (!loop)
        {
            AudioSource.Pause();
            AudioSource.clip = clip;
            AudioSource.loop = loop;
            AudioSource.Play();
        }
        else
        {
            Player.LoopSounds[1].Pause();
            Player.LoopSounds[1].clip = clip;
            Player.LoopSounds[1].loop = loop;
            Player.LoopSounds[1].Play();
        }
    }

    public void StopAudioLoop()
    {
        Player.LoopSounds[1].Pause();
    }
}
