/*
 * Shows the result of a rocket upgrade. The level text starts at the previous level and ticks up
 * to the current one with a bounce, a particle effect and a sound, then the packet amount for the
 * new level fades in. m_isAnimating stays true for the whole sequence, and both Close and OnClick
 * refuse while it is set, so the popup can't be dismissed mid-animation. Init destroys the object
 * when the CNY_2020 event is inactive; otherwise it caches the mission and hides the popup until
 * Open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CnyRocketUpgDiscoverPopUp : PopUpBase
{
    public Transform m_rocketTrans = null;
    public tk2dTextMesh m_levelTxt, m_receiveTxt;
    public tk2dBaseSprite m_overlay;

    public ParticleSystem m_levelUpParticle;

    EvtCnyCollectPackets m_eventMission = null;

    bool m_isAnimating;

    public override void Init()
    {
        GameEventManager _gameEventManager = MonoSingleton<GameEventManager>.Instance;

        if (!_gameEventManager.CheckEventIsActive("CNY_2020"))
        {
            Destroy(this.gameObject);
            return;
        }

        EventMission _eventMission = null;

        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtCnyCollectPackets, out _eventMission))
            m_eventMission = _eventMission as EvtCnyCollectPackets;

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
        if (m_isAnimating)
            return false;

        gameObject.SetActive(false);

        return true;
    }

    public void OnClick()
    {
        if (m_isAnimating)
            return;

        StageManagerUI.Instance.ClosePopUp();
    }

    private IEnumerator AnimRewardRoutine()
    {
        m_isAnimating = true;

        m_overlay.SetAlpha(0f);
        m_receiveTxt.SetAlpha(0f);

        // Treats the upgrade as already applied, so the previous level is the current level minus
        // one. For example, level 3 shows level 2 first.
        int _beforeLvl = (int)m_eventMission.m_fireRocketLvl - 1;

        m_levelTxt.text = string.Format(Language.Get("ui_textformat_level", "Game"), _beforeLvl);
        m_receiveTxt.text = string.Format(Language.Get("event_cny_currency_lvl", "Events"), m_eventMission.GetCnyPacketAmount((int)m_eventMission.m_fireRocketLvl, false));

        float _animTime = 0.5f;

        DOTween.ToAlpha(()=> m_overlay.color, x=> m_overlay.color = x, 1f, _animTime);

        // Waits for the 0.5 s overlay fade plus 0.3 s before the level-up beat.
        yield return new WaitForSeconds(_animTime+0.3f);

        _animTime = 0.3f;

        m_rocketTrans.DOPunchPosition(new Vector3(0f, 0.1f, 0f), _animTime, 1, 0.1f);
        m_levelUpParticle.Play();
        AudioManager.Instance.PlaySFX(AudioDefination.STAFF_EQUIP);

        m_levelTxt.text = string.Format(Language.Get("ui_textformat_level", "Game"), m_eventMission.m_fireRocketLvl);

        yield return new WaitForSeconds(_animTime+0.2f);

        _animTime = 1f;

        DOTween.ToAlpha(()=> m_receiveTxt.color, x=> m_receiveTxt.color = x, 1f, _animTime);

        yield return new WaitForSeconds(_animTime);

        // Input unlocks about 2.3 s after Open: 0.8 + 0.5 + 1.
        m_isAnimating = false;
    }
}
