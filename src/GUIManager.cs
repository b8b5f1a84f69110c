/*
 * Holds the HUD's power-up bars, crosshair and shot button, filled in by whoever builds the scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIManager : MonoBehaviour
{
    public PowerUpUI PowerUpGravityGun;
    public PowerUpUI PowerUpFrostGun;
    public PowerUpUI PowerUpRun;
    public PowerUpUI PowerUpWall;
    public PowerUpUI PowerUpShield;
    public Image Crosshair;
    public FixedButton ShotButton;
}
