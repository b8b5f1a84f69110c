/*
 * Projectile that moves by Direction times 20 per second and destroys itself after 3 seconds. When
 * it touches a player other than Owner, it calls Freeze only on the client owning that player.
 */
using UnityEngine;

public class SnowBall : MonoBehaviour
{
    [HideInInspector]
    public Player Owner;

    [HideInInspector]
    public Vector3 Direction;

    protected float Lifetime;
    
    protected const float Speed = 20f;

    private void Awake()
    {
        Lifetime = 3f;
    }

    void Update()
    {
        Lifetime -= Time.deltaTime;
        if (Lifetime < 0)
        {
            Destroy(gameObject);
            return;
        }

        transform.position += Direction * Time.deltaTime * Speed;       
    }
    
    void OnTriggerEnter(Collider other)
    {
        Player player = other.gameObject.GetComponent<Player>();
        if (player != null && player != Owner)
        {
            if (player.PlayerInfo.photonView.IsMine)
            {
                player.PowerUp.Freeze();
            }
        }       
    }
}
