/*
 * Marker by which PowerUpPlayerLogic finds the gravity-gun range circle.
 */
using UnityEngine;

public class TagGravGunCircle : StartTag
{
    
}
