/*
 * Drives the girl's Spine skeleton: it swaps the staff attachment, plays the blessing particle and
 * runs the charge attack. PlayChargeAttack starts a coroutine unless one is already running. The
 * coroutine plays "charge" on track 1, waits for it to finish and clears that track. It then deals
 * CreatureManager's total charge damage to the current monster, unless the monster is missing or
 * invulnerable. Any damage beyond the monster's health is handed to MonsterManager.
 */
using System.Collections;
using Spine;
using Spine.Unity;
using UnityEngine;

public class Player : MonoBehaviour
{
    public SkeletonAnimation m_skeletonAnimation;
    public Transform m_wandShineTransform;
    public ParticleSystem m_obtainBlessingParticle;

    public Callback m_onPlayerIdle;
    public Callback m_onPlayerWalk;

    public bool IsPerformingChargeAttack { get; private set; }

    public void EquipWandSprite(Staff staff)
    {
        m_skeletonAnimation.Skeleton.SetAttachment("staff", staff.m_data.StaffSpineName);
    }

    public void PlayObtainBlessingEffect()
    {
        m_obtainBlessingParticle.Play();
    }

    public void PlayChargeAttack()
    {
        // This guard keeps a second tap from stacking another charge while one plays.
        if (IsPerformingChargeAttack)
        {
            return;
        }

        StartCoroutine(ChargeAttackRoutine());
    }

    // the charge hits the current monster when the animation ends; what exceeds its health splashes on (MonsterManager)
    private IEnumerator ChargeAttackRoutine()
    {
        IsPerformingChargeAttack = true;

        // Track 1 is used, so animations on other tracks keep running underneath.
        TrackEntry track = m_skeletonAnimation.AnimationState.SetAnimation(1, "charge", false);
        while (!track.IsComplete)
        {
            yield return null;
        }

        m_skeletonAnimation.AnimationState.SetEmptyAnimation(1, 0f);

        Enemy monster = ManagerBase<MonsterManager>.Instance.CurrentMonster;
        if (monster != null && !monster.m_isInvulnerable)
        {
            BigNumber damage = ManagerBase<CreatureManager>.Instance.m_totalChargeDamage;
            if (damage > monster.m_currHp)
            {
                // With 500 damage against 320 health, 180 is stored as surplus. Nothing is stored
                // when damage does not exceed health.
                ManagerBase<MonsterManager>.Instance.m_accessChargeAtkDamage = damage - monster.m_currHp;
            }

            ManagerBase<TextManager>.Instance.SpawnChargeAtkAnimateTextDamage(monster.m_monsterDamageTextPivot.position, damage, 1f);
            monster.DamageEnemy(damage);
        }

        // The flag is cleared even when no monster was hit, so the next charge can start.
        IsPerformingChargeAttack = false;
    }
}
