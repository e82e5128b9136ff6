/*
 * Holds one gesture: its shape, which cannot be reassigned, start and end positions, point samples
 * and a final flag; id starts at 0.
 */
using UnityEngine;

public class GestureData {
    public int id;

    public readonly GestureShape shape;
    public Vector3 origin;
    public Vector3 end;
    public Vector3[] points;
    public bool final;

    public GestureData(GestureShape shape, Vector3 origin, Vector3 end, Vector3[] points, bool final) {
        this.id = 0;
        this.shape = shape;
        this.origin = origin;
        this.end = end;
        this.final = final;
        this.points = points;
    }
}
