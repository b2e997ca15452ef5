/*
 * A clickable bird flies in from just left of the camera's minimum x at height m_startY, bobs on a
 * sine path and turns back at each horizontal camera bound until it is clicked. Init must run
 * first, because it stores the mission and caches the bounds that Play and Update read. Play
 * resets the per-flight flags and starts the sound and glow coroutines. OnClick is guarded by
 * m_clicked; it reports the sprite position to the mission, hides the visuals and despawns once
 * the click particle has finished.
 */
using System.Collections;
using UnityEngine;

public class ForestDayBird : MonoBehaviour, IFlyingBonusHandler
{
    public bool m_isInScreen;
    public float m_speed = 1f;
    public float m_verticalIntensity = 100f;
    public float m_startY = 2f;
    public tk2dSprite m_sprite;
    public ParticleSystem m_clickedParticle;
    public ParticleSystem m_birdParticle;
    public tk2dSprite m_glowSprite;

    EvtForestDayCollectAcorn m_eventMission;

    bool m_clicked;
    bool m_entered;
    Vector3 m_maxBoundPos;
    Vector3 m_minBoundPos;
    Vector3 m_dir;
    float m_sinAngle;
    /// <summary>
    /// A positive value snaps m_dir.x to 1 and leaves the sprite unflipped; zero or negative snaps
    /// it to -1 and flips the sprite. The getter therefore returns 1 or -1, or 0 right after
    /// ResetDirection.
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

    public void Init(EvtForestDayCollectAcorn evtMission)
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
        StartCoroutine(PlayBirdSound());
        m_birdParticle.Play();
        ResetDirection();

        // reset attribute
        m_isInScreen = true;
        m_clicked = false;
        m_entered = false;

        Direction = 1f;
        // The bird starts one unit outside the left bound. m_entered stays false until x passes
        // m_minBoundPos.x, so the turn-around checks in Update only begin once the bird is inside.
        transform.SetPositionXY(m_minBoundPos.x - 1f, m_startY);

        m_glowSprite.gameObject.SetActive(true);
        m_glowSprite.StartCoroutine(PlayGlowRoutine());
    }

    /// <summary>
    /// Ping-pongs the glow alpha between about 0.7 and 1 at 0.5 alpha per second, so falling from 1
    /// to below 0.7 takes about 0.6 s. The loop never exits by itself; it runs on m_glowSprite, so
    /// deactivating that object in OnClickRoutine stops it.
    /// </summary>
    IEnumerator PlayGlowRoutine()
    {
        m_glowSprite.SetAlpha(1f);
        var fadeOut = true;

        while (true)
        {
            var deltaAlpha = Time.deltaTime / 2f;
            var alpha = m_glowSprite.color.a;

            // The flag only changes at the two ends, so in between, the alpha keeps moving the way
            // it was already going.
            if (alpha < 0.7f)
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

    /// <summary>
    /// Plays the same clip four times with shrinking gaps of 0.3, 0.15 and 0.1 s, about 0.55 s in
    /// total.
    /// </summary>
    IEnumerator PlayBirdSound()
    {
        AudioManager.Instance.PlaySFX(AudioDefination.RUNES_DISENCHANT);
        yield return new WaitForSeconds(.3f);
        AudioManager.Instance.PlaySFX(AudioDefination.RUNES_DISENCHANT);
        yield return new WaitForSeconds(.15f);
        AudioManager.Instance.PlaySFX(AudioDefination.RUNES_DISENCHANT);
        yield return new WaitForSeconds(.1f);
        AudioManager.Instance.PlaySFX(AudioDefination.RUNES_DISENCHANT);
    }

    void Despawn()
    {
        gameObject.SetActive(false);
        m_isInScreen = false;
    }

    public void OnClick()
    {
        if (m_clicked)
        {
            return;
        }

        AudioManager.Instance.PlaySFX(AudioDefination.FAIRY_PICKUP);
        StartCoroutine(OnClickRoutine());
    }

    IEnumerator OnClickRoutine()
    {
        // StartCoroutine runs this line at once, so a second OnClick during the particle wait
        // already sees m_clicked and returns.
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

        // Despawn only happens after IsAlive reports the click particle has finished.
        Despawn();
    }

    void Update()
    {
        // After a click hides the sprite, the bird stops moving while the particle plays out.
        if (!m_sprite.gameObject.activeSelf)
        {
            return;
        }

        // The angle grows by m_verticalIntensity degrees per second, so with 100 one full
        // up-and-down cycle takes 3.6 s; it keeps accumulating across flights.
        m_sinAngle += m_verticalIntensity * Time.deltaTime;
        var angle = Mathf.Deg2Rad * m_sinAngle;
        m_dir.y = Mathf.Sin(angle);

        // Normalizing keeps the total speed at m_speed. With m_dir at (1, 1) each axis gets about
        // 0.707 of it, so strong vertical swings slow the horizontal progress.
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
