using UnityEngine;

public class Enemy : MonoBehaviour
{
    public BigNumber m_currHp;
    public BigNumber m_maxHp;
    public BigNumber m_currGold;
    public bool m_isInvulnerable;
    public MONSTER_TYPE m_monsterType;
    public Transform m_monsterDamageTextPivot;

    /// <summary>
    /// Check if this enemy is a mini boss or boss.
    /// </summary>
    public bool IsBoss
    {
        get
        {
            return m_monsterType == MONSTER_TYPE.MiniBoss || m_monsterType == MONSTER_TYPE.Boss;
        }
    }

    /// <summary>
    /// Initialize this enemy
    /// </summary>
    public void Init()
    {
        InitCustomData();
    }

    /// <summary>
    /// Resets the health.
    /// </summary>
    public void ResetHealth()
    {
        this.m_currHp = this.m_maxHp;
    }

    /// <summary>
    /// Sets the properties of this monster.
    /// </summary>
    /// <param name="health">The monster's total health.</param>
    /// <param name="gold">The amount of gold dropped.</param>
    /// <param name="type">The type of monster.</param>
    public virtual void SetStats(BigNumber health, BigNumber gold, MONSTER_TYPE type)
    {
        m_isInvulnerable = true;
        m_monsterType = type;
        m_currHp = health;
        m_maxHp = health;
        m_currGold = gold;
    }

    /// <summary>
    /// Destroy this monster.
    /// </summary>
    public void Suicide()
    {
        if (m_isInvulnerable)
            return;

        DamageEnemy(m_currHp);
    }

    /// <summary>
    /// Virtual method to use for post initialization data value assignment.
    /// </summary>
    protected virtual void InitCustomData()
    {
    }

    /// <summary>
    /// Deducts the monster's remaining health points.
    /// </summary>
    public virtual void DamageEnemy(BigNumber damage)
    {
    }

    /// <summary>
    /// Recalculate reward amount.
    /// </summary>
    public virtual void RecalculateGold()
    {
    }
}
