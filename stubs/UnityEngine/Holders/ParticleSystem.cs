// Stand-in for the game engine's (UnityEngine) ParticleSystem: no particles; a played system is alive for main.duration (scaled clock), or until stopped when looping.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        float duration = 5f;
        bool looping = true;
        bool playing;
        float playStart;

        // Set by the host as the scene would (Unity's defaults: 5 seconds, looping).
        public MainModule main { get { return new MainModule(this); } }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get { return ps.duration; } set { ps.duration = value; } }
            public bool loop { get { return ps.looping; } set { ps.looping = value; } }
        }

        public bool isPlaying
        {
            get { return playing && (looping || Time.time - playStart < duration); }
        }

        public void Play()
        {
            if (isPlaying) return;
            playing = true;
            playStart = Time.time;
        }

        public void Stop()
        {
            playing = false;
        }

        // No particles exist, so there is nothing to remove.
        public void Clear() { }
    }
}
