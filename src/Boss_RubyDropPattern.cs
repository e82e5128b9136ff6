/*
 * Holds drop offsets that the fusion boss adds to this object's position.
 */
using System.Collections.Generic;
using UnityEngine;

public class Boss_RubyDropPattern : MonoBehaviour
{
    public List<Vector3> dropPositions;
}
