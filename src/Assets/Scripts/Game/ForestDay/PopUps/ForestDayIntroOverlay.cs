/*
 * Shows an intro overlay for the event and then hands it off to the event button. Init destroys
 * the object unless the event is active, and otherwise hides it. Open starts a coroutine that
 * fades in the text and pops in the icon, then waits for a tap through OnClickPanel. After the tap
 * it fades out, shrinks the icon and flies it to the button's slot before closing. The coroutine
 * and the click handler coordinate only through m_currState.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class ForestDayIntroOverlay : OverlayBase
{
    /// <summary>
    /// Intro covers the opening animation, Click means a tap is awaited, and End releases the
    /// coroutine into the exit animation.
    /// </summary>
    public enum STATE
    {
        Intro,
        Click,
        End,
    }

    public ParticleSystem m_particle;
    public ParticleSystem m_iconParticle;
    public tk2dBaseSprite m_overlaySprite;
    public tk2dBaseSprite m_iconSprite;
    public tk2dTextMesh m_eventTxt;

    /// <summary>
    /// Reset to Intro on each Open, so taps during the opening animation do nothing.
    /// </summary>
    private STATE m_currState;

    public override void Init()
    {
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("FOREST_DAY_2020"))
        {
            Destroy(gameObject);
            return;
        }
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
        // Only the Click state reacts, so repeated taps cannot restart or skip the exit sequence.
        if (m_currState == STATE.Click)
        {
            m_currState = STATE.End;
        }
    }

    private IEnumerator OpenAnimation()
    {
        bool complete = false;
        // play logo animation
        m_particle.Play(true);
        m_eventTxt.SetAlpha(0f);
        DOTween.ToAlpha(() => m_eventTxt.color, x => m_eventTxt.color = x, 1f, 1f);
        m_iconSprite.transform.SetLocalScale(0f, 0f);
        m_iconSprite.transform.DOScale(Vector3.one, 1f).SetEase(Ease.OutBack).OnComplete(() => complete = true);

        // The flag is set by the scale tween's OnComplete, and polling it each frame keeps the
        // coroutine in step with DOTween.
        while (!complete)
        {
            yield return null;
        }
        yield return new WaitForSeconds(1f);

        m_currState = STATE.Click;
        // The loop exits only after OnClickPanel has switched the state to End.
        while (true)
        {
            if (m_currState == STATE.End)
            {
                break;
            }
            yield return null;
        }

        DOTween.ToAlpha(() => m_overlaySprite.color, x => m_overlaySprite.color = x, 0f, 1f);
        DOTween.ToAlpha(() => m_eventTxt.color, x => m_eventTxt.color = x, 0f, 1f);

        m_particle.Stop();
        // The flag is reused to wait for the shrink tween.
        complete = false;

        Vector3 newScale = new Vector3(0.3f, 0.3f, 1f);
        m_iconParticle.Play();
        m_iconSprite.transform.DOScale(newScale, 0.5f).SetEase(Ease.OutBack).OnComplete(() => complete = true);

        while (!complete)
        {
            yield return null;
        }

        Vector3[] travelPath = new Vector3[3];

        Vector3 startPoint = m_iconSprite.transform.position;
        startPoint.z = m_iconSprite.transform.position.z;

        // This control point, 2 units left and 1 down from the start, bends the Catmull-Rom path
        // into an arc.
        Vector3 midPoint = startPoint;
        midPoint.x -= 2f;
        midPoint.y -= 1.0f;

        GameObject button = ManagerBase<StageManagerUI>.Instance.m_forestDayButtonUI.gameObject;
        Vector3 endPoint = ManagerBase<StageManagerUI>.Instance.m_leftPanel.GetNextEmergePosition(button);
        // The end point takes the icon's z so the flight stays at the icon's depth.
        endPoint.z = m_iconSprite.transform.position.z;

        travelPath[0] = startPoint;
        travelPath[1] = midPoint;
        travelPath[2] = endPoint;

        // On arrival the icon hides, both event buttons appear, the button receives its point and
        // the overlay closes itself.
        m_iconSprite.transform.DOPath(travelPath, 1.5f, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(Ease.InSine).OnComplete(
            () =>
            {
                ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.FAIRY_PICKUP);
                m_iconSprite.gameObject.SetActive(false);
                ManagerBase<StageManagerUI>.Instance.DisplayForestDayButtonUI(true, true);
                ManagerBase<StageManagerUI>.Instance.DisplayForestDayIAPButtonUI(true, true);
                ManagerBase<StageManagerUI>.Instance.m_forestDayButtonUI.OnReceivePoint();
                ManagerBase<StageManagerUI>.Instance.CloseOverlay(this);
            });
    }
}
