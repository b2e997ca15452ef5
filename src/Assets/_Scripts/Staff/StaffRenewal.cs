/*
 * Performs an automatic tap attack each time a level-scaled interval elapses. Activate sets the
 * interval and starts a coroutine that accumulates frame time. Upgrade changes only the interval
 * field, which the running coroutine reads each frame, so the new interval applies at once.
 */
using UnityEngine;
using System.Collections;

public class StaffRenewal : StaffAbility 
{
    public float m_baseTimer;
    public float m_autoTapTimerReducePerLvl;

    private Coroutine m_onUpdateTimeRoutine;

    private float m_totalTimer;

    public override void Activate()
    {
        // The interval shrinks with level: with a base of 5 s and 0.3 s per level, level 5 gives
        // 3.5 s.
        m_totalTimer = m_baseTimer - (m_autoTapTimerReducePerLvl * (int)m_staff.m_level);
        m_onUpdateTimeRoutine = StartCoroutine(OnUpdateRoutine());
    }

    public override void Deactivate()
    {
        StopCoroutine(m_onUpdateTimeRoutine);
    }

    public override void Upgrade()
    {
        m_totalTimer = m_baseTimer - (m_autoTapTimerReducePerLvl * (int)m_staff.m_level);
    }

    private IEnumerator OnUpdateRoutine()
    {
        float timer = 0f;

        while (true)
        {
            timer += Time.deltaTime;

            if (timer > m_totalTimer)
            {
                // Resetting to zero drops any overshoot, so each period runs past the interval by
                // up to one frame.
                timer = 0f;
                ManagerBase<CreatureManager>.Instance.TapAttack();
            }

            yield return null;
        }
    }

    protected override string GetDescription()
    {
        m_totalTimer = m_baseTimer - (m_autoTapTimerReducePerLvl * (int)m_staff.m_level);
        return string.Format(m_staff.m_data.Description, m_totalTimer);
    }

    protected override string GetNextDescription()
    {
        int nextLvl = (int)m_staff.m_level + 1;

        if (nextLvl > 10)
        {
            return "-";
        }

        float nextTimer = m_baseTimer - (m_autoTapTimerReducePerLvl * nextLvl);
        return string.Format(m_staff.m_data.Description, nextTimer);
    }
}
