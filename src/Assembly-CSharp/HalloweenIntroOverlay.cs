/*
 * Plays a one-time pumpkin intro overlay, kept only while the HALLOWEEN_2019 event is active. Open
 * resets the state to Intro and starts a coroutine that grows the pumpkin and fades in its text,
 * then after a second switches to Click and waits for OnClickPanel to set End. It then fades out
 * the overlay, shrinks the pumpkin, flies it to where the Halloween button will appear, shows the
 * buttons and asks StageManagerUI to close the overlay.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class HalloweenIntroOverlay : OverlayBase
{
    public enum STATE
    {
        Intro,
        Click,
        End,
    }

    public ParticleSystem m_particle;

    public ParticleSystem m_pumpkinParticle;

    public tk2dBaseSprite m_overlaySprite;

    public tk2dBaseSprite m_pumpkinSprite;

    public tk2dTextMesh m_pumpkinTxt;

    private STATE m_currState;

    public override void Init()
    {
        // If the event is inactive the object is destroyed, so it can never be opened; otherwise
        // it waits hidden for Open.
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("HALLOWEEN_2019"))
        {
            UnityEngine.Object.Destroy(base.gameObject);
        }
        else
        {
            base.gameObject.SetActive(false);
        }
    }

    public override void Open()
    {
        m_currState = STATE.Intro;
        base.gameObject.SetActive(true);
        StartCoroutine(OpenAnimation());
    }

    public override void Close()
    {
        base.gameObject.SetActive(false);
    }

    public void OnClickPanel()
    {
        // Clicks during Intro, or repeated clicks after End, are ignored; only the Click state
        // advances.
        if (m_currState == STATE.Click)
        {
            m_currState = STATE.End;
        }
    }

    private IEnumerator OpenAnimation()
    {
        // The tween callbacks set this captured flag, and it is reset before the second tween
        // reuses it.
        bool complete = false;
        m_particle.Play(true);
        m_pumpkinTxt.SetAlpha(0f);
        DOTween.ToAlpha(() => m_pumpkinTxt.color, x => m_pumpkinTxt.color = x, 1f, 1f);
        m_pumpkinSprite.transform.SetLocalScale(0f, 0f);
        m_pumpkinSprite.transform.DOScale(Vector3.one, 1f).SetEase(Ease.OutBack).OnComplete(delegate
        {
            complete = true;
        });
        // Waits on the scale tween only; the text fade runs alongside with the same 1-second
        // duration.
        while (!complete)
        {
            yield return null;
        }
        yield return new WaitForSeconds(1f);
        m_currState = STATE.Click;
        // Polls every frame until OnClickPanel sets End.
        while (m_currState != STATE.End)
        {
            yield return null;
        }
        DOTween.ToAlpha(() => m_overlaySprite.color, x => m_overlaySprite.color = x, 0f, 1f);
        DOTween.ToAlpha(() => m_pumpkinTxt.color, x => m_pumpkinTxt.color = x, 0f, 1f);
        m_particle.Stop();
        complete = false;
        Vector3 newScale = new Vector3(0.3f, 0.3f, 1f);
        m_pumpkinParticle.Play();
        m_pumpkinSprite.transform.DOScale(newScale, 0.5f).SetEase(Ease.OutBack).OnComplete(delegate
        {
            complete = true;
        });
        while (!complete)
        {
            yield return null;
        }
        Vector3[] travelPath = new Vector3[3];
        Vector3 startPoint = m_pumpkinSprite.transform.position;
        startPoint.z = m_pumpkinSprite.transform.position.z;
        // The midpoint is offset 2 left and 1 down to bend the curve, e.g. a start at (0,0) gives
        // (-2,-1).
        Vector3 midPoint = startPoint;
        midPoint.x -= 2f;
        midPoint.y -= 1f;
        GameObject button = ManagerBase<StageManagerUI>.Instance.m_halloweenButtonUI.gameObject;
        Vector3 endPoint = ManagerBase<StageManagerUI>.Instance.m_leftPanel.GetNextEmergePosition(button);
        // The endpoint takes the pumpkin's z so the path stays at one depth.
        endPoint.z = m_pumpkinSprite.transform.position.z;
        travelPath[0] = startPoint;
        travelPath[1] = midPoint;
        travelPath[2] = endPoint;
        m_pumpkinSprite.transform.DOPath(travelPath, 1.5f, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(Ease.InSine).OnComplete(delegate
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.FAIRY_PICKUP, 0);
            m_pumpkinSprite.gameObject.SetActive(false);
            ManagerBase<StageManagerUI>.Instance.DisplayHalloweenButtonUI(true, true);
            ManagerBase<StageManagerUI>.Instance.DisplayHalloweenIAPButtonUI(true, true);
            // Closing runs only after the flight finishes; Close itself just deactivates the
            // object.
            ManagerBase<StageManagerUI>.Instance.CloseOverlay(this);
        });
    }
}
