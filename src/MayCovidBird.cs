/*
 * A clickable bird carries a bubble, pulses its sprite and glow, bobs along a sine path and turns
 * at the camera's horizontal bounds until it is clicked. Init must run before Play, because it
 * stores the mission and caches the bounds. Play restores the bubble and scales and starts the
 * glow and pulse coroutines. OnClick ignores input during the tutorial or after a click; otherwise
 * it reports the position to the mission, pops the bubble and despawns when that animation
 * completes.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class MayCovidBird : MonoBehaviour, IFlyingBonusHandler
{
    [Header("Movement Settings")]
    public float m_speed = 1f;
    public float m_verticalIntensity = 100f;
    public float m_startY = 2f;

    [Header("Glow Settings")]
    public float m_minGlowAlpha = 0.5f;
    public float m_fadeTime = 2f;

    public bool m_isInScreen;
    public tk2dSprite m_sprite;
    public tk2dSprite m_bubbleSprite;
    public ParticleSystem m_clickedParticle;
    public ParticleSystem m_birdParticle;
    public tk2dSprite m_glow;

    EvtMayCovidCollectHearts m_eventMission;

    bool m_clicked;
    bool m_entered;
    Vector3 m_maxBoundPos;
    Vector3 m_minBoundPos;
    Vector3 m_dir;
    float m_sinAngle;
    /// <summary>
    /// Any value above zero maps to 1 with the sprite unflipped; anything else maps to -1 with the
    /// sprite flipped.
    /// </summary>
    public float Direction
    {
        get { return m_dir.x; }
        set
        {
            var dir = value;

            if (dir > 0f)
            {
                m_dir.x = 1f;
                m_sprite.FlipX = false;
            }
            else
            {
                m_dir.x = -1f;
                m_sprite.FlipX = true;
            }
        }
    }

    public void Init(EvtMayCovidCollectHearts evtMission)
    {
        m_eventMission = evtMission;
        gameObject.SetActive(false);
        m_maxBoundPos = MainCameraSystem.MainCamMaxPoint;
        m_minBoundPos = MainCameraSystem.MainCamMinPoint;
    }

    void ResetDirection()
    {
        m_dir = Vector3.zero;
    }

    public void Play()
    {
        gameObject.SetActive(true);
        m_sprite.gameObject.SetActive(true);
        m_bubbleSprite.gameObject.SetActive(true);
        m_glow.gameObject.SetActive(true);
        // These coroutines run on m_glow and m_sprite, so deactivating those objects in
        // OnClickRoutine stops them.
        m_glow.StartCoroutine(PlayGlowRoutine());
        // The bubble's alpha and scale are reset because the last click faded it to 0 and scaled
        // it to 1.5.
        m_bubbleSprite.SetAlpha(1);
        m_bubbleSprite.transform.localScale = Vector3.one;
        m_sprite.transform.localScale = Vector3.one;
        m_sprite.StartCoroutine(HeartPumpingRoutine());
        m_birdParticle.Play();
        ResetDirection();

        // reset attribute
        m_isInScreen = true;
        m_clicked = false;
        m_entered = false;

        Direction = 1f;
        // The bird starts one unit left of the minimum bound; the bound checks begin only after
        // m_entered is set.
        transform.SetPositionXY(m_minBoundPos.x - 1f, m_startY);
    }

    void Despawn()
    {
        gameObject.SetActive(false);
        m_isInScreen = false;
    }

    public void OnClick()
    {
        // Tutorial clicks return before m_clicked is touched, so the bird can still be collected
        // once the tutorial ends.
        if (TutorialManager.Instance.m_tutorialIsRunning)
        {
            return;
        }

        if (m_clicked)
        {
            return;
        }

        AudioManager.Instance.PlaySFX(AudioDefination.EASTER_EGG_OBTAIN);
        StartCoroutine(OnClickRoutine());
    }

    IEnumerator PlayGlowRoutine()
    {
        m_glow.SetAlpha(1f);
        var fadeOut = true;

        while (true)
        {
            // With the defaults of 2 s and 0.5, alpha changes by 0.5 per second, so one fall from
            // 1 to 0.5 takes about 1 s.
            var deltaAlpha = Time.deltaTime / m_fadeTime;
            var alpha = m_glow.color.a;

            if (alpha < m_minGlowAlpha)
            {
                fadeOut = false;
            }
            else if (alpha >= 1f)
            {
                fadeOut = true;
            }

            if (fadeOut)
            {
                m_glow.SetAlpha(alpha - deltaAlpha);
            }
            else
            {
                m_glow.SetAlpha(alpha + deltaAlpha);
            }

            yield return null;
        }
    }

    /// <summary>
    /// A punch starts every 0.7 s. Each punch lasts 0.5 s, so it finishes before the next one
    /// begins.
    /// </summary>
    IEnumerator HeartPumpingRoutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(.7f);
            m_sprite.transform.DOPunchScale(new Vector3(.2f, .2f, 1f), .5f, 10, 5f);
        }
    }

    /// <summary>
    /// Fades the bubble to 0 and scales it to 1.5 over the same 0.5 s. The routine ends when the
    /// scale tween's OnComplete sets the flag, which is the moment the fade also ends.
    /// </summary>
    IEnumerator BubbleAnimRoutine()
    {
        var complete = false;

        DOTween.ToAlpha(() => m_bubbleSprite.color,
                                      x => m_bubbleSprite.color = x,
                                      0f,
                                      .5f);
        m_bubbleSprite.transform.DOScale(new Vector3(1.5f, 1.5f, 1f), .5f).OnComplete(() => complete = true);

        while (!complete)
        {
            yield return null;
        }
    }

    IEnumerator OnClickRoutine()
    {
        m_clicked = true;
        m_clickedParticle.Play();
        m_birdParticle.Stop();
        m_sprite.gameObject.SetActive(false);
        m_glow.gameObject.SetActive(false);
        m_eventMission.OnClickBird(m_sprite.transform.position);

        // Despawn follows the bubble animation rather than waiting on the click particle.
        yield return StartCoroutine(BubbleAnimRoutine());
        Despawn();
    }

    void Update()
    {
        // Movement halts once a click has hidden the sprite.
        if (!m_sprite.gameObject.activeSelf)
        {
            return;
        }

        // At 100 degrees per second one full bob takes 3.6 s; the angle carries over between
        // flights.
        m_sinAngle += Time.deltaTime * m_verticalIntensity;
        var angle = Mathf.Deg2Rad * m_sinAngle;
        m_dir.y = Mathf.Sin(angle);

        // The normalized step keeps the total speed at m_speed however large the vertical
        // component is.
        transform.position += m_dir.normalized * m_speed * Time.deltaTime;

        if (!m_entered)
        {
            if (transform.position.x > m_minBoundPos.x)
            {
                m_entered = true;
            }
        }
        else
        {
            if (transform.position.x > m_maxBoundPos.x)
            {
                Direction = -1f;
            }
            else if (transform.position.x < m_minBoundPos.x)
            {
                Direction = 1f;
            }
        }
    }
}
