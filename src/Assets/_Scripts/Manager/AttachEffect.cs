using UnityEngine;

// A pooled buff effect that AttachEffectManager hands out and a Lumi carries (AutoCreature.AttachEffect).
public class AttachEffect : MonoBehaviour
{
    public ParticleSystem m_particle;

    [HideInInspector]
    public bool m_isPool;

    [HideInInspector]
    public ATTACH_EFFECT m_type;

    public void Spawn()
    {
        m_isPool = false;
        gameObject.SetActive(true);
        m_particle.Play();
    }

    public void Despawn()
    {
        m_particle.Stop();
        gameObject.SetActive(false);
        m_isPool = true;
    }
}
