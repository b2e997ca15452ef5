/*
 * A clickable bird for the Rio carnival event that flies in a sine wave, bouncing between the
 * camera's left and right edges. Init caches the bounds and hides the object, and Play must follow
 * it. A click hides the sprite, reports its position to the event, waits for the click particle to
 * end, then deactivates the object.
 */
using System.Collections;
using UnityEngine;

public class RioCarnivalBird : MonoBehaviour, IFlyingBonusHandler {
    [HideInInspector]
    public bool m_isInScreen;

    public float m_speed = 1f;
    public float m_minVerticalIntensity = 30f;
    public float m_maxVerticalIntersity = 100f;
    public float m_startY = 2f;

    public tk2dSprite m_sprite;

    public ParticleSystem m_clickedParticle;

    private EvtRioCarnival m_eventMission;
    private bool m_clicked;
    private bool m_entered;
    private Vector3 m_maxBoundPos;
    private Vector3 m_minBoundPos;

    private Vector3 m_dir;

    private float m_sinAngle;

    #region property
    /// <summary>
    /// Any positive value faces right (x = 1, no flip); zero or negative faces left.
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

    public void Init(EvtRioCarnival evtMission) {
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
        this.StartCoroutine(PlayBirdSound());
        ResetDirection();
        m_isInScreen = true;
        m_clicked = false;
        m_entered = false;
        Direction = 1;
        // Starts one unit left of view; m_sinAngle keeps its value, so the wave resumes its old
        // phase.
        transform.SetPositionXY(m_minBoundPos.x - 1, m_startY);
    }

    /// <summary>
    /// Four calls spaced 0.3, 0.15 and 0.1 s apart.
    /// </summary>
    IEnumerator PlayBirdSound() {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.RUNES_DISENCHANT);
        yield return new WaitForSeconds(0.3f);
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.RUNES_DISENCHANT);
        yield return new WaitForSeconds(0.15f);
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.RUNES_DISENCHANT);
        yield return new WaitForSeconds(0.1f);
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.RUNES_DISENCHANT);
    }

    void Despawn() {
        this.gameObject.SetActive(false);
        m_isInScreen = false;
    }

    public void OnClick() {
        if (m_clicked) {
            return;
        }
        this.StartCoroutine(OnClickRoutine());
    }

    IEnumerator OnClickRoutine() {
        m_clicked = true;
        this.m_clickedParticle.Play();
        this.m_sprite.gameObject.SetActive(false);
        this.m_eventMission.OnClickRioBird(m_sprite.transform.position);
        while (this.m_clickedParticle.IsAlive()) {
            yield return null;
        }
        Despawn();
    }

    void Update() {
        // Hiding the sprite on click freezes the bird in place while the particle plays.
        if (!this.m_sprite.gameObject.activeSelf) return;
        // The phase advances each frame at a random rate between the two intensities, in degrees
        // per second; wrapping at 360 leaves the sine unchanged.
        m_sinAngle += Time.deltaTime * Random.Range(m_minVerticalIntensity, m_maxVerticalIntersity);
        if (m_sinAngle > 360) {
            m_sinAngle -= 360;
        }

        float radAngle = Mathf.Deg2Rad * m_sinAngle;
        m_dir.y = Mathf.Sin(radAngle);
        // Normalizing keeps the path speed at m_speed, so horizontal speed drops at wave peaks: at
        // 90 degrees, dir (1, 1) becomes (0.707, 0.707).
        transform.position += m_dir.normalized * m_speed * Time.deltaTime;

        //Flip
        if (!m_entered) {
            // Edge checks begin only after the bird has crossed into view from the left.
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
