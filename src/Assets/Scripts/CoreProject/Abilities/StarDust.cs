/*
 * Init drops the star from a spawn point along Y with an accelerating ease. Land then spawns coin
 * particles worth the stored amount toward the currency icon and hides the star once its explosion
 * finishes. Deinit cancels both the fall and the hide and hides the star at once.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

// one falling star of the massive gold perk: it bursts into stardust when it lands
public class StarDust : MonoBehaviour
{
    public ParticleSystem m_trailParticle;
    public ParticleSystem m_explosionParticle;
    public float m_fallDistance = 6f;
    public int m_coinCount = 3;

    private BigNumber m_amount;

    public void Init(Vector3 spawnLocation, BigNumber amount, float duration)
    {
        m_amount = amount;
        gameObject.SetActive(true);
        transform.position = spawnLocation;
        m_trailParticle.Play();

        // Killing earlier tweens lets a reused star be launched again mid-fall without two moves
        // competing.
        transform.DOKill();
        // Example: a spawn at y = 4 with the default fall distance of 6 lands at y = -2.
        transform.DOMoveY(spawnLocation.y - m_fallDistance, duration).SetEase(Ease.InQuad).OnComplete(Land);
    }

    private void Land()
    {
        m_trailParticle.Stop();
        m_explosionParticle.Play();
        ManagerBase<CurrencyManager>.Instance.CreateCoinParticles(m_amount, m_coinCount, transform.position, ManagerBase<StageManagerUI>.Instance.m_currencyUI.m_currencyIcon);
        StartCoroutine(HideRoutine());
    }

    private IEnumerator HideRoutine()
    {
        while (m_explosionParticle.IsAlive())
        {
            yield return null;
        }

        gameObject.SetActive(false);
    }

    public void Deinit()
    {
        StopAllCoroutines();
        transform.DOKill();
        m_trailParticle.Stop();
        gameObject.SetActive(false);
    }
}
