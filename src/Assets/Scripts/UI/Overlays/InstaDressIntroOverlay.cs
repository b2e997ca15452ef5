/*
 * Plays the event's intro overlay, then flies its camera sprite into the left panel and hands over
 * to the event button. Init removes the overlay when the event is not active, and otherwise hides
 * it. Open starts a coroutine: particles play and the text fades in while the camera sprite pops
 * in. It then waits for a click, fades everything out, and moves the sprite along a curve to where
 * the button will appear. m_currState is shared by the coroutine and OnClickPanel, so clicks only
 * count once the coroutine has set it to Click.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class InstaDressIntroOverlay : OverlayBase
{
    public ParticleSystem m_particle;
    public ParticleSystem m_camParticle;
    public tk2dBaseSprite m_overlaySprite;
    public tk2dBaseSprite m_camSprite;
    public tk2dTextMesh m_camTxt;
    private STATE m_currState;

    public enum STATE
    {
        Intro,
        Click,
        End,
    }

    public override void Init()
    {
        // If the event is not active, the overlay destroys itself, so no later Open can run.
        bool isEventActive = MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("INSTA_DRESS_2020");
        if (!isEventActive)
        {
            Destroy(gameObject);
            return;
        }

        gameObject.SetActive(false);
    }

    public override void Open()
    {
        // Resetting to Intro makes clicks during the pop-in and the one second pause do nothing.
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
        if(m_currState == STATE.Click)
        {
            m_currState = STATE.End;
        }
    }

    private IEnumerator OpenAnimation()
    {
        bool complete = false;

        m_particle.Play();
        // Alpha starts at zero so the tween fades the text from 0 to 1 over one second.
        m_camTxt.SetAlpha(0);
        DOTween.ToAlpha(() => m_camTxt.color, x => m_camTxt.color = x, 1f, 1f);


        // Scaling from zero with OutBack makes the sprite overshoot slightly before settling at
        // full size.
        m_camSprite.transform.SetLocalScale(0, 0);
        m_camSprite.transform.DOScale(Vector3.one, 1f).SetEase(Ease.OutBack).OnComplete(() => { complete = true; });
        // Polls once per frame until the scale tween's OnComplete sets the flag.
        while (complete == false)
            yield return null;

        yield return new WaitForSeconds(1f);
        m_currState = STATE.Click;
        // Waits one frame at a time until OnClickPanel moves the state from Click to End.
        while (true)
        {
            if(m_currState == STATE.End)
            {
                break;
            }
            yield return null;
        }

        DOTween.ToAlpha(() => m_overlaySprite.color, x => m_overlaySprite.color = x, 0f, 1f);
        DOTween.ToAlpha(() => m_camTxt.color, x => m_camTxt.color = x, 0f, 1f);
        m_particle.Stop();

        complete = false;
        // Shrinks the sprite to 30% in x and y and leaves z at 1.
        Vector3 newScale = new Vector3(0.3f, 0.3f, 1f);
        m_camParticle.Play();
        m_camSprite.transform.DOScale(newScale, 0.5f).SetEase(Ease.OutBack).OnComplete(() => { complete = true; });

        while (complete == false)
            yield return null;

        Vector3[] travelPath = new Vector3[3];
        Vector3 startPoint = m_camSprite.transform.position;
        startPoint.z = m_camSprite.transform.position.z;


        // The midpoint sits two units left of and one unit below the start. For example, start
        // (0,0) gives midpoint (-2,-1), which bends the Catmull-Rom curve.
        Vector3 midPoint = startPoint;
        midPoint.x -= 2;
        midPoint.y -= 1;

        GameObject button = ManagerBase<StageManagerUI>.Instance.m_instaDressButtonUI.gameObject;

        // The path ends where the left panel will place the event button. z is copied from the
        // sprite so the whole path stays in its depth plane.
        Vector3 endPoint = ManagerBase<StageManagerUI>.Instance.m_leftPanel.GetNextEmergePosition(button);
        endPoint.z = m_camSprite.transform.position.z;

        travelPath[0] = startPoint;
        travelPath[1] = midPoint;
        travelPath[2] = endPoint;
        // On arrival the sprite is hidden, the event button is shown and the overlay asks to be
        // closed. This is the only way the overlay closes itself.
        m_camSprite.transform.DOPath(travelPath, 1.5f, PathType.CatmullRom).SetEase(Ease.InSine).OnComplete(() => {
            
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.FAIRY_PICKUP);
            m_camSprite.gameObject.SetActive(false);
            ManagerBase<StageManagerUI>.Instance.DisplayInstaDressButtonUI(true, true);
            ManagerBase<StageManagerUI>.Instance.CloseOverlay(this);
        });
    }
}
