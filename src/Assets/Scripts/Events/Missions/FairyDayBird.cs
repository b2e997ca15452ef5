/*
 * Flying bird for the wand event: it enters past the main camera's left edge, weaves along a sine
 * path and bounces between the camera's left and right bounds. Init caches the bounds and hides
 * the bird; Play resets its state and starts a looping glow pulse. A click, ignored during
 * tutorials, stops the visuals, reports the sprite position to the event mission and despawns once
 * the click particle ends.
 */
using System.Collections;
using UnityEngine;

public class FairyDayBird : MonoBehaviour, IFlyingBonusHandler
{
    public bool m_isInScreen;

    public tk2dSprite m_sprite;

    public ParticleSystem m_clickedParticle;

    public ParticleSystem m_birdParticle;

    public tk2dSprite m_glowSprite;

    private EvtFairyDayCollectWand m_eventMission;

    private bool m_clicked;

    public float m_speed = 1f;

    /// <summary>
    /// False until the bird first crosses the left camera bound, so bounds are ignored while it
    /// flies in from off screen.
    /// </summary>
    private bool m_entered;

    public float m_verticalIntensity = 100f;

    private Vector3 m_maxBoundPos;

    private Vector3 m_minBoundPos;

    private Vector3 m_dir;

    /// <summary>
    /// Sine phase in degrees; it grows by m_verticalIntensity per second, so the default 100 gives
    /// one full wave every 3.6 s.
    /// </summary>
    private float m_sinAngle;

    public float m_minGlowAlpha = 0.5f;

    public float m_fadeTime = 2f;

    public float m_startY = 2f;

    /// <summary>
    /// Snaps any value to a unit x direction, with zero or negative meaning left, and flips the
    /// sprite to face that way.
    /// </summary>
    public float Direction
    {
        get
        {
            return m_dir.x;
        }
        set
        {
            if (value > 0f)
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

    public void Init(EvtFairyDayCollectWand evtMission)
    {
        m_eventMission = evtMission;
        base.gameObject.SetActive(false);
        m_maxBoundPos = MainCameraSystem.MainCamMaxPoint;
        m_minBoundPos = MainCameraSystem.MainCamMinPoint;
    }

    private void ResetDirection()
    {
        m_dir = Vector3.zero;
    }

    public void Play()
    {
        base.gameObject.SetActive(true);
        m_sprite.gameObject.SetActive(true);
        m_birdParticle.Play();
        ResetDirection();
        m_isInScreen = true;
        m_clicked = false;
        m_entered = false;
        Direction = 1f;
        base.transform.SetPositionXY(m_minBoundPos.x - 1f, m_startY);
        m_glowSprite.gameObject.SetActive(true);
        m_glowSprite.StartCoroutine(PlayGlowRoutine());
    }

    /// <summary>
    /// Moves alpha by 1/m_fadeTime per second, turning at m_minGlowAlpha and 1; with the defaults,
    /// fading from 1 to 0.5 takes 1 s. The loop never exits by itself, but deactivating the glow
    /// object on click stops it.
    /// </summary>
    private IEnumerator PlayGlowRoutine()
    {
        m_glowSprite.SetAlpha(1f);
        bool fadeOut = true;
        while (true)
        {
            float deltaAlpha = Time.deltaTime / m_fadeTime;
            float alpha = m_glowSprite.color.a;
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
                m_glowSprite.SetAlpha(alpha - deltaAlpha);
            }
            else
            {
                m_glowSprite.SetAlpha(alpha + deltaAlpha);
            }
            yield return null;
        }
    }

    private void Despawn()
    {
        base.gameObject.SetActive(false);
        m_isInScreen = false;
    }

    public void OnClick()
    {
        if (!ManagerBase<TutorialManager>.Instance.m_tutorialIsRunning && !m_clicked)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.LIVE_OPS_BULBY_TAP, 0);
            StartCoroutine(OnClickRoutine());
        }
    }

    private IEnumerator OnClickRoutine()
    {
        m_clicked = true;
        m_clickedParticle.Play();
        m_birdParticle.Stop();
        m_glowSprite.gameObject.SetActive(false);
        m_sprite.gameObject.SetActive(false);
        m_eventMission.OnClickBird(m_sprite.transform.position);
        while (m_clickedParticle.IsAlive())
        {
            yield return null;
        }
        Despawn();
    }

    /// <summary>
    /// Moves only while the sprite is visible, so a clicked bird stays in place.
    /// </summary>
    private void Update()
    {
        if (!m_sprite.gameObject.activeSelf)
        {
            return;
        }
        m_sinAngle += Time.deltaTime * m_verticalIntensity;
        float rad = (float)Mathf.PI / 180f * m_sinAngle;
        m_dir.y = Mathf.Sin(rad);
        // Normalising keeps the speed along the path at m_speed whatever the vertical component.
        base.transform.position += m_dir.normalized * m_speed * Time.deltaTime;
        if (!m_entered)
        {
            if (base.transform.position.x > m_minBoundPos.x)
            {
                m_entered = true;
            }
        }
        else if (base.transform.position.x > m_maxBoundPos.x)
        {
            Direction = -1f;
        }
        else if (base.transform.position.x < m_minBoundPos.x)
        {
            Direction = 1f;
        }
    }
}
