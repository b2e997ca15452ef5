/*
 * One segment of the boss health display. It keeps its own current and maximum HP, clamps each
 * update into 0..max and draws the resulting ratio into a clipped progress bar. On the first
 * UpdateHp after Init it also sets up the clip of the damage sprite.
 */
using UnityEngine;

public class GuildBossHpBarUI : MonoBehaviour
{
    public tk2dBarProgressUI m_hpFillProgress;
    public tk2dClippedSprite m_hpDamageSprite;
    public ParticleSystem m_hitParticle;

    public int m_currHp;
    public int m_maxHp;

    /// <summary>
    /// A zero maximum is replaced by 1 in the field itself before dividing. Example: 30 of 120
    /// gives 0.25.
    /// </summary>
    public float Ratio
    {
        get
        {
            if (m_maxHp == 0)
            {
                m_maxHp = 1;
            }
            
            return (float)m_currHp / (float)m_maxHp;
        }
    }

    private bool m_initDamageSprite;
    
    public void Init(int maxHp)
    {
        m_maxHp = maxHp;
        m_currHp = m_maxHp;
        m_initDamageSprite = false;
        UpdateSprite();
    }

    public void UpdateHp(int currHp, bool playParticle = false)
    {
        m_currHp = currHp;
        
        if (m_currHp > m_maxHp)
        {
            m_currHp = m_maxHp;
        }

        if (m_currHp < 0)
        {
            m_currHp = 0;
        }

        if (playParticle)
        {
            // The hit particle is placed at the point GetClipEdgePos reports on the fill bar, then
            // one particle is emitted.
            m_hitParticle.transform.SetPositionXY(m_hpFillProgress.GetClipEdgePos.x, m_hpFillProgress.GetClipEdgePos.y);
            m_hitParticle.Emit(1);
        }
        UpdateSprite();
        UpdateDamageSprite();
    }

    private void UpdateDamageSprite()
    {
        // Only the first call after Init sets this clip: x is 1 and y is the fill sprite's current
        // top-right clip. Later updates leave it unchanged until Init resets the flag.
        if (!m_initDamageSprite)
        {
            m_hpDamageSprite.clipTopRight = new Vector2(1f, m_hpFillProgress.m_clippedSprite.clipTopRight.y);
            m_initDamageSprite = true;
        }
    }

    private void UpdateSprite()
    {
        m_hpFillProgress.UpdateProgress(Ratio);
    }
}
