/*
 * Plays a level-up reveal for the wand. It shows the previous level and fades in an overlay. It
 * then punches m_cookieTrans, plays particles and a sound and shows the new level. Last, it fades
 * in the tokens-per-level text. While the routine runs, Close returns false and OnClick does
 * nothing, so the pop-up can be dismissed only after the animation ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class FairyDayWandUpgDiscoverPopUp : PopUpBase
{
    public Transform m_cookieTrans;
    public tk2dTextMesh m_levelTxt;
    public tk2dTextMesh m_receiveTxt;
    public tk2dBaseSprite m_overlay;
    public ParticleSystem m_levelUpParticle;

    private EvtFairyDayCollectWand m_eventMission;

    private bool m_isAnimating;

    /// <summary>
    /// Destroys itself when the event is inactive; otherwise it binds the mission and stays hidden
    /// until Open.
    /// </summary>
    public override void Init()
    {
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("FAIRY_DAY_2020"))
        {
            Destroy(gameObject);
            return;
        }

        EventMission mission = null;
        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtFairyDayCollectWand, out mission))
        {
            m_eventMission = mission as EvtFairyDayCollectWand;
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

    /// <summary>
    /// Returning false keeps the pop-up open during the animation.
    /// </summary>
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

    private IEnumerator AnimRewardRoutine()
    {
        m_isAnimating = true;

        m_overlay.SetAlpha(0f);
        m_receiveTxt.SetAlpha(0f);

        // The mission's level must already be raised when this runs. Example: at level 4 it first
        // shows level 3, then 4.
        int beforeLvl = (int)m_eventMission.m_wandLvl - 1;

        m_levelTxt.text = string.Format(Language.Get("ui_textformat_level", "Game"), beforeLvl);
        m_receiveTxt.text = string.Format(Language.Get("event_fairy_currency_lvl", "Events"), m_eventMission.GetTokenAmount((int)m_eventMission.m_wandLvl));

        // The overlay fades in over 0.5 s with a further 0.3 s pause. The punch step waits 0.5 s
        // and the receive text fades in over 1 s, about 2.3 s in total.
        float animTime = .5f;
        DG.Tweening.DOTween.ToAlpha(() => m_overlay.color, x => m_overlay.color = x, 1f, animTime);
        yield return new WaitForSeconds(animTime + .3f);

        animTime = .3f;
        m_cookieTrans.DOPunchPosition(new Vector3(0, .1f, 0), animTime, 1, .1f);
        m_levelUpParticle.Play();
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STAFF_EQUIP);
        m_levelTxt.text = string.Format(Language.Get("ui_textformat_level", "Game"), m_eventMission.m_wandLvl);
        yield return new WaitForSeconds(animTime + .2f);

        animTime = 1f;
        DG.Tweening.DOTween.ToAlpha(() => m_receiveTxt.color, x => m_receiveTxt.color = x, 1f, animTime);
        yield return new WaitForSeconds(animTime);

        m_isAnimating = false;
    }
}
