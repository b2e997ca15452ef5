/*
 * A clickable bird for the summer fruit event that flies in a sine wave between the camera's left
 * and right edges, with a trail particle and a pulsing glow. Init caches the bounds and hides the
 * object, and Play must follow it. A click, ignored during the tutorial, hides the bird and glow,
 * reports the sprite position to the event, waits for the click particle and deactivates the
 * object.
 */
using UnityEngine;

public class SummerDayBird : MonoBehaviour, IFlyingBonusHandler {
    [HideInInspector]
    public bool m_isInScreen;

    public float m_speed = 1f;
    public float m_verticalIntensity = 100f;
    public float m_minGlowAlpha = 0.5f;
    public float m_fadeTime = 2f;
    public float m_startY = 2f;

    public tk2dSprite m_sprite;
    public ParticleSystem m_clickedParticle;
    public ParticleSystem m_birdParticle;
    public tk2dSprite m_glowSprite;

    private EvtSummerCollectFruit m_eventMission;
    private bool m_clicked;
    private bool m_entered;
    private Vector3 m_maxBoundPos;
    private Vector3 m_minBoundPos;

    private Vector3 m_dir;

    private float m_sinAngle;

    #region property
    /// <summary>
    /// Any positive value faces right; zero or negative faces left.
    /// </summary>
    public float Direction {
        get {
            return m_dir.x;
        }

        set {
            if (value > 0) {
                m_dir.x = 1;
                m_sprite.FlipX = false;
            } else {
                m_dir.x = -1;
                m_sprite.FlipX = true;
            }
        }
    }
    #endregion

    public void Init(EvtSummerCollectFruit evtMission) {
        this.m_eventMission = evtMission;
        base.gameObject.SetActive(false);
        m_maxBoundPos = MainCameraSystem.MainCamMaxPoint;
        m_minBoundPos = MainCameraSystem.MainCamMinPoint;
    }

    void ResetDirection() {
        m_dir = Vector3.zero;
    }

    public void Play() {
        this.gameObject.SetActive(true);
        m_sprite.gameObject.SetActive(true);
        m_birdParticle.Play();
        ResetDirection();
        m_isInScreen = true;
        m_clicked = false;
        m_entered = false;
        Direction = 1;
        transform.SetPositionXY(m_minBoundPos.x - 1, m_startY);

        m_glowSprite.gameObject.SetActive(true);
        // The pulse runs on the glow sprite, so hiding that sprite on click ends the loop.
        m_glowSprite.StartCoroutine(PlayGlowRoutine());
    }

    /// <summary>
    /// Alpha ping-pongs between about m_minGlowAlpha and 1, changing by 1/m_fadeTime per second:
    /// with 2 and 0.5, each half-cycle takes about 1 s. It may dip just below the minimum before
    /// reversing.
    /// </summary>
    System.Collections.IEnumerator PlayGlowRoutine() {
        m_glowSprite.SetAlpha(1);
        bool fadeOut = true;
        float deltaAlpha;
        float alpha;
        while (true) {
            deltaAlpha = Time.deltaTime / m_fadeTime;
            alpha = m_glowSprite.color.a;
            if (alpha < m_minGlowAlpha) {
                fadeOut = false;
            } else if (alpha >= 1) {
                fadeOut = true;
            }
            if (fadeOut) {
                m_glowSprite.SetAlpha(alpha - deltaAlpha);
            } else {
                m_glowSprite.SetAlpha(alpha + deltaAlpha);
            }
            yield return null;
        }
    }

    void Despawn() {
        this.gameObject.SetActive(false);
        m_isInScreen = false;
    }

    public void OnClick() {

        // Clicks are dropped while a tutorial runs, leaving the bird in flight.
        if (ManagerBase<TutorialManager>.Instance.m_tutorialIsRunning) {
            return;
        }

        if (m_clicked) {
            return;
        }

        // The tap sound only plays for accepted clicks.
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.LIVE_OPS_BULBY_TAP);
        this.StartCoroutine(OnClickRoutine());
    }

    System.Collections.IEnumerator OnClickRoutine() {
        m_clicked = true;
        this.m_clickedParticle.Play();
        this.m_birdParticle.Stop();
        this.m_glowSprite.gameObject.SetActive(false);
        this.m_sprite.gameObject.SetActive(false);
        this.m_eventMission.OnClickBird(m_sprite.transform.position);
        while (this.m_clickedParticle.IsAlive()) {
            yield return null;
        }
        Despawn();
    }

    void Update() {
        // Once the sprite is hidden, the bird stops moving.
        if (!this.m_sprite.gameObject.activeSelf) return;
        // The phase grows at m_verticalIntensity degrees per second; at 100, one wave takes 3.6 s.
        m_sinAngle += Time.deltaTime * m_verticalIntensity;

        float radAngle = Mathf.Deg2Rad * m_sinAngle;
        m_dir.y = Mathf.Sin(radAngle);
        // Normalizing keeps path speed at m_speed, so horizontal progress slows near wave peaks.
        transform.position += m_dir.normalized * m_speed * Time.deltaTime;

        //Flip
        if (!m_entered) {
            // Edge checks start only after the bird has crossed the left edge.
            if (transform.position.x > m_minBoundPos.x) {
                m_entered = true;
            }
        } else {
            if (transform.position.x > m_maxBoundPos.x) {
                Direction = -1;
            } else if (transform.position.x < m_minBoundPos.x) {
                Direction = 1;
            }
        }
    }
}
