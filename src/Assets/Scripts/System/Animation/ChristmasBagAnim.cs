/*
 * Plays a bag drop-and-open sequence: PlayInternal activates the object, shows the closed sprite
 * and starts a coroutine that drops the sprite from local y 7 to -3.45, shakes it, then shows the
 * open sprite, starts the particles and calls the callback stored by Play. DeactivateInternal
 * kills the sprite's transform tweens and stops the particles; turning the object off also stops
 * the coroutine, so the callback never fires if Deactivate comes first.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class ChristmasBagAnim : ChestAnimBase
{
    public tk2dSpriteData m_openSpriteData;
    public tk2dSpriteData m_closeSpriteData;
    public tk2dSprite m_chestSprite;
    public ParticleSystem m_chestParticle;
    public float m_chestFallDuration;
    public Ease m_chestFallEase = Ease.Linear;

    protected override void PlayInternal()
    {
        gameObject.SetActive(true);
        m_chestSprite.SetSprite(m_closeSpriteData.m_collection, m_closeSpriteData.SpriteName);
        StartCoroutine(AnimRoutine());
    }

    protected override void DeactivateInternal()
    {
        // Passing false kills the tweens without jumping them to their end values.
        m_chestSprite.transform.DOKill(false);
        m_chestParticle.Stop();

        gameObject.SetActive(false);
    }

    private IEnumerator AnimRoutine()
    {
        m_chestSprite.gameObject.SetActive(true);
        m_chestSprite.transform.SetLocalPositionY(7f);

        yield return new WaitForSeconds(0.1f);
        m_chestSprite.transform.DOLocalMoveY(-3.45f, m_chestFallDuration).SetEase(m_chestFallEase)
            .OnComplete(() => 
            {
                ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CHEST_FALL);
            });

        // Waiting the fall time plus 0.3 s lets the landing sound play before the shake starts.
        yield return new WaitForSeconds(m_chestFallDuration + 0.3f);

        m_chestSprite.transform.DOShakeRotation(0.5f, 40f, 200, 90f);
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CHEST_SHAKE);

        yield return new WaitForSeconds(0.6f);
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_VENDORITEMS);

        m_chestSprite.SetSprite(m_openSpriteData.m_collection, m_openSpriteData.SpriteName);
        m_chestParticle.Play();
        if (m_onCompleteAnimation != null)
        {
            m_onCompleteAnimation();
        }
    }
}
