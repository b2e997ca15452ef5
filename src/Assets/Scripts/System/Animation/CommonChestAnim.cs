/*
 * Plays a generic chest drop-and-open sequence that is configured from the inspector. PlayInternal
 * shows the closed sprite and starts a coroutine that drops the chest from local y 7 to
 * m_yPosLocation, shakes it, then swaps in the open sprite, shows a pulsing glow, plays particles
 * and calls the stored callback. DeactivateInternal kills the tweens on the chest transform and
 * the glow sprite, stops the particles and hides the object, which also ends the coroutine.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class CommonChestAnim : ChestAnimBase
{
    public tk2dSpriteData m_openSpriteData;
    public tk2dSpriteData m_closeSpriteData;
    public tk2dSprite m_chestSprite;
    public tk2dSprite m_chestGlowSprite;
    public ParticleSystem m_chestParticle;

    public float m_chestFallDuration;
    /// <summary>
    /// Local y at which the falling chest comes to rest.
    /// </summary>
    public float m_yPosLocation = -3.45f;
    public Ease m_chestFallEase = Ease.Linear;

    protected override void PlayInternal()
    {
        gameObject.SetActive(true);
        m_chestSprite.SetSprite(m_closeSpriteData.m_collection, m_closeSpriteData.SpriteName);
        StartCoroutine(AnimRoutine());
    }

    protected override void DeactivateInternal()
    {
        m_chestSprite.transform.DOKill(false);
        m_chestGlowSprite.DOKill(false);
        m_chestParticle.Stop();

        gameObject.SetActive(false);
    }

    private IEnumerator AnimRoutine()
    {
        m_chestSprite.gameObject.SetActive(true);
        // The glow is hidden until the chest opens, and its alpha is reset to 1 so that a fade
        // left over from an earlier play does not carry over.
        m_chestGlowSprite.gameObject.SetActive(false);
        m_chestSprite.transform.SetLocalPositionY(7f);
        m_chestGlowSprite.SetAlpha(1f);

        yield return new WaitForSeconds(0.1f);
        m_chestSprite.transform.DOLocalMoveY(m_yPosLocation, m_chestFallDuration).SetEase(m_chestFallEase)
            .OnComplete(() => 
            {
                ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CHEST_FALL);
            });

        yield return new WaitForSeconds(m_chestFallDuration + 0.3f);

        m_chestSprite.transform.DOShakeRotation(0.5f, 40f, 200, 90f);
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CHEST_SHAKE);

        yield return new WaitForSeconds(0.6f);
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_VENDORITEMS);

        m_chestSprite.SetSprite(m_openSpriteData.m_collection, m_openSpriteData.SpriteName);
        m_chestGlowSprite.gameObject.SetActive(true);
        // A loop count of -1 repeats the yoyo fade endlessly, so the glow keeps pulsing until its
        // tween is killed.
        m_chestGlowSprite.DoTweenFade(0.6f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);
        m_chestParticle.Play();
        if (m_onCompleteAnimation != null)
        {
            m_onCompleteAnimation();
        }
    }
}
