/*
 * Controls the stage-screen button for the STARTER_PACK1_2019 limited-time offer. Init hides the
 * button and its reminder unless the offer has started and is neither bought nor timed out.
 * SetActive shows it later, optionally with a glow particle that plays before the button sprite
 * appears. Clicking opens the offer pop-up in stack style.
 */
using System.Collections;
using UnityEngine;

public class StarterPack1Button : ButtonBase
{
    public ReminderUIScript m_reminder;

    public ParticleSystem m_glowParticle;

    public tk2dBaseSprite m_buttonSprite;

    public bool m_isShowing;

    /// <summary>
    /// Set by ShowWithGlow and read only when SetActive(true) runs, so ShowWithGlow has to be
    /// called first to take effect.
    /// </summary>
    bool m_showWithGlow;

    public override void Init()
    {
        base.Init();

        if (ManagerBase<ShopManager>.Instance.IsThisLimitedIAPStarted("STARTER_PACK1_2019"))
        {
            LimitedTimeIAP limitedIAP = ManagerBase<ShopManager>.Instance.GetLimitedTimeIAP("STARTER_PACK1_2019");

            if (limitedIAP.m_bought || limitedIAP.IsTimeEnds)
            {
                m_reminder.DeactivateReminder();
                gameObject.SetActive(false);
            }
            else
            {
                m_reminder.ActivateReminder();
                gameObject.SetActive(true);
            }
        }
        else
        {
            m_reminder.DeactivateReminder();
            gameObject.SetActive(false);
        }
    }

    public void ShowWithGlow(bool flag)
    {
        m_showWithGlow = flag;
    }

    public void SetActive(bool flag)
    {
        gameObject.SetActive(flag);
        m_isShowing = flag;

        // Hiding only deactivates the object; the sprite and reminder are reconfigured only on
        // show.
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

            m_reminder.ActivateReminder();
        }
    }

    public void OnClick()
    {
        m_reminder.DeactivateReminder();

        ManagerBase<StageManagerUI>.Instance.DisplayStarterPack1PopUp(StageManagerUI.POP_STYLE.Stack);
    }

    IEnumerator PlayGlowParticle()
    {
        m_glowParticle.Play();
        // Polls once per frame until the particle stops emitting; the button sprite stays hidden
        // until then.
        while (true)
        {
            if (!m_glowParticle.isEmitting)
                break;

            yield return null;
        }

        m_buttonSprite.gameObject.SetActive(true);
    }
}
