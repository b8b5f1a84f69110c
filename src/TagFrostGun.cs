/*
 * Marker by which PowerUpPlayerLogic finds and toggles the frost gun.
 */
using UnityEngine;

public class TagFrostGun : StartTag
{
    
}
