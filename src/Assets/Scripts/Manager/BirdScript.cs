/*
 * A bird flies once across the camera view, bobbing up and down, and can be tapped for a bonus.
 * SpawnBird resets it and places it just left of the view. Update then moves it each frame until
 * it passes the right edge. A click starts OnClickRoutine, which reports the bird to BirdManager,
 * waits out the particle and then hides the bird. m_isAlive and m_clicked gate both Update and
 * OnClick, so a bird answers only one click.
 */
using System.Collections;
using UnityEngine;

public class BirdScript : MonoBehaviour, IFlyingBonusHandler
{
    public BirdManager.BIRD_TYPE m_type;
    public float m_speed = 1.5f;
    public float m_startY = 2.5f;
    public float m_verticalIntensity = 60f;
    public tk2dSprite m_sprite;
    public ParticleSystem m_clickedParticle;

    private bool m_isAlive;
    private bool m_clicked;
    /// <summary>
    /// Angle in degrees that grows by m_verticalIntensity per second; at 60, after 1.5 s it reaches
    /// 90° and the bird heads diagonally upward.
    /// </summary>
    private float m_sinAngle;
    private Vector3 m_minBoundPos;
    private Vector3 m_maxBoundPos;

    public bool IsAlive
    {
        get { return m_isAlive; }
    }

    public void Init()
    {
        m_isAlive = false;
        gameObject.SetActive(false);
    }

    // the bird crosses the screen once from left to right
    public void SpawnBird()
    {
        m_minBoundPos = MainCameraSystem.MainCamMinPoint;
        m_maxBoundPos = MainCameraSystem.MainCamMaxPoint;

        m_isAlive = true;
        m_clicked = false;
        m_sinAngle = 0f;

        gameObject.SetActive(true);
        m_sprite.gameObject.SetActive(true);
        // One unit left of the camera's left edge, so the bird enters from off screen; Update
        // hides it one unit past the right edge.
        transform.SetPositionXY(m_minBoundPos.x - 1f, m_startY);

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CAM_BIRD_FLY);
    }

    public void HideBird()
    {
        // Stops a pending click routine so it cannot hide the bird again after a new spawn.
        StopAllCoroutines();
        m_isAlive = false;
        gameObject.SetActive(false);
    }

    public void OnClick()
    {
        if (m_clicked || !m_isAlive)
        {
            return;
        }

        StartCoroutine(OnClickRoutine());
    }

    IEnumerator OnClickRoutine()
    {
        m_clicked = true;
        m_clickedParticle.Play();
        m_sprite.gameObject.SetActive(false);
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.FAIRY_PICKUP);
        ManagerBase<BirdManager>.Instance.OnClickBird(this);

        // The bird stays active until the click particle has finished; only then is it hidden.
        while (m_clickedParticle.IsAlive())
        {
            yield return null;
        }

        HideBird();
    }

    void Update()
    {
        if (!m_isAlive || m_clicked)
        {
            return;
        }

        m_sinAngle += Time.deltaTime * m_verticalIntensity;
        Vector3 dir = new Vector3(1f, Mathf.Sin(m_sinAngle * Mathf.Deg2Rad), 0f);
        // Normalizing keeps the path speed at m_speed; the horizontal share shrinks at the wave's
        // peaks, e.g. at 90° it is m_speed × 0.707.
        transform.position += dir.normalized * m_speed * Time.deltaTime;

        if (transform.position.x > m_maxBoundPos.x + 1f)
        {
            HideBird();
        }
    }
}
