/*
 * Drives a clickable bird that enters from the left edge of the main camera view and flies in a
 * wavy line, turning back at the camera's horizontal bounds. Init must run before Play, because it
 * stores the event mission and caches the camera bounds that Play and Update read. Play resets the
 * flags and puts the bird just off-screen on the left. A click hides the sprite, plays a particle
 * and a sound, and passes the sprite's position to the mission. The bird then despawns once the
 * particle has finished, and Update stops moving it as soon as the sprite is hidden.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using System.Collections;

public class EasterBird : MonoBehaviour, IFlyingBonusHandler
{
    /// <summary>
    /// True from Play until Despawn, including while the click particle is still playing.
    /// </summary>
    public bool m_isInScreen;
    public tk2dSprite m_sprite;
    public ParticleSystem m_clickedParticle;
    
    private EvtEasterCollectEgg m_eventMission;
    private bool m_clicked = false;
    private bool m_entered = false;

    private Vector3 m_maxBoundPos;
    private Vector3 m_minBoundPos;
    private Vector3 m_dir;
    private float m_sinAngle;

    public float m_speed = 1f;
    public float m_minVerticalIntensity = 30f;
    public float m_maxVerticalIntersity = 100f;
    public float m_startY = 2f;

    public float Direction
    {
        get { return m_dir.x; }
        set
        {
            // Any value that is zero or negative counts as left, so the sprite always faces the
            // way it moves.
            float val = value;
            if(val > 0)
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
    
    public void Init(EvtEasterCollectEgg evtMission)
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
        ResetDirection();
        m_isInScreen = true;
        m_clicked = false;
        m_entered = false;
        Direction = 1f;
        // Starting one unit left of the left bound keeps m_entered false until the bird crosses
        // into view.
        transform.SetPositionXY(m_minBoundPos.x - 1f, m_startY);
    }

    IEnumerator PlayBirdSound()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.RUNES_DISENCHANT);
        yield return new WaitForSeconds(0.3f);
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.RUNES_DISENCHANT);
        yield return new WaitForSeconds(0.15f);
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.RUNES_DISENCHANT);
        yield return new WaitForSeconds(0.1f);
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.RUNES_DISENCHANT);
    }

    void Despawn()
    {
        gameObject.SetActive(false);
        m_isInScreen = false;
    }

    public void OnClick()
    {
        // Blocks repeat clicks while the click routine runs, so the mission is told about a bird
        // only once.
        if(m_clicked)
            return;

        StartCoroutine(OnClickRoutine());
    }

    IEnumerator OnClickRoutine()
    {
        m_clicked = true;
        m_clickedParticle.Play();
        m_sprite.gameObject.SetActive(false);
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.FAIRY_PICKUP);

        m_eventMission.OnClickBird(m_sprite.transform.position);

        while(m_clickedParticle.IsAlive())
            yield return null;

        Despawn();
    }

    void Update()
    {
        if(!m_sprite.gameObject.activeSelf)
            return;

        // The phase advances at a random rate each frame, between 30 and 100 degrees per second
        // with the default values.
        m_sinAngle += Time.deltaTime * Random.Range(m_minVerticalIntensity, m_maxVerticalIntersity);
        if(m_sinAngle > 360f)
            m_sinAngle -= 360f;

        // Convert angle to radian
        float angle = Mathf.Deg2Rad * m_sinAngle;
        m_dir.y = Mathf.Sin(angle);

        // Normalising means the horizontal speed drops as the wave swings up or down; for example,
        // a direction of (1, 1) becomes about (0.71, 0.71).
        transform.position += (m_dir.normalized * m_speed * Time.deltaTime);

        // Until the bird has entered, the left-bound check would turn it around on its first
        // frame, so both bound checks wait for entry.
        if(!m_entered)
        {
            if(transform.position.x > m_minBoundPos.x)
                m_entered = true;
        }
        else
        {
            if(transform.position.x > m_maxBoundPos.x)
            {
                Direction = -1;
            }
            else if(transform.position.x < m_minBoundPos.x)
            {
                Direction = 1;
            }
        }
    }
}
