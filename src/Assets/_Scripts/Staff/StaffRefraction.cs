/*
 * Counts monster deaths reported by the monster manager and, once enough have piled up, makes the
 * current monster kill itself. OnKillMonster only increments the count. A coroutine started in
 * Activate checks the count every frame and acts only during the battle state, and only against a
 * normal or golden monster that is not invulnerable. The trigger can therefore wait over several
 * frames until these conditions hold.
 */
using UnityEngine;
using System.Collections;

public class StaffRefraction : StaffAbility 
{
    public int m_baseKillMonsterNeeded;
    public int m_killMonsterNeededPerLvl;

    private Coroutine m_updateKillRoutine;

    private int m_totalKillNeeded;
    private int m_totalKilled;

    public override void Activate()
    {
        // The requirement drops with level: with a base of 10 and 1 per level, level 3 needs 7
        // deaths.
        m_totalKillNeeded = m_baseKillMonsterNeeded - (m_killMonsterNeededPerLvl * (int)m_staff.m_level);
        m_totalKilled = 0;
        ManagerBase<MonsterManager>.Instance.m_onMonsterDied += OnKillMonster;

        m_updateKillRoutine = StartCoroutine(UpdateOnKill());
    }

    public override void Deactivate()
    {
        StopCoroutine(m_updateKillRoutine);
        ManagerBase<MonsterManager>.Instance.m_onMonsterDied -= OnKillMonster;
    }

    public override void Upgrade()
    {
        m_totalKillNeeded = m_baseKillMonsterNeeded - (m_killMonsterNeededPerLvl * (int)m_staff.m_level);
    }

    private void OnKillMonster()
    {
        m_totalKilled++;
    }

    private IEnumerator UpdateOnKill()
    {
        while (true)
        {
            // Upgrade changes the requirement read here, so a lower requirement can trigger on the
            // very next frame.
            if (m_totalKilled >= m_totalKillNeeded)
            {
                if (ManagerBase<StageManager>.Instance.m_currState == StageManager.STATE.Battle)
                {
                    var currMonster = ManagerBase<MonsterManager>.Instance.CurrentMonster;

                    if (currMonster.m_monsterType == MONSTER_TYPE.Normal || 
                        currMonster.m_monsterType == MONSTER_TYPE.Golden)
                    {
                        if (!currMonster.m_isInvulnerable)
                        {
                            currMonster.Suicide();
                            // Reset to -1 rather than 0, so one more death event is needed before
                            // the count is back at zero. With 7 needed, the next trigger follows 8
                            // counted deaths.
                            m_totalKilled = -1;
                        }
                    }
                }
            }

            yield return null;
        }
    }

    protected override string GetDescription()
    {
        m_totalKillNeeded = m_baseKillMonsterNeeded - (m_killMonsterNeededPerLvl * (int)m_staff.m_level);
        return string.Format(m_staff.m_data.Description, m_totalKillNeeded);
    }

    protected override string GetNextDescription()
    {
        int nextLvl = (int)m_staff.m_level + 1;

        if (nextLvl > 10)
        {
            return "-";
        }

        int nextKillNeeded = m_baseKillMonsterNeeded - (m_killMonsterNeededPerLvl * nextLvl);
        return string.Format(m_staff.m_data.Description, nextKillNeeded);
    }
}
