/*
 * Plays a short level-up reveal for the Rio Carnival bird. Init removes the popup when the event
 * is inactive; otherwise it caches the carnival mission and hides the popup. Open starts a
 * coroutine that first shows the level below the stored one and fades in an overlay. It then
 * punches the bird, plays a particle and a sound, and switches to the stored level before fading
 * in the feather reward line. The m_isAnimating flag stays set for the whole sequence, so Close
 * and OnClick both refuse to dismiss the popup until it ends.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class RioBirdUpgradeDiscoverPopUp : PopUpBase
{
    public Transform   m_birdTrans;
    public tk2dTextMesh m_levelTxt;
    public tk2dTextMesh m_receiveTxt;
    public tk2dBaseSprite m_overlay;
    public ParticleSystem m_levelUpParticle;

    EvtRioCarnival m_eventMission;

    /// <summary>
    /// Set only while AnimRewardRoutine runs; both dismiss paths check it.
    /// </summary>
    bool m_isAnimating = false;

    public override void Init()
    {
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("RIO_CARNIVAL_2019"))
        {
            Destroy(gameObject);
            return;
        }
        EventMission eventMission = null;
        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtRioCarnivalCollectFeathers, out eventMission))
        {
            m_eventMission = eventMission as EvtRioCarnival;
        }
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        gameObject.SetActive(true);

        StartCoroutine(AnimRewardRoutine());
    }

    public override void Focus()
    {
    }
    public override bool Close()
    {
        // Returning false refuses the close while the reveal is still playing.
        if (m_isAnimating) return false;

        gameObject.SetActive(false);
        return true;
    }
    public void OnClick()
    {
        if (m_isAnimating) return;

        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    IEnumerator AnimRewardRoutine()
    {
        m_isAnimating = true;

        m_overlay.SetAlpha(0);
        m_receiveTxt.SetAlpha(0);

        // The level stored on the mission is the new one, so the reveal starts one below it; e.g.
        // a stored level 3 shows 2 here and 3 after the punch.
        int beforeLvl = (int)m_eventMission.m_rioBirdLvl - 1;
        m_levelTxt.text = string.Format(Language.Get("ui_textformat_level"), beforeLvl);
        // The reward text is filled now but stays invisible until the last fade, because its alpha
        // was zeroed above.
        m_receiveTxt.text = string.Format(Language.Get("event_carnival_lvl_up_outside", "Events"), m_eventMission.GetFeatherAmount((int)m_eventMission.m_rioBirdLvl));

        float animTime = 0.5f;

        DOTween.ToAlpha(() => m_overlay.color,
            x => m_overlay.color = x,
            1, animTime);

        // Waits for the 0.5 s overlay fade plus a 0.3 s pause, 0.8 s in all, before the level-up
        // beat.
        yield return new WaitForSeconds(animTime + 0.3f);

        animTime = 0.3f;
        m_birdTrans.DOPunchPosition(new Vector3(0,0.1f,0), animTime, 1, 0.1f);

        m_levelUpParticle.Play();
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STAFF_EQUIP);

        m_levelTxt.text = string.Format(Language.Get("ui_textformat_level"), m_eventMission.m_rioBirdLvl);

        // Waits for the 0.3 s punch plus a 0.2 s gap before the reward text fades in.
        yield return new WaitForSeconds(animTime + 0.2f);

        animTime = 1f;

        DOTween.ToAlpha(() => m_receiveTxt.color,
            x => m_receiveTxt.color = x,
            1, animTime);

        yield return new WaitForSeconds(animTime);

        // Dismissal is only allowed again after the 1 s reward fade has finished.
        m_isAnimating = false;
    }
}
