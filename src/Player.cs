/*
 * Drives a player each frame: Awake caches its sibling components and the GameManager, and Update,
 * only when InputByMe is set, turns the shot button into a one-frame Shot flag, faces the last
 * non-zero axis direction and moves at CurrentSpeed unless frozen. Other players keep whatever
 * Input and LookRotation is set on them from outside.
 */
using Client;
using UnityEngine;

public class Player : MonoBehaviour
{
    public class PlayerInput
    {
        public bool Shot;
    }

    [HideInInspector]
    public Animator Animator;
    [HideInInspector]
    public PlayerInput Input = new PlayerInput();
    [HideInInspector]
    public Quaternion LookRotation = Quaternion.identity;
    [HideInInspector]
    public PlayerInfo PlayerInfo;
    [HideInInspector]
    public GameManager GameManager;
    [HideInInspector]
    public PowerUpPlayerLogic PowerUp;
    [HideInInspector]
    public float CurrentSpeed = 10;
    public bool InputByMe;
    public Goal Goal;
    public AudioSource[] LoopSounds;

    protected bool ShotHeld;

    private void Awake()
    {
        Animator = GetComponent<Animator>();
        PlayerInfo = GetComponent<PlayerInfo>();
        PowerUp = GetComponent<PowerUpPlayerLogic>();
        GameManager = FindObjectOfType<GameManager>();
    }

    void Update()
    {
        if (!InputByMe)
        {
            return;
        }

        // Shot is true only on the frame the shot button goes down.
        bool pressed = GameManager.GUIManager.ShotButton.Pressed;
        Input.Shot = pressed && !ShotHeld;
        ShotHeld = pressed;

        // Normalising keeps diagonals from being faster: (1,1) becomes length 1, so at speed 10
        // and 0.05 s frames a player moves 0.5 per frame in any direction.
        Vector3 direction = new Vector3(UnityEngine.Input.GetAxis("Horizontal"), 0, UnityEngine.Input.GetAxis("Vertical")).normalized;
        if (direction.magnitude > 0)
        {
            LookRotation = Quaternion.LookRotation(direction);
        }
        transform.rotation = LookRotation;

        if (!PowerUp.IsFrozen)
        {
            transform.position += direction * CurrentSpeed * Time.deltaTime;
        }
    }
}
