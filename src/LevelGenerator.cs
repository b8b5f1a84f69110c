/*
 * Holds only the level's Radius, which the scene sets to 20.
 */
using UnityEngine;

public class LevelGenerator : MonoBehaviour
{
    public float Radius;
}
