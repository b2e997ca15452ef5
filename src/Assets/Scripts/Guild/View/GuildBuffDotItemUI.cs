/*
 * Shows one buff indicator dot. SetActivate sets a bright or dim color, and SetDecayAnim starts an
 * endless alpha pulse between 1 and 0.3. Each of the two calls first stops any pulse that is
 * running.
 */
using UnityEngine;
using System.Collections;

public class GuildBuffDotItemUI : MonoBehaviour
{
    public tk2dBaseSprite m_sprite;
    public float m_fadeTime = 1f;

    /// <summary>
    /// Handle to the running pulse, kept so a restart or a color change can stop it first.
    /// </summary>
    private Coroutine m_fadeInOutCoroutine;

    public void SetActivate(bool buffIsActive)
    {
        // Stopping the pulse keeps its next SetAlpha call from changing the color set below.
        if (m_fadeInOutCoroutine != null)
            StopCoroutine(m_fadeInOutCoroutine);

        if (buffIsActive)
        {
            m_sprite.color = m_sprite.color.GetColor255(0f, 241f, 255f, 255f);
        }
        else
        {
            m_sprite.color = m_sprite.color.GetColor255(10f, 64f, 74f, 255f);
        }
    }

    public void SetDecayAnim()
    {
        if (m_fadeInOutCoroutine != null)
            StopCoroutine(m_fadeInOutCoroutine);

        m_fadeInOutCoroutine = StartCoroutine(AnimateFadeInFadeOutRoutine());
    }

    private IEnumerator AnimateFadeInFadeOutRoutine()
    {
        var alpha = 1f;
        var fadeOut = true;

        m_sprite.SetAlpha(alpha);

        while (true)
        {
            // With m_fadeTime 1 at 60 fps, step is about 0.0167, so alpha takes about 42 frames to
            // go from 1 to 0.3 and as many to come back.
            var step = Time.deltaTime / m_fadeTime;

            if (fadeOut)
            {
                alpha -= step;

                // Clamping at the floor reverses direction, so the dot dims but never disappears.
                if (alpha < 0.3f)
                {
                    alpha = 0.3f;
                    fadeOut = false;
                }

                m_sprite.SetAlpha(alpha);
            }
            else
            {
                alpha += step;

                if (alpha > 1f)
                {
                    alpha = 1f;
                    fadeOut = true;
                }

                m_sprite.SetAlpha(alpha);
            }

            yield return null;
        }
    }
}
