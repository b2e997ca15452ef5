/*
 * A clickable bird enters from just left of the camera's minimum x at m_startY and bobs on a sine
 * path whose rate is randomized every frame. It turns at the camera's horizontal bounds until
 * clicked. Init must run first to store the mission and cache the bounds. Play resets the flags
 * and starts a chirp sequence. The click routine hides the sprite, plays the pickup sound, reports
 * the position to the mission and despawns after the click particle finishes.
 */
using System.Collections;
using UnityEngine;

public class MidAutumnBird : MonoBehaviour, IFlyingBonusHandler
{
    public float m_speed = 1f;
    public float m_minVerticalIntensity = 30f;
    public float m_maxVerticalIntersity = 100f;
    public float m_startY = 2f;
    public bool m_isInScreen;
    public tk2dSprite m_sprite;
    public ParticleSystem m_clickedParticle;

    EvtMidAutumnCollectMooncake m_eventMission;

    bool m_clicked;
    bool m_entered;
    Vector3 m_maxBoundPos;
    Vector3 m_minBoundPos;
    Vector3 m_dir;
    float m_sinAngle;

    /// <summary>
    /// Positive values become 1 with the sprite unflipped; zero or negative values become -1 with
    /// the sprite flipped.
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

    public void Init(EvtMidAutumnCollectMooncake evtMission)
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
        ResetDirection();

        // reset attribute
        m_isInScreen = true;
        m_clicked = false;
        m_entered = false;

        Direction = 1f;
        // Starting outside the left bound keeps m_entered false until the bird crosses in.
        transform.SetPositionXY(m_minBoundPos.x - 1f, m_startY);
    }

    /// <summary>
    /// Four identical chirps with gaps of 0.3, 0.15 and 0.1 s.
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

        StartCoroutine(OnClickRoutine());
    }

    IEnumerator OnClickRoutine()
    {
        // m_clicked is set synchronously inside StartCoroutine, so repeat clicks are rejected
        // immediately.
        m_clicked = true;
        m_clickedParticle.Play();
        m_sprite.gameObject.SetActive(false);
        AudioManager.Instance.PlaySFX(AudioDefination.FAIRY_PICKUP);
        m_eventMission.OnClickBird(m_sprite.transform.position);

        while (m_clickedParticle.IsAlive())
        {
            yield return null;
        }

        Despawn();
    }

    void Update()
    {
        // After a click the sprite is hidden, so the bird holds still while the particle plays.
        if (!m_sprite.gameObject.activeSelf)
        {
            return;
        }

        // A new rate between the min and max intensity is drawn each frame, so the bob's period
        // jitters. With the defaults the rate averages 65 degrees per second, about 5.5 s per
        // cycle.
        m_sinAngle += Time.deltaTime * Random.Range(m_minVerticalIntensity, m_maxVerticalIntersity);

        // Subtracting 360 leaves the sine unchanged and keeps the angle from growing without
        // bound.
        if (m_sinAngle > 360f)
        {
            m_sinAngle -= 360f;
        }
        var angle = Mathf.Deg2Rad * m_sinAngle;
        m_dir.y = Mathf.Sin(angle);

        // Normalizing keeps the speed at m_speed while the sine term steers the direction.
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
            // Past the right bound the bird turns left; past the left bound it turns right.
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
