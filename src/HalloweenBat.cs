/*
 * A clickable bat zigzags inside a box that spans the camera's minimum to maximum x and y from 2.7
 * to 3.7, moving at m_speed on each axis independently. Awake computes that box and hides the
 * object. Play starts a looping fly sound and a yoyo glow tween and puts the bat back at the left
 * edge. OnClick, guarded by m_clicked, plays a particle and reports the position to the Halloween
 * pumpkin mission when one is found. Despawn then kills the tween and returns the audio once the
 * particle ends.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class HalloweenBat : MonoBehaviour, IFlyingBonusHandler
{
    public enum HORIZONTAL_STATE
    {
        Left,
        Right,
        TOTAL,
    }

    public enum VERTICAL_STATE
    {
        Up,
        Down,
        TOTAL,
    }

    public bool m_isInScreen;
    public GameObject m_spriteObjGO;
    public ParticleSystem m_clickParticle;
    public tk2dSprite m_internalGlowSprite;

    [Header("Animation Settings")]
    public float m_speed = 1f;
    public float m_glowTime = 1f;

    LoopAudioSource m_loopAudioSource;

    Vector3 m_startPos;
    Vector3 m_endPos;

    HORIZONTAL_STATE m_currHorizontalState;
    VERTICAL_STATE m_currVerticalState;

    Tween m_glowTween;

    bool m_clicked;

    void Awake()
    {
        m_startPos = MainCameraSystem.MainCamMinPoint;
        m_startPos.y = 2.7f;
        m_endPos = MainCameraSystem.MainCamMaxPoint;
        m_endPos.y = 3.7f;

        // The bat starts half a unit left of the box at y 3, between the two vertical bounds; Play
        // repeats this placement for each flight.
        transform.SetPositionXY(m_startPos.x - .5f, 3f);
        m_currHorizontalState = HORIZONTAL_STATE.Right;
        // Random.Range with int arguments excludes the maximum, so this picks Up or Down and never
        // TOTAL.
        m_currVerticalState = (VERTICAL_STATE)Random.Range(0, 2);

        gameObject.SetActive(false);
    }

    public void Play()
    {
        // trigger sound
        m_loopAudioSource = AudioManager.Instance.PlayLoopSFX(AudioDefination.CAM_BIRD_FLY, 0, true);

        gameObject.SetActive(true);
        m_spriteObjGO.SetActive(true);
        transform.SetPositionXY(m_startPos.x - .5f, 3f);

        m_isInScreen = true;
        m_clicked = false;
        m_internalGlowSprite.SetAlpha(0);
        // Fades the glow alpha from 0 to 1 over m_glowTime and back again, looping without end
        // because of the -1 count, until Despawn kills the tween.
        m_glowTween = DOTween.ToAlpha(() => m_internalGlowSprite.color,
                                      x => m_internalGlowSprite.color = x,
                                      1f,
                                      m_glowTime)
                             .SetLoops(-1, LoopType.Yoyo)
                             .SetEase(Ease.OutSine);
    }

    void Despawn()
    {
        gameObject.SetActive(false);
        m_isInScreen = false;

        // Killing the tween stops it from writing the glow color after despawn, and nulling it
        // lets the next Play create a fresh one.
        if (m_glowTween != null)
        {
            m_glowTween.Kill();
            m_glowTween = null;
        }

        if (m_loopAudioSource != null)
        {
            AudioManager.Instance.ReturnAudioObject(m_loopAudioSource);
        }
    }

    void Update()
    {
        // The horizontal and vertical states advance separately each frame, so the bat moves
        // diagonally at about 1.41 × m_speed overall. Each axis reverses only once it passes its
        // own bound.
        if (m_currHorizontalState == HORIZONTAL_STATE.Right)
        {
            transform.position += Vector3.right * m_speed * Time.deltaTime;

            if (transform.position.x > m_endPos.x)
            {
                m_currHorizontalState = HORIZONTAL_STATE.Left;
            }
        }
        else if (m_currHorizontalState == HORIZONTAL_STATE.Left)
        {
            transform.position += Vector3.left * m_speed * Time.deltaTime;

            if (transform.position.x < m_startPos.x)
            {
                m_currHorizontalState = HORIZONTAL_STATE.Right;
            }
        }

        // Starting from y 3, the bat reaches 3.7 going up or 2.7 going down after 0.7 units, and
        // from then on it swings over the full 1-unit range.
        if (m_currVerticalState == VERTICAL_STATE.Up)
        {
            transform.position += Vector3.up * m_speed * Time.deltaTime;

            if (transform.position.y > m_endPos.y)
            {
                m_currVerticalState = VERTICAL_STATE.Down;
            }
        }
        else if (m_currVerticalState == VERTICAL_STATE.Down)
        {
            transform.position += Vector3.down * m_speed * Time.deltaTime;

            if (transform.position.y < m_startPos.y)
            {
                m_currVerticalState = VERTICAL_STATE.Up;
            }
        }
    }

    public void OnClick()
    {
        if (m_clicked)
        {
            return;
        }

        StartCoroutine(OnClickRoutine());
        AudioManager.Instance.PlaySFX(AudioDefination.PUMPKIN_TAP);
    }

    IEnumerator OnClickRoutine()
    {
        m_clicked = true;
        m_clickParticle.Play();
        m_clickParticle.transform.position = transform.position;
        m_spriteObjGO.SetActive(false);

        EventMission evtMission = null;

        // If no Halloween mission is registered, the click still plays its effects and despawns
        // but reports nothing.
        if (EventMissionManager.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtHalloweenCollectPumpkin,
                                       out evtMission))
        {
            var evt = evtMission as EvtHalloweenCollectPumpkin;
            evt.OnClickBat(m_spriteObjGO.transform.position);
        }

        // Despawn waits until the click particle reports that it is no longer alive.
        while (m_clickParticle.IsAlive())
        {
            yield return null;
        }

        Despawn();
    }
}
