// Stand-in for the game engine's (UnityEngine) Animator: Play is taken and nothing is animated.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { }
    }
}
