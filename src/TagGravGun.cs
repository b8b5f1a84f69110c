/*
 * Marker by which PowerUpPlayerLogic finds and toggles the gravity gun.
 */
using UnityEngine;

public class TagGravGun : StartTag
{
    
}
