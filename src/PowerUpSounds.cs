/*
 * Asset holding the clips PowerUpPlayerLogic plays for pickup, gravity hold and fire, frost, and
 * the shield.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GameTypeImages", menuName = "ScriptableObjects/PowerUpSounds", order = 1)]
public class PowerUpSounds : ScriptableObject
{
    public AudioClip GravGunHold;
    public AudioClip GravGunFire;

    public AudioClip FrostFire;
    public AudioClip Frost;

    public AudioClip ShieldActive;

    public AudioClip Collect;
}
