// Stand-in for the game engine's (UnityEngine) Animator: records the state it is told to play; nothing is animated.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        // Stand-in's own: the state name last passed to Play, for tests.
        public string playedState { get; private set; }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            playedState = stateName;
        }
    }
}
