using DG.Tweening;
using UnityEngine;

// A fairy's light (PlayerCreature) or a Lumi (AutoCreature): pooled by CreatureManager, flies at the current monster and hits it.
// A monster's dark ball knocks it out unless it dodges (CheckHitResult: true when it dodged).
public abstract class Creature : MonoBehaviour
{
    public float m_flyDuration = 0.3f;

    [HideInInspector]
    public bool m_isPool;

    [HideInInspector]
    public bool m_belongToPool;

    public abstract bool CheckHitResult();

    protected bool Dodge(CreatureSlot slot, Vector3 textPos)
    {
        if (Random.Range(0, 100) >= slot.m_finalDodgeChance)
        {
            return false;
        }

        ManagerBase<TextManager>.Instance.SpawnText(TEXT_TYPE.Dodge, textPos);
        ManagerBase<CreatureManager>.Instance.EventDodgeOccured();
        return true;
    }

    protected void FlyToMonster(TweenCallback onReach)
    {
        Enemy monster = ManagerBase<MonsterManager>.Instance.CurrentMonster;
        Vector3 target = monster != null ? monster.transform.position : transform.position;
        target.z = transform.position.z;

        transform.DOKill();
        transform.DOMove(target, m_flyDuration).OnComplete(onReach);
    }

    // returns whether the hit was critical
    protected bool HitMonster(CreatureSlot slot, Enemy monster)
    {
        BigNumber damage = slot.m_finalDamage;
        bool isCritical = Random.Range(0, 100) < slot.m_finalCriticalChance;
        if (isCritical)
        {
            damage = damage * slot.FinalCriticalDamageMultiplier + slot.m_finalCriticalExtraDamage;
        }

        if (monster.IsBoss)
        {
            damage *= 1f + slot.m_finalDamageVsBoss / 100f;
        }

        damage *= 1f + ManagerBase<GlobalStatsManager>.Instance.m_monsterReceiveExtraDmg / 100f;

        string damageText = CalculationSystem.ValueToString(damage);
        ManagerBase<TextManager>.Instance.SpawnText(ref damageText, isCritical ? TEXT_TYPE.Critical : TEXT_TYPE.Normal,
            monster.m_monsterDamageTextPivot.position);
        monster.DamageEnemy(damage);

        return isCritical;
    }
}
