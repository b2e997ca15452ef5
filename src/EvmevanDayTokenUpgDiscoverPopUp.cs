/*
 * Plays a short level-up animation for the EVMEVAN_DAY_2021 collect-token mission. Init destroys
 * the pop-up when that event is inactive; otherwise it caches the mission and hides the pop-up.
 * Open starts AnimRewardRoutine, which shows the previous level and fades in the overlay. It then
 * punches the token with particles and sound, switches to the current level and fades in the
 * received-token text. m_isAnimating blocks closing until the sequence ends.
 */
using System.Collections;
using UnityEngine;

using DG.Tweening;

public class EvmevanDayTokenUpgDiscoverPopUp : PopUpBase
{
    public Transform m_tokenTrans;
    public tk2dTextMesh m_levelTxt;
    public tk2dTextMesh m_receiveTxt;

    public tk2dBaseSprite m_overlay;
    public ParticleSystem m_levelUpParticle;

    /// <summary>
    /// Null when the manager has no such mission or returns one of another type; AnimRewardRoutine
    /// reads it, so Open needs it set.
    /// </summary>
    private EvtEvmevanDayCollectToken m_eventMission;

    /// <summary>
    /// True while AnimRewardRoutine runs; meanwhile Close returns false and OnClick does nothing.
    /// </summary>
    private bool m_isAnimating;

    #region ButtonLogic

    public override void Init()
    {
        // If event is not already active.
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("EVMEVAN_DAY_2021"))
        {
            Destroy(gameObject);
            return;
        }

        EventMission eventMission = null;
        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtEvmevanDayCollectToken, out eventMission))
        {
            m_eventMission = eventMission as EvtEvmevanDayCollectToken;
        }

        gameObject.SetActive(false);
    }

    #endregion

    #region PopUpDisplay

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
        if (m_isAnimating)
            return false;

        gameObject.SetActive(false);
        return true;
    }

    #endregion

    public void OnClick()
    {
        if (m_isAnimating)
            return;

        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    IEnumerator AnimRewardRoutine()
    {
        m_isAnimating = true;

        // Initialize value.
        m_overlay.SetAlpha(0f);
        m_receiveTxt.SetAlpha(0f);

        // The mission is upgraded before this pop-up opens, so level 4 is first shown as 3 and
        // then as 4.
        int beforeLvl = m_eventMission.m_tokenLevel - 1;
        m_levelTxt.text = string.Format(Language.Get("ui_textformat_level", "Game"), beforeLvl);
        m_receiveTxt.text = string.Format(Language.Get("event_evmevan_currency_lvl", "Events"), m_eventMission.GetTokenAmount(m_eventMission.m_tokenLevel, false));

        float animTime = 0.5f;

        DOTween.ToAlpha(
            getter: () => m_overlay.color,
            setter: x => m_overlay.color = x,
            1.0f,
            animTime
        );

        yield return new WaitForSeconds(animTime + 0.3f);

        animTime = 0.3f;
        m_tokenTrans.DOPunchPosition(new Vector3(0.0f, 0.1f, 0.0f), animTime, 1, 0.1f);
        m_levelUpParticle.Play();
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STAFF_EQUIP);

        m_levelTxt.text = string.Format(Language.Get("ui_textformat_level", "Game"), m_eventMission.m_tokenLevel);
        yield return new WaitForSeconds(animTime + 0.2f);

        animTime = 1.0f;
        DOTween.ToAlpha(
            getter: () => m_receiveTxt.color,
            setter: x => m_receiveTxt.color = x,
            1.0f,
            animTime
        );

        // The sequence waits 0.8 + 0.5 + 1.0 = 2.3 seconds in total before closing is allowed.
        yield return new WaitForSeconds(animTime);

        m_isAnimating = false;
    }
}
