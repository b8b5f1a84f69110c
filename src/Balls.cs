using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The balls in play; each ball adds itself when it wakes.
/// </summary>
public class Balls : List<Ball>
{
    public Ball FindClosest(Vector3 position)
    {
        return this.OrderBy(ball => Vector3.Distance(ball.transform.position, position)).FirstOrDefault();
    }
}
