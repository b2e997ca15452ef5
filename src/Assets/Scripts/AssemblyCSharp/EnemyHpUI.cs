/*
 * Enemy health bar that forwards ratios to a progress bar and switches its colour between two
 * enemy types. It plays a particle effect at the bar's clipped edge each time the bar reports
 * progress. Init must run once before use, since it subscribes to the bar's callback.
 */
using UnityEngine;

public class EnemyHpUI : MonoBehaviour {
    public enum TYPE
    {
        Umbra,
        Lumi
    }
    public Color m_umbraHpColor;
    public Color m_lumiLanternHpColor;
    public TYPE m_type;
    public tk2dBarProgressUI m_healthBar;
    public tk2dTextMesh m_healthTxt;
    public ParticleSystem m_particle;

    public void Init()
    {
        m_healthBar.m_onUpdateProgress += PlayParticle;
        m_particle.Stop();
    }

    void PlayParticle()
    {
        // Moves the particles 0.03 left of the clipped edge and one unit lower on z before
        // playing.
        Vector3 pos = m_healthBar.GetClipEdgePos;
        pos.x -= 0.03f;
        pos.z -= 1;
        m_particle.transform.position = pos;
        m_particle.Play();
    }
    public void SetRatio(float ratio)
    {
        m_healthBar.UpdateProgress(ratio);
    }
    public void Hide(bool flag)
    {
        if(flag)
        {
            gameObject.SetActive(false);
        }else
        {
            gameObject.SetActive(true);
        }
        
    }
    
    public void SetType(TYPE type)
    {
        // The colour changes only on an actual type change, so the serialized m_type must match
        // the bar's starting colour.
        if (m_type != type)
        {
            m_type = type;
            if (type == TYPE.Umbra)
            {
                m_healthBar.m_clippedSprite.color = m_umbraHpColor;
            }
            else if (type == TYPE.Lumi)
            {
                m_healthBar.m_clippedSprite.color = m_lumiLanternHpColor;
            }
        }
    }
}
