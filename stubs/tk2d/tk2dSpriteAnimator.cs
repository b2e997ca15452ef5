// Stand-in for 2D Toolkit's tk2dSpriteAnimator: plays named clips for a nominal length of simulated time; no frames are drawn.
using System;
using UnityEngine;

public class tk2dSpriteAnimationClip
{
    public string name;
}

public class tk2dSpriteAnimator : MonoBehaviour
{
    // No clip data: every clip plays once for this long.
    const float NominalClipLength = 1f;

    tk2dSpriteAnimationClip m_clip;
    float m_time;
    bool m_playing;

    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

    public tk2dSpriteAnimationClip CurrentClip { get { return m_clip; } }
    public bool Playing { get { return m_playing; } }

    public void Play(string name)
    {
        m_clip = new tk2dSpriteAnimationClip { name = name };
        m_time = 0f;
        m_playing = true;
    }

    void Update()
    {
        if (!m_playing)
        {
            return;
        }
        m_time += Time.deltaTime;
        if (m_time >= NominalClipLength)
        {
            m_playing = false;
            AnimationCompleted?.Invoke(this, m_clip);
        }
    }
}
