using UnityEngine;

/// <summary>
/// The menu sets the mode and demo flag before the game scene loads.
/// </summary>
public class MenuManager : MonoBehaviour
{
    public static GameManager.GameMode Game_Mode;
    public static bool Demo;
}
