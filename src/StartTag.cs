using UnityEngine;

/// <summary>
/// Base of the markers for the player's gun, circle and shield models.
/// </summary>
public class StartTag : MonoBehaviour
{
}
