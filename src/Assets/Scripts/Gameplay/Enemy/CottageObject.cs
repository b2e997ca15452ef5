/*
 * Enemy subclass that hides its game object on Disable, and on Activate shows it again and plays
 * its smoke particle.
 */
using UnityEngine;

public class CottageObject : Enemy
{
    public ParticleSystem m_smokeParticle;

    /// <summary>
    /// Empty override, so Enemy.Init adds no extra setup for this type.
    /// </summary>
    protected override void InitCustomData()
    {
    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }

    public void Activate()
    {
        gameObject.SetActive(true);
        Vector3 pos = ManagerBase<MonsterManager>.Instance.m_spawnOutsidePoint.position;
        m_smokeParticle.Play();
    }
}
