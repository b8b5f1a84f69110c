/*
 * Exposes a goal's wall as a bool that shows or hides WallObject.
 */
using UnityEngine;

public class Goal : MonoBehaviour
{
    public GameObject WallObject;

    public bool Wall
    {
        get => WallObject.activeSelf;
        set => WallObject.SetActive(value);
    }
}
