using UnityEngine;

/// <summary>
/// A power-up on the field. A player who touches it gets it; it hides at once and the master's
/// spawner destroys it for everyone.
/// </summary>
public class PowerUp : MonoBehaviour
{
    public enum Type { FAST, WALL, SHIELD, GRAVITIY_GUN, FROST_GUN }

    public Type PowerUpType;
    [HideInInspector]
    public float DisappearsIn;

    void OnTriggerEnter(Collider other)
    {
        Player player = other.GetComponent<Player>();
        if (player != null)
        {
            player.PowerUp.ActivatePowerUp(PowerUpType);
            DisappearsIn = 0;
            gameObject.SetActive(false);
        }
    }
}
