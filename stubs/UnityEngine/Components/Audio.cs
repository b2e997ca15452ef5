// Stand-in for UnityEngine's audio components: an AudioSource keeps its settings and play state and makes no sound.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, spatialBlend;
        public bool loop, mute, playOnAwake = true;
        public int priority = 128;
        [System.NonSerialized] bool m_playing, m_paused;

        // Placeholder clips have no length: a looping source plays until stopped, any other ends at once.
        public bool isPlaying { get { return m_playing && !m_paused && loop && clip != null; } }

        public void Play() { m_playing = true; m_paused = false; }
        public void Stop() { m_playing = m_paused = false; }
        public void Pause() { m_paused = true; }
        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f) { }
    }

    public class AudioListener : Behaviour { }
}
