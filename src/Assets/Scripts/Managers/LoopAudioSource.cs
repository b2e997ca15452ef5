/*
 * A pooled audio player that counts as free whenever its GameObject is inactive. Play activates
 * it. Return either deactivates it at once, or clears looping so that Update deactivates it once
 * the clip has finished.
 */
using UnityEngine;

public class LoopAudioSource : MonoBehaviour
{
    public AudioSource m_audioSource;
    private bool m_returning;

    public bool IsFree
    {
        get { return !gameObject.activeSelf; }
    }

    public void Play(AudioClip clip, float volume, int priority, bool loop)
    {
        // Cancels any pending soft return, so Update can't switch off an object that was just
        // reused.
        m_returning = false;
        gameObject.SetActive(true);
        m_audioSource.clip = clip;
        m_audioSource.volume = volume;
        m_audioSource.priority = priority;
        m_audioSource.loop = loop;
        m_audioSource.Play();
    }

    public void Return(bool forceStop)
    {
        if (forceStop)
        {
            m_audioSource.Stop();
            gameObject.SetActive(false);
        }
        else
        {
            // Let the clip end on its own, then go back to the pool
            m_audioSource.loop = false;
            m_returning = true;
        }
    }

    private void Update()
    {
        // Polled every frame; it acts only after a soft Return, once playback has stopped.
        if (m_returning && !m_audioSource.isPlaying)
        {
            m_returning = false;
            gameObject.SetActive(false);
        }
    }
}
