/*
 * Marker by which PowerUpPlayerLogic finds and toggles the shield sphere.
 */
using UnityEngine;

public class TagShieldSphere : StartTag
{
    
}
