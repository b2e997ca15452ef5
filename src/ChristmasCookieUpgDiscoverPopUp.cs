/*
 * Level-up popup for the Christmas cookie. Open runs a staged animation: the overlay fades in over
 * the previous level, then the cookie punches, particles and a sound play and the new level
 * appears, and finally the per-level cookie amount fades in. Close and OnClick are ignored until
 * the animation ends. The mission's m_cookieLvl must already hold the new level when Open runs.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class ChristmasCookieUpgDiscoverPopUp : PopUpBase
{
    public Transform m_cookieTrans;
    public tk2dTextMesh m_levelTxt;
    public tk2dTextMesh m_receiveTxt;
    public tk2dBaseSprite m_overlay;
    public ParticleSystem m_levelUpParticle;

    private EvtChristmasCollectCookie m_eventMission;

    private bool m_isAnimating;

    public override void Init()
    {
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("CHRISTMAS_2019"))
        {
            Destroy(this.gameObject);
            return;
        }

        EventMission eventMission;
        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtChristmasCollectCookie, out eventMission))
        {
            m_eventMission = eventMission as EvtChristmasCollectCookie;
        }

        gameObject.SetActive(false);
    }
    public override void Open()
    {
        gameObject.SetActive(true);
        StartCoroutine(AnimRewardRoutine());
    }

    public override void Focus() {}

    public override bool Close()
    {
        if (m_isAnimating)
            return false;

        gameObject.SetActive(false);
        return true;
    }

    public void OnClick()
    {
        if (m_isAnimating)
            return;

        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    IEnumerator AnimRewardRoutine()
    {
        m_isAnimating = true;
        m_overlay.SetAlpha(0f);
        m_receiveTxt.SetAlpha(0f);

        // The previous level is taken as one below the current, e.g. level 4 first shows 3.
        int beforeLvl = m_eventMission.m_cookieLvl - 1;
        m_levelTxt.text = string.Format(Language.Get("ui_textformat_level", "Game"), beforeLvl);
        m_receiveTxt.text = string.Format(Language.Get("event_christmascollection_currency_lvl", "Events"), m_eventMission.GetCookiePointAmount(m_eventMission.m_cookieLvl, false));

        float animTime = 0.5f;
        DOTween.ToAlpha(() => m_overlay.color, x => m_overlay.color = x, 1f, animTime);
        // 0.5 seconds of overlay fade plus a 0.3-second pause before the level-up.
        yield return new WaitForSeconds(animTime + 0.3f);

        animTime = 0.3f;        
        m_cookieTrans.DOPunchPosition(new Vector3(0,0.1f,0), animTime, 1, 0.1f);
        m_levelUpParticle.Play();
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STAFF_EQUIP);
        m_levelTxt.text = string.Format(Language.Get("ui_textformat_level", "Game"), m_eventMission.m_cookieLvl);
        // 0.3-second punch plus a 0.2-second pause before the amount fades in.
        yield return new WaitForSeconds(animTime + 0.2f);

        animTime = 1f;
        DOTween.ToAlpha(() => m_receiveTxt.color, x => m_receiveTxt.color = x, 1f, animTime);
        yield return new WaitForSeconds(animTime);

        // Input unblocks after about 2.3 seconds in all (0.8 + 0.5 + 1).
        m_isAnimating = false;
    }
}
