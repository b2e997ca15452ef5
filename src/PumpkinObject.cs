/*
 * Finds the Halloween pumpkin mission once in Start. On Play, the pumpkin spins while m_explosion
 * flies to the Halloween button. When the callback fires, it plays a sound, calls OnReceivePumpkin
 * on the button, asks the mission to check the collected count and hides itself.
 */
using System.Collections;
using UnityEngine;

public class PumpkinObject : MonoBehaviour
{
    public ExplosionParticle m_explosion;

    EvtHalloweenCollectPumpkin m_eventMission;

    /// <summary>
    /// Start runs once per object lifetime, so the mission lookup is not repeated on later Plays.
    /// </summary>
    void Start()
    {
        EventMission evtMission;
        if (EventMissionManager.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtHalloweenCollectPumpkin,
                                       out evtMission))
        {
            m_eventMission = evtMission as EvtHalloweenCollectPumpkin;
        }
    }

    public void Play()
    {
        gameObject.SetActive(true);
        m_explosion.SetCallbackOnParticleReached(OnParticleTargetReach);
        m_explosion.SetTarget(StageManagerUI.Instance.m_halloweenButtonUI.transform);
        m_explosion.SetExplosion();

        StartCoroutine(RotateRoutine());
    }

    void OnParticleTargetReach(ExplosionParticle particle)
    {
        AudioManager.Instance.PlaySFX(AudioDefination.EASTER_EGG_OBTAIN);
        StageManagerUI.Instance.m_halloweenButtonUI.OnReceivePumpkin();
        // Runs after OnReceivePumpkin, so the button is updated before the mission checks the
        // count.
        m_eventMission.CheckCollectedEnoughPumpkin();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Spins 250 degrees per second about z, one turn every 1.44 s. The loop ends only when the
    /// object is deactivated in OnParticleTargetReach.
    /// </summary>
    IEnumerator RotateRoutine()
    {
        while (true)
        {
            transform.eulerAngles += Vector3.forward * 250f * Time.deltaTime;

            yield return null;
        }
    }
}
