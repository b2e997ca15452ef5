/*
 * Drives the guild boss's Spine animation and gives targets for rays. Alpha writes through to the
 * skeleton, BossRandomHitPos picks a uniform point inside the hit box's world bounds, and a
 * critical hurt plays a one-shot hurt with a shake.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class BattleGuildBoss : MonoBehaviour
{
    public enum ANIMATION_STATE
    {
        Idle,
        Hurt,
    }

    public SkeletonAnimation m_skeleton;
    public BoxCollider m_hitArea;

    private float m_alpha = 1f;

    public float Alpha
    {
        get { return m_alpha; }
        set
        {
            m_alpha = value;
            m_skeleton.Skeleton.A = m_alpha;
        }
    }

    // a point on the boss where a ray lands, in front of it
    public Vector3 BossRandomHitPos
    {
        get
        {
            Bounds bounds = m_hitArea.bounds;
            return new Vector3(Random.Range(bounds.min.x, bounds.max.x), Random.Range(bounds.min.y, bounds.max.y), transform.position.z - 1f);
        }
    }

    public void SetAnimation(ANIMATION_STATE state, bool loop)
    {
        if (state == ANIMATION_STATE.Hurt)
        {
            m_skeleton.AnimationState.SetAnimation(0, "hurt", loop);
            // A one-shot hurt queues looping idle after it on track 0, so the boss returns to idle
            // afterwards.
            if (!loop)
            {
                m_skeleton.AnimationState.AddAnimation(0, "idle", true, 0f);
            }
        }
        else
        {
            m_skeleton.AnimationState.SetAnimation(0, "idle", loop);
        }
    }

    // a health bar emptied
    public void PlayBossCriticalHurt()
    {
        SetAnimation(ANIMATION_STATE.Hurt, false);
        // Shakes for 0.5 s with strength 0.2 and 40 vibrations.
        transform.DOShakePosition(0.5f, 0.2f, 40, 360, false);
    }
}
