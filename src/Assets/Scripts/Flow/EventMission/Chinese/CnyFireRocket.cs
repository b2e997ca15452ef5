/*
 * Flies a clickable rocket around a looping path and bursts it into fireworks when tapped. Init
 * builds four waypoints around m_startY and hides the object. Play resets the state, places the
 * rocket off-screen and picks the first waypoint. Each frame Update steers m_targetDir toward the
 * waypoint and moves along its up vector. OnClick hides the sprite, reports the click to the event
 * mission, may play fireworks, and despawns when they end.
 */
using System.Collections;
using UnityEngine;

public class CnyFireRocket : MonoBehaviour, IFlyingBonusHandler
{
    public float m_speed = 1f, m_rotSpeed = 1f, m_startY = 2f;
    public bool m_isInScreen = false;
    public GameObject m_spriteObjGO;
    public Transform m_targetDir;
    private EvtCnyCollectPackets m_eventMission;
    private bool m_clicked;
    private Vector3[] m_goalPointPosList;
    private int m_pathIndex;
    private Vector3 m_goalPosition;
    private Vector3 m_eulerRotCache;

    public void Init(EvtCnyCollectPackets evtMission)
    {
        m_eventMission = evtMission;
        gameObject.SetActive(false);

        float waveness = 0.5f;
        // The waypoints form a loop: near the left edge, the centre raised by waveness, near the
        // right edge, then the centre lowered.
        m_goalPointPosList = new Vector3[4];
        m_goalPointPosList[0] = new Vector3(MainCameraSystem.MainCamMinPoint.x + 0.5f, m_startY);
        m_goalPointPosList[1] = new Vector3(0f, m_startY + waveness);
        m_goalPointPosList[2] = new Vector3(MainCameraSystem.MainCamMaxPoint.x - 0.5f, m_startY);
        m_goalPointPosList[3] = new Vector3(0f, m_startY - waveness);
    }

    public void Play()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CNY_ROCKET_FLY, 0);
        m_eulerRotCache = Vector3.zero;
        gameObject.SetActive(true);
        m_spriteObjGO.SetActive(true);
        m_pathIndex = 0;
        GetNewGoal();

        m_isInScreen = true;
        m_clicked = false;
        // The rocket starts one unit left of the view, so waypoint 0 pulls it onto the screen.
        transform.SetPositionXY(MainCameraSystem.MainCamMinPoint.x - 1f, m_startY);
    }

    private void Despawn()
    {
        gameObject.SetActive(false);
        m_isInScreen = false;
    }

    public void OnClick()
    {
        // The flag resets only in Play, so repeat taps on one flight are ignored.
        if (m_clicked)
        {
            return;
        }

        StartCoroutine(OnClickRoutine());
    }

    private IEnumerator OnClickRoutine()
    {
        m_clicked = true;
        m_spriteObjGO.SetActive(false);

        Coroutine fireworks = null;
        // When fireworks are skipped, Despawn runs right after the mission is notified.
        if (m_eventMission.m_spawnFireRocketCount < 5)
        {
            fireworks = StartCoroutine(PlayFireworksRoutine());
        }

        m_eventMission.OnClickFireRocket(m_spriteObjGO.transform.position);
        if (fireworks != null)
        {
            yield return fireworks;
        }
        Despawn();
        yield return null;
    }

    private IEnumerator PlayFireworksRoutine()
    {
        // Each rocket level above 1 adds one burst: level 1 gives 3, level 3 gives 5, spaced 0.15
        // seconds apart.
        int count = 3 + ((int)m_eventMission.m_fireRocketLvl - 1);
        for (int i = 0; i < count; i++)
        {
            Vector3 pos = m_spriteObjGO.transform.position;
            float randAngle = Random.Range(0f, 360f) * Mathf.Deg2Rad;
            float randDist = Random.Range(0.3f, 0.5f);
            pos.x += Mathf.Cos(randAngle) + randDist;
            pos.y += Mathf.Sin(randAngle) + randDist;

            CnyFireworkParticle firework = m_eventMission.SpawnFireworkParticle();
            firework.transform.position = pos;
            firework.Play();
            yield return new WaitForSeconds(0.15f);
        }
    }

    private void GetNewGoal()
    {
        m_goalPosition = transform.position;

        m_goalPosition.x = m_goalPointPosList[m_pathIndex].x;
        m_goalPosition.y = m_goalPointPosList[m_pathIndex].y;
        m_pathIndex++;

        // After index 3 the index wraps to 0, so the path repeats.
        if (m_pathIndex > m_goalPointPosList.Length - 1)
        {
            m_pathIndex = 0;
        }
    }

    private void Update()
    {
        // A clicked rocket stops moving while its fireworks play.
        if (!m_spriteObjGO.activeSelf)
        {
            return;
        }

        var deltaVector = (Vector2)(m_goalPosition - m_targetDir.transform.position);
        var angle = Vector3.Angle(m_targetDir.up, deltaVector);
        // Vector3.Angle is unsigned, so the sign of the cross product's z sets which way to turn
        // toward the goal.
        if (Vector3.Cross(m_targetDir.up, deltaVector).z > 0)
        {
            angle = -angle;
        }

        // The z rotation accumulates in m_eulerRotCache and is shared with the sprite. It turns
        // faster when the angle error is larger.
        m_eulerRotCache.z += -angle * m_rotSpeed * Time.deltaTime;
        m_targetDir.eulerAngles = m_eulerRotCache;

        Vector2 deltaPosCache = m_targetDir.up * m_speed;
        m_spriteObjGO.transform.eulerAngles = m_eulerRotCache;
        transform.Translate(deltaPosCache * Time.deltaTime);

        // A waypoint counts as reached within one unit, since the squared length is under 1.
        if (deltaVector.sqrMagnitude < 1f)
        {
            GetNewGoal();
        }
    }
}
