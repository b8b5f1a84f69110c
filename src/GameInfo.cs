/*
 * Holds whether the match is playing or has ended.
 */
using UnityEngine;

public class GameInfo : MonoBehaviour
{
    public enum States { PLAYING, ENDED }

    [HideInInspector]
    public States State;
}
