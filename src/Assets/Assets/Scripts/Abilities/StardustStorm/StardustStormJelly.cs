/*
 * Drops the jelly from y 12 onto a landing point, sprays half its coins one by one, then pays out
 * the rest in one burst and flies back up before hiding. Awake hides the object, and Init sets the
 * amount and starts the sequence. The coroutines share m_totalAmount and the coin counts.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class StardustStormJelly : MonoBehaviour
{
    [SerializeField]
    public StardustStormPowerUp m_powerUp;

    [SerializeField]
    public Transform m_landingPointTrans;

    [SerializeField]
    public Transform m_spriteTrans;

    [SerializeField]
    public ParticleSystem m_gushParticle;

    [SerializeField]
    public ParticleSystem m_explosionParticle;

    [SerializeField]
    public int m_maxCoinCount = 50;

    BigNumber m_totalAmount;

    int m_smallCoinCount;
    int m_bigCoinCount;

    BigNumber m_amountPerCoin;

    void Awake()
    {
        gameObject.SetActive(false);
    }

    public void Init(BigNumber totalAmount)
    {
        m_totalAmount = totalAmount;
        m_smallCoinCount = 0;
        m_bigCoinCount = 0;
        // Each coin's value is the total split across the coin cap; for example, 1000 over 50
        // coins gives 20 per coin.
        m_amountPerCoin = totalAmount / (BigNumber) m_maxCoinCount;

        transform.SetLocalPositionY(12f);

        Play();
    }

    void Play()
    {
        gameObject.SetActive(true);
        StartCoroutine(PlayAnimationRoutine());
    }

    IEnumerator DropSmallCoinsRoutine()
    {
        // Integer halving: with 51 coins, 25 drip out here and 26 go into the final burst.
        m_smallCoinCount = m_maxCoinCount / 2;
        
        m_gushParticle.Play();

        // This shake loops forever and only stops at the DOKill after the loop.
        m_spriteTrans.DOShakePosition(1f, new Vector3(0, -0.2f, 0), 20, 90f, false)
                    .SetLoops(-1, LoopType.Incremental);

        while(m_smallCoinCount > 0)
        {
            ManagerBase<CurrencyManager>.Instance.CreateStardustStormCoins(m_amountPerCoin, 1, transform.position + Vector3.down * 0.35f, ManagerBase<StageManagerUI>.Instance.m_currencyUI.m_currencyIcon);
            // At this interval, 25 coins take about 2.25 seconds.
            yield return new WaitForSeconds(0.09f);
            m_smallCoinCount -= 1;
        }

        m_spriteTrans.DOKill();
    }

    IEnumerator PlayAnimationRoutine()
    {
        transform.DOMoveY(m_landingPointTrans.position.y, 1f)
                    .SetEase(Ease.OutBack);

        transform.DOPunchScale(new Vector3(0f, -0.4f, 0f), 1f);

        yield return new WaitForSeconds(1f);

        yield return StartCoroutine(DropSmallCoinsRoutine());
        m_gushParticle.Stop();

        m_explosionParticle.transform.SetPositionXY(transform.position.x, m_powerUp.m_groundTrans.position.y);
        m_explosionParticle.Play();

        // Removes what the small coins already paid, so the burst hands over only the remainder.
        m_totalAmount -= (BigNumber) (m_maxCoinCount / 2) * m_amountPerCoin;
        m_bigCoinCount = m_maxCoinCount - m_maxCoinCount / 2;

        ManagerBase<CurrencyManager>.Instance.CreateStardustRainGoldParticles(m_totalAmount, m_bigCoinCount, transform.position, ManagerBase<StageManagerUI>.Instance.m_currencyUI.m_currencyIcon);

        transform.DOPunchScale(new Vector3(0f, -0.4f, 0f), 0.35f);
        transform.DOMoveY(12f, 0.4f)
                    .SetEase(Ease.InBack, 1f);
        
        // This gives the 0.4 second exit tween time to finish before the object is hidden.
        yield return new WaitForSeconds(1f);

        gameObject.SetActive(false);
    }
}
