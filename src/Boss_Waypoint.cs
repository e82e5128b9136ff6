/*
 * Marks a point for the fusion boss: indices 0 and 1 bound its patrol line, and index 10 holds the
 * drop patterns.
 */
using UnityEngine;

public class Boss_Waypoint : MonoBehaviour
{
    public int wpIndex;
    public ParticleSystem ps;
}
