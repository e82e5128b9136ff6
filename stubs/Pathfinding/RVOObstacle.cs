// Stand-in for the pathfinding library's RVOObstacle: Start builds the obstacle shape; there is no RVO simulation to add it to.
using UnityEngine;

namespace Pathfinding.RVO
{
    public abstract class RVOObstacle : MonoBehaviour
    {
        protected abstract bool StaticObstacle { get; }
        protected abstract bool ExecuteInEditor { get; }
        protected abstract bool LocalCoordinates { get; }
        protected abstract float Height { get; }

        protected abstract void CreateObstacles();
        protected abstract bool AreGizmosDirty();

        public void Start() { CreateObstacles(); }

        protected void AddObstacle(Vector3[] vertices, float height) { }
    }
}
