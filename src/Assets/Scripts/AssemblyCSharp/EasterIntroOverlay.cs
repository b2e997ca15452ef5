/*
 * Plays a one-shot intro for the Easter event when opened. Particles play while an egg fades and
 * scales in, then the code waits for a tap, shrinks the egg and flies it along a curve to the
 * left-panel collect button. On arrival it shows the event buttons and the overlay closes itself.
 * Init removes the object when the event is not active, so Open only makes sense after a
 * successful Init. The STATE field is the only link between the tap handler and the coroutine:
 * OnClickPanel moves Click to End, and the coroutine polls each frame for End.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class EasterIntroOverlay : OverlayBase {
    /// <summary>
    /// Intro covers the entry animation and ignores taps, Click is set once the egg has settled and
    /// the coroutine is waiting, and End is set by a tap and releases the coroutine.
    /// </summary>
    public enum STATE
    {
        Intro,
        Click,
        End
    }

    public ParticleSystem m_particle;
    public ParticleSystem m_eggParticle;
    public tk2dBaseSprite m_overlaySprite;
    public tk2dBaseSprite m_eggSprite;
    public tk2dTextMesh m_eggTxt;

    STATE m_currState;

	public override void Init()
    {
        // Outside the event the overlay destroys itself; otherwise it stays hidden until Open.
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("EASTER_2019"))
        {
            Destroy(gameObject);
            return;
        }

        gameObject.SetActive(false);
	}

    public override void Open()
    {
        // Resetting to Intro makes taps during the entry animation do nothing, including on a
        // repeated Open.
        m_currState = STATE.Intro;
        gameObject.SetActive(true);
        StartCoroutine(OpenAnimation());
    }

    public override void Close()
    {
        gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Taps count only in the Click state, so an early tap or a second tap changes nothing.
    /// </summary>
    public void OnClickPanel()
    {
        if (m_currState == STATE.Click)
            m_currState = STATE.End;
    }

    IEnumerator OpenAnimation()
    {
        // Set from OnComplete callbacks; the coroutine spins on it to wait for a tween to finish,
        // and it is reset and reused for the second wait.
        bool complete = false;
        m_particle.Play(true);

        m_eggTxt.SetAlpha(0);
        // Fades the egg text from 0 to full alpha over one second, alongside the scale tween;
        // nothing waits on this tween.
        DOTween.ToAlpha(() => 
        { 
            return m_eggTxt.color;
        }, x => 
        { 
            m_eggTxt.color = x;
        }, 1, 1.0f);

        m_eggSprite.transform.SetLocalScale(0, 0);
        // Egg grows from zero to full size over one second with an OutBack overshoot, and its
        // completion releases the wait below.
        m_eggSprite.transform.DOScale(Vector3.one, 1).SetEase(Ease.OutBack).OnComplete(()=> { complete = true; });
        while (!complete)
            yield return null;

        // One extra second passes before taps are accepted.
        yield return new WaitForSeconds(1);

        m_currState = STATE.Click;
        
        // Polls once per frame until OnClickPanel sets End.
        while (true)
        {
            if (m_currState == STATE.End)
                break;

            yield return null;
        }

        // Overlay background and egg text fade out together over one second while the egg shrinks,
        // and neither tween is awaited.
        DOTween.ToAlpha(() =>
        {
            return m_overlaySprite.color;
        }, x =>
        {
            m_overlaySprite.color = x;
        }, 0, 1.0f);

        DOTween.ToAlpha(() =>
        {
            return m_eggTxt.color;
        }, x =>
        {
            m_eggTxt.color = x;
        }, 0, 1.0f);

        m_particle.Stop();

        complete = false;
        // Egg shrinks to 30% in x and y over half a second, keeping z scale at 1.
        Vector3 newScale = new Vector3(0.3f, 0.3f, 1);
        m_eggParticle.Play();
        m_eggSprite.transform.DOScale(newScale, 0.5f).SetEase(Ease.OutBack).OnComplete(() => { complete = true; });
        while (!complete)
            yield return null;

        // Three-point path: the egg's current position, a point 2 units left and 1 down from it,
        // and the slot where the collect button will appear in the left panel. All three points
        // share the egg's z.
        Vector3[] travelPath = new Vector3[3];
        Vector3 startPoint = m_eggSprite.transform.position;
        startPoint.z = m_eggSprite.transform.position.z;
        Vector3 midPoint = startPoint;
        midPoint.x -= 2;
        midPoint.y -= 1.0f;
        GameObject button = ManagerBase<StageManagerUI>.Instance.m_easterCollectEggButtonUI.gameObject;
        Vector3 endPoint = ManagerBase<StageManagerUI>.Instance.m_leftPanel.GetNextEmergePosition(button);
        endPoint.z = m_eggSprite.transform.position.z;
        travelPath[0] = startPoint;
        travelPath[1] = midPoint;
        travelPath[2] = endPoint;

        // Catmull-Rom curve through the three points in 1.5 s, easing in. On arrival the egg is
        // hidden, both event buttons are shown, the collect button is told an egg arrived, and the
        // overlay asks the UI manager to close it, which ends the sequence.
        m_eggSprite.transform.DOPath(travelPath, 1.5f, PathType.CatmullRom, PathMode.Full3D, 10).SetEase(Ease.InSine).OnComplete(() =>
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.FAIRY_PICKUP);
            m_eggSprite.gameObject.SetActive(false);
            ManagerBase<StageManagerUI>.Instance.DisplayEasterCollectButtonUI(true, true);
            ManagerBase<StageManagerUI>.Instance.DisplayEasterIAPButton(true, true);
            ManagerBase<StageManagerUI>.Instance.m_easterCollectEggButtonUI.OnReceiveEgg();
            ManagerBase<StageManagerUI>.Instance.CloseOverlay(this);
        });
    }
}
