/*
 * Memberless marker by which PowerUpPlayerLogic finds the frost block.
 */
using UnityEngine;

public class TagFrostBlock : MonoBehaviour
{
}
