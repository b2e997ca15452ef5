/*
 * Plays a lidded box opening. The coroutine first resets the lid position, lid rotation and glow
 * alpha, because an earlier run leaves the lid far up and the glow fully visible. It then drops
 * the whole box from local y 7 to -4.45 over a fixed 0.5 s. After 0.8 s it fades the glow in while
 * it shakes and raises the lid over 1.5 s. It then starts the sprout particles, throws the lid
 * upward and calls the stored callback.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EvmevanDayBoxAnim : ChestAnimBase
{
    [Header("Chest")]
    public GameObject m_chestGO;
    public tk2dSprite m_chestLidSprite;
    public tk2dSprite m_chestBodySprite;
    public tk2dSprite m_chestGlowSprite;
    public ParticleSystem m_sproutParticle;
    public Ease m_chestFallEase = Ease.Linear;

    protected override void PlayInternal()
    {
        gameObject.SetActive(true);
        StartCoroutine(AnimRoutine());
    }

    protected override void DeactivateInternal()
    {
        m_chestGO.transform.DOKill(false);
        m_chestLidSprite.DOKill(false);
        m_chestGlowSprite.DOKill(false);

        gameObject.SetActive(false);
    }

    private IEnumerator AnimRoutine()
    {
        m_chestGO.SetActive(true);
        m_chestLidSprite.transform.SetLocalPositionY(0.9f);
        m_chestLidSprite.transform.eulerAngles = Vector3.zero;
        m_chestGlowSprite.SetAlpha(0f);
        m_chestGO.transform.SetLocalPositionY(7f);

        float chestFallDuration = 0.5f;
        // The fall time is fixed at 0.5 s here and is not set from the inspector.
        m_chestGO.transform.DOLocalMoveY(-4.45f, chestFallDuration).SetEase(m_chestFallEase)
            .OnComplete(() =>
            {
                ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CHEST_FALL);
            });

        yield return new WaitForSeconds(chestFallDuration + 0.3f);

        float lidAnimDuration = 1.5f;
        // Fades the glow colour's alpha from 0, set above, to 1 over the same 1.5 s as the lid
        // shake.
        DOTween.ToAlpha(() => m_chestGlowSprite.color, x => m_chestGlowSprite.color = x, 1f, lidAnimDuration);
        m_chestLidSprite.transform.DOShakeRotation(lidAnimDuration, 20f, 40, 180f);
        m_chestLidSprite.transform.DOLocalMoveY(1.15f, lidAnimDuration);

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CHEST_SHAKE);

        yield return new WaitForSeconds(lidAnimDuration);

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PUMPKIN_CHEST_OPEN);

        m_sproutParticle.Play();
        // The callback below fires as soon as this lid launch starts, without waiting 0.5 s for it
        // to finish.
        m_chestLidSprite.transform.DOLocalMoveY(13, 0.5f).SetEase(Ease.OutCubic);
        if (m_onCompleteAnimation != null)
        {
            m_onCompleteAnimation();
        }
        
    }
}
