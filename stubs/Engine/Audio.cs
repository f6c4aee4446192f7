// Stand-in for the Unity engine's audio: clips with a length and sources that play them for that
// long in game time (no sound is made).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float m_Length;

        internal AudioClip(string name, float length) { this.name = name; m_Length = length; }

        public float length { get { return m_Length; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip(name, (float)lengthSamples / frequency);
        }
    }

    public class AudioSource : Behaviour
    {
        float m_Remaining;

        public bool isPlaying { get { return m_Remaining > 0f; } }

        // One-shots overlap: the source plays until the longest one ends.
        public void PlayOneShot(AudioClip clip) { m_Remaining = Mathf.Max(m_Remaining, clip.length); }

        public void Stop() { m_Remaining = 0f; }

        internal override void EngineTick(float deltaTime) { m_Remaining = Mathf.Max(0f, m_Remaining - deltaTime); }
    }
}
