/*
 * Plays a red-packet intro overlay while the "CNY_2020" event is active. Init destroys the object
 * when the event is off; otherwise it caches the collect-packets mission and hides the overlay.
 * Open resets the state and starts OpenAnimation. That coroutine pops the packet in, moves to
 * Click, then waits until OnClickPanel sets End. It then fades out, shrinks the packet and flies
 * it to the CNY button's slot on the left panel, shows the CNY buttons and closes itself through
 * StageManagerUI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CnyIntroOverlay : OverlayBase
{
    /// <summary>
    /// Intro covers the pop-in, Click is the only state where a tap counts, and End releases the
    /// waiting coroutine.
    /// </summary>
    public enum STATE { Intro = 0, Click, End };

    public ParticleSystem m_particle = null;
    public ParticleSystem m_packetParticle = null;
    public tk2dBaseSprite m_overlaySprite = null;
    public tk2dBaseSprite m_packetSprite = null;

    public tk2dTextMesh m_packetTxt = null;

    private STATE m_currState = STATE.Intro;

    private EvtCnyCollectPackets m_eventMission = null;

    public override void Init()
    {
        GameEventManager _gameEventManager = MonoSingleton<GameEventManager>.Instance;

        if (!_gameEventManager.CheckEventIsActive("CNY_2020"))
        {
            // The return skips the mission lookup for the destroyed overlay.
            Destroy(this.gameObject);
            return;
        }

        EventMission _eventMission = null;

        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtCnyCollectPackets, out _eventMission))
            m_eventMission = _eventMission as EvtCnyCollectPackets;

        // It stays hidden until Open is called.
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        m_currState = STATE.Intro;
        gameObject.SetActive(true);

        StartCoroutine(OpenAnimation());
    }

    public override void Close()
    {
        gameObject.SetActive(false);
    }

    public void OnClickPanel()
    {
        // Taps during Intro are ignored, so an early tap cannot cut the pop-in short.
        if (m_currState == STATE.Click) m_currState = STATE.End;
    }

    IEnumerator OpenAnimation()
    {
        bool complete = false;

        m_particle.Play();
        m_packetTxt.SetAlpha(0f);
        StartCoroutine(FireworkRoutine());

        DOTween.ToAlpha(()=> m_packetTxt.color, x=> m_packetTxt.color = x, 1f, 1f);

        m_packetSprite.transform.SetLocalScale(0f, 0f);
        // The packet grows from zero with an OutBack overshoot, and the OnComplete flag gates the
        // wait loop below.
        m_packetSprite.transform.DOScale(Vector3.one, 1f).SetEase(Ease.OutBack).OnComplete(()=> complete = true);

        while (!complete) yield return null;

        // Holds one more second before taps are accepted.
        yield return new WaitForSeconds(1f);

        m_currState = STATE.Click;
        while(true)
        {
            if (m_currState == STATE.End) break;

            yield return null;
        }

        DOTween.ToAlpha(() => m_overlaySprite.color, x => m_overlaySprite.color = x, 0f, 1f);
        DOTween.ToAlpha(()=> m_packetTxt.color, x=> m_packetTxt.color = x, 0f, 1f);
        m_particle.Stop();

        complete = false;
        // The z scale stays 1, so only x and y shrink to 30%.
        Vector3 newScale = new Vector3(0.3f, 0.3f, 1f);
        m_packetParticle.Play();
        m_packetSprite.transform.DOScale(newScale, 0.5f).SetEase(Ease.OutBack).OnComplete(()=> complete = true);

        while (!complete) yield return null;

        ////travel path animation
        Vector3[] travelPath = new Vector3[3];
        Vector3 startPoint = m_packetSprite.transform.position;
        startPoint.z = m_packetSprite.transform.position.z;

        Vector3 midPoint = startPoint;
        // Offsetting the middle point bends the Catmull-Rom curve, for example start (0,0) gives
        // mid (-2,-1).
        midPoint.x -= 2f;
        midPoint.y -= 1f;

        GameObject button = StageManagerUI.Instance.m_cnyButtonUI.gameObject;
        Vector3 endPoint = StageManagerUI.Instance.m_leftPanel.GetNextEmergePosition(button);
        endPoint.z = m_packetSprite.transform.position.z;

        travelPath[0] = startPoint;
        travelPath[1] = midPoint;
        travelPath[2] = endPoint;

        // The coroutine ends after starting this tween, and cleanup runs in OnComplete 1.5 s
        // later.
        m_packetSprite.transform.DOPath(travelPath, 1.5f, PathType.CatmullRom).SetEase(Ease.InSine)
        .OnComplete(()=>
        {
            AudioManager.Instance.PlaySFX(AudioDefination.FAIRY_PICKUP);
            m_packetSprite.gameObject.SetActive(false);

            StageManagerUI.Instance.DisplayCnyButtonUI(true, true);
            StageManagerUI.Instance.DisplayCnyIAPButtonUI(true, true);

            StageManagerUI.Instance.CloseOverlay(this);
        });

    }

    private IEnumerator FireworkRoutine()
    {
        float spreadDist = 2f;

        // Eight bursts 0.2 s apart take about 1.6 s and run alongside OpenAnimation.
        for (int i = 0; i < 8; i++)
        {
            AudioManager.Instance.PlaySFX(AudioDefination.CNY_ROCKET_BURST);

            Vector3 pos = m_particle.transform.position;
            // With int arguments the range is whole degrees from 0 to 359, which puts each burst
            // on a radius-2 circle, for example 90° gives (x, y+2).
            float randAngle = Random.Range(0, 360) * Mathf.Deg2Rad;
            pos.x += Mathf.Cos(randAngle) * spreadDist;
            pos.y += Mathf.Sin(randAngle) * spreadDist;

            CnyFireworkParticle particle = m_eventMission.SpawnFireworkParticle();
            particle.transform.position = pos;

            yield return new WaitForSeconds(0.2f);
        }
    }
}
