// Stand-in for the game engine's (UnityEngine) RaycastHit2D: the result of a 2D cast; true when something was hit.
namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Vector2 centroid { get; set; }
        public Vector2 point { get; set; }
        public float distance { get; set; }
        public Collider2D collider { get; set; }

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }
}
