/*
 * References the HUD, match state, level generator and ball registry, and declares the game modes.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public enum GameMode { NORMAL, BOMB }

    public GUIManager GUIManager;
    public GameInfo GameInfo;
    public LevelGenerator LevelGenerator;
    [HideInInspector]
    public Balls Balls = new Balls();
}
