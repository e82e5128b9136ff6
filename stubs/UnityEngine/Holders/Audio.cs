// Stand-in for the game engine's (UnityEngine) AudioClip, AudioSource and AudioLowPassFilter: plain state, nothing is heard.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        // Stand-in's own: a blank clip of the given length in seconds, for the host and tests.
        public static AudioClip Blank(string name, float length)
        {
            return new AudioClip { name = name, length = length };
        }
    }

    // A clip "plays" for its length on the unscaled clock (audio ignores timeScale), a looping one until stopped.
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public float spatialBlend { get; set; }

        AudioClip playing;
        float playStart;
        float oneShotEnd = float.NegativeInfinity;

        public bool isPlaying
        {
            get
            {
                float now = Time.unscaledTime;
                if (now < oneShotEnd) return true;
                if (playing == null) return false;
                return loop || now - playStart < playing.length;
            }
        }

        public void Play()
        {
            playing = clip;
            playStart = Time.unscaledTime;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null) return;
            float end = Time.unscaledTime + clip.length;
            if (end > oneShotEnd) oneShotEnd = end;
        }

        public void Stop()
        {
            playing = null;
            oneShotEnd = float.NegativeInfinity;
        }
    }

    public sealed class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;
    }
}
