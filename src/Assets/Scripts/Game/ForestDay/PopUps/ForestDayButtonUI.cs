/*
 * Acts as the entry button for the Forest Day main pop-up. Init hides the button and its reminder.
 * SetActive(true) shows it; if ShowWithGlow(true) was set beforehand, the button sprite stays
 * hidden until the glow particle stops emitting. Showing the button also starts an endless alpha
 * pulse on the glow sprite. OnReceivePoint plays a short punch-scale and ignores calls while one
 * is already running.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class ForestDayButtonUI : ButtonBase
{
    public tk2dBaseSprite m_buttonSprite;
    public tk2dBaseSprite m_glowSprite;
    public ParticleSystem m_glowParticle;
    public ReminderUIScript m_reminder;

    /// <summary>
    /// Non-null only while a punch plays; OnComplete clears it so the next point can punch again.
    /// </summary>
    private Tween m_punchShakeTween;
    private bool m_showWithGlow;

    private EvtForestDayCollectAcorn m_evtMission;

    public override void Init()
    {
        base.Init();
        gameObject.SetActive(false);
        m_reminder.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only takes effect if called before SetActive(true), because SetActive reads the flag when
    /// the button is shown.
    /// </summary>
    public void ShowWithGlow(bool flag)
    {
        m_showWithGlow = flag;
    }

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
            // The pulse loops forever, so it only stops when Unity halts the coroutines on
            // deactivation.
            StartCoroutine(PlayGlowingAnimation());
        }
    }

    public void OnClick()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayForestDayMainPopUp(StageManagerUI.POP_STYLE.Stack);
    }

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
        // Overlapping point events are dropped instead of stacking scale punches.
        if (m_punchShakeTween == null)
        {
            Vector3 shake = new Vector3(1.05f, 1.05f, 1f);
            // Punches the scale by 1.05 on x and y over 0.3 seconds, with 3 vibrations.
            m_punchShakeTween = transform.DOPunchScale(shake, 0.3f, 3, 1).OnComplete(() => m_punchShakeTween = null);
        }
    }

    /// <summary>
    /// Polls the particle system each frame and reveals the button sprite once emission ends.
    /// </summary>
    private IEnumerator PlayGlowParticle()
    {
        m_glowParticle.Play();
        while (true)
        {
            if (!m_glowParticle.isEmitting)
            {
                break;
            }
            yield return null;
        }
        m_buttonSprite.gameObject.SetActive(true);
    }

    /// <summary>
    /// Alpha moves 0.5 per second between 1 and 0.5. Each leg therefore takes about one second, and
    /// a full cycle about two seconds.
    /// </summary>
    private IEnumerator PlayGlowingAnimation()
    {
        m_glowSprite.SetAlpha(1f);
        float currAlpha = 1f;
        bool fadeOut = true;

        while (true)
        {
            float valueDelta = Time.deltaTime * 0.5f;

            if (fadeOut)
            {
                currAlpha -= valueDelta;
                if (currAlpha < 0.5f)
                {
                    currAlpha = 0.5f;
                    fadeOut = false;
                }
            }
            else
            {
                currAlpha += valueDelta;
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
}
