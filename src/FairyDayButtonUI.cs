/*
 * Drives the fairy-day event button in the stage UI, which opens the event's main popup when
 * clicked. Init hides the button and its reminder. ShowWithGlow sets a flag that a later
 * SetActive(true) reads: the sprite is either shown at once or revealed after a particle burst,
 * and in both cases an endless glow pulse starts. OnReceivePoint plays a scale punch and ignores
 * calls while one is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class FairyDayButtonUI : ButtonBase
{
    public tk2dBaseSprite m_buttonSprite;
    public tk2dBaseSprite m_glowSprite;
    public ParticleSystem m_glowParticle;
    public ReminderUIScript m_reminder;

    private Tween m_punchShakeTween;

    private bool m_showWithGlow;
    private EvtFairyDayCollectWand m_evtMission;
    public override void Init()
    {
        base.Init();

        gameObject.SetActive(false);
        m_reminder.gameObject.SetActive(false);
    }

    /// <summary>
    /// Affects only the next SetActive(true) call.
    /// </summary>
    public void ShowWithGlow(bool flag)
    {
        m_showWithGlow = flag;
    }

    /// <summary>
    /// Deactivating the GameObject stops its coroutines in Unity, which also ends the glow pulse.
    /// </summary>
    public void SetActive(bool flag)
    {
        gameObject.SetActive(flag);

        if (flag)
        {
            if (m_showWithGlow)
            {
                m_buttonSprite.gameObject.SetActive(false);
                StartCoroutine(PlayGlowParticle());
            }
            else
            {
                m_buttonSprite.gameObject.SetActive(true);
                
            }
            StartCoroutine(PlayGlowingAnimation());
        }
    }

    #region ONCLICK
    public void OnClick()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayFairyDayMainPopUp(StageManagerUI.POP_STYLE.Stack);
    }
    #endregion

    #region OTHERS
    public void ActivateReminder(bool activate)
    {
        if (activate)
        {
            m_reminder.ActivateReminder();
        }
        else
        {
            m_reminder.DeactivateReminder();
        }
    }

    public void OnReceivePoint()
    {
        // The stored tween prevents overlapping punches; OnComplete clears it so the next point
        // can punch again.
        if (m_punchShakeTween == null)
        {
            Vector3 punch = new Vector3(1.05f, 1.05f, 1f);
            m_punchShakeTween = transform.DOPunchScale(punch, 0.3f, 3, 1f).OnComplete(() =>
            {
                m_punchShakeTween = null;
            });
        }
    }

    private IEnumerator PlayGlowParticle()
    {
        m_glowParticle.Play();
        // Polls once per frame until the particle stops emitting, then reveals the button sprite.
        while (m_glowParticle.isEmitting)
        {
            yield return null;
        }
        m_buttonSprite.gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Glow alpha moves between 1 and 0.5 by deltaTime times 0.5 each frame, so each half of the
    /// pulse takes about one second. At 60 fps that is a step of about 0.0083, or 60 frames from 1
    /// down to 0.5.
    /// </summary>
    private IEnumerator PlayGlowingAnimation()
    {
        m_glowSprite.SetAlpha(1f);
        float currAlpha = 1f;
        bool fadeOut = true;
        while (true)
        {
            float loopTime = 1f;
            float speed = Time.deltaTime * 0.5f / loopTime;
            if(fadeOut)
            {
                currAlpha -= speed;
                if(currAlpha < 0.5f)
                {
                    currAlpha = 0.5f;
                    fadeOut = false;
                }
            }
            else
            {
                currAlpha += speed;
                if (currAlpha > 1f)
                {
                    currAlpha = 1f;
                    fadeOut = true;
                }
            }
            m_glowSprite.SetAlpha(currAlpha);
            yield return null;
        }
    }
    #endregion
}
