using Photon.Pun;
using UnityEngine;

namespace Client
{
    /// <summary>
    /// The player's network identity. Its RPC handlers replay the owner's gun and freeze events on
    /// this copy of the player.
    /// </summary>
    public class PlayerInfo : MonoBehaviourPun
    {
        [PunRPC]
        void PowerUpDisposeGun()
        {
            GetComponent<Player>().PowerUp.DisposeGun();
        }

        [PunRPC]
        void PowerUpFrostShoot(float x, float z)
        {
            GetComponent<Player>().PowerUp.ShootFrost(new Vector3(x, 0, z));
        }

        [PunRPC]
        void PowerUpFreezeMe()
        {
            GetComponent<Player>().PowerUp.Freeze();
        }
    }
}
