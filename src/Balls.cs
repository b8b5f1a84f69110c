using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The balls in play; each ball adds itself when it wakes.
/// </summary>
public class Balls : List<Ball>
{
    public Ball FindClosest(Vector3 position)
    {
        Ball closest = null;
        foreach (Ball ball in this)
        {
            if (closest == null || Vector3.Distance(ball.transform.position, position) < Vector3.Distance(closest.transform.position, position))
            {
                closest = ball;
            }
        }
        return closest;
    }
}
