/*
 * Moves a fairy's light to the current monster and hits it. SetData gives it a slot and fairy
 * before Play; on arrival it deals the slot's damage, reports tap and critical events, then
 * returns to CreatureManager's pool.
 */
using DG.Tweening;
using UnityEngine;

// The light a fairy shoots at the monster on a tap (CreatureManager.CreatureAttack).
public class PlayerCreature : Creature
{
    private PlayerCreatureSlot m_slot;
    private PlayerFairy m_fairy;

    public void SetData(PlayerCreatureSlot slot, PlayerFairy fairy)
    {
        m_slot = slot;
        m_fairy = fairy;
    }

    /// <summary>
    /// Changes the fairy but keeps the slot; the fairy's position is where the dodge text appears.
    /// </summary>
    public void SetFairy(PlayerFairy fairy)
    {
        m_fairy = fairy;
    }

    public void Play()
    {
        FlyToMonster(OnReachMonster);
    }

    // the fairy is caught in a dark ball: her light still flies if she dodges
    public override bool CheckHitResult()
    {
        if (Dodge(m_slot, m_fairy.transform.position))
        {
            // Play starts a new flight from where the light is now; FlyToMonster kills the old
            // tween first.
            Play();
            return true;
        }

        // The tween is killed before pooling so its OnComplete can't later hit the monster from a
        // pooled object.
        transform.DOKill();
        ManagerBase<CreatureManager>.Instance.ReturnCreatureObject(this);
        return false;
    }

    private void OnReachMonster()
    {
        Enemy monster = ManagerBase<MonsterManager>.Instance.CurrentMonster;
        // With no monster, or an invulnerable one, no damage or events happen, but the light is
        // still pooled.
        if (monster != null && !monster.m_isInvulnerable)
        {
            CreatureManager creatureManager = ManagerBase<CreatureManager>.Instance;
            // HitMonster returns true on a critical hit, which also adds 1 to the all-time
            // criticals statistic.
            if (HitMonster(m_slot, monster))
            {
                creatureManager.EventTapCriticalDmgDealt();
                ManagerBase<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedCriticals, 1);
            }

            creatureManager.EventTapDmgDealt();
        }

        ManagerBase<CreatureManager>.Instance.ReturnCreatureObject(this);
    }
}
