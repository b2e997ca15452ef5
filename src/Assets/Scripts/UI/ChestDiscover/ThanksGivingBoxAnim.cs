/*
 * Plays one chest-opening sequence. PlayInternal shows the object and starts a coroutine that
 * resets the lid, glow and chest, drops the chest, then shakes and raises the lid while the glow
 * fades in. The coroutine then throws the lid upward with a particle burst and invokes
 * m_onCompleteAnimation. DeactivateInternal kills tweens targeting the chest transform, lid sprite
 * and glow sprite, then hides the object.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class ThanksGivingBoxAnim : ChestAnimBase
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
        m_chestGO.transform.DOKill();
        m_chestLidSprite.DOKill();
        m_chestGlowSprite.DOKill();

        gameObject.SetActive(false);
    }

    private IEnumerator AnimRoutine()
    {
        m_chestGO.SetActive(true);

        //ResetUI
        m_chestLidSprite.transform.SetLocalPositionY(0.758f);
        m_chestLidSprite.transform.eulerAngles = Vector3.zero;
        m_chestGlowSprite.SetAlpha(0f);
        // Every run starts from these fixed values, so a replay does not begin where the last lid
        // throw left things; the chest then tweens from local y 7 down to -4.45.
        m_chestGO.transform.SetLocalPositionY(7f);

        float chestFallDuration = 0.5f;
        //Chest falling down
        m_chestGO.transform.DOLocalMoveY(-4.45f, chestFallDuration).SetEase(m_chestFallEase).OnComplete(
            () =>
            {
                ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CHEST_FALL);
            });

        // Waits the 0.5 s fall plus a 0.3 s pause, so the shake starts after the landing sound.
        yield return new WaitForSeconds(chestFallDuration + 0.3f);

        float lidAnimDuration = 1.5f;

        //Chest shaking
        DOTween.ToAlpha(() => m_chestGlowSprite.color,
                x => m_chestGlowSprite.color = x,
                1f, lidAnimDuration);

        m_chestLidSprite.transform.DOShakeRotation(lidAnimDuration, 20, 40, 180);
        m_chestLidSprite.transform.DOLocalMoveY(0.9f, lidAnimDuration);

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CHEST_SHAKE);
        yield return new WaitForSeconds(lidAnimDuration);

        //Chest Popping Open

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PUMPKIN_CHEST_OPEN);
        m_sproutParticle.Play();
        m_chestLidSprite.transform.DOLocalMoveY(13f, 0.5f).SetEase(Ease.OutCubic);

        // The callback fires as soon as the 0.5 s lid throw starts, not when it ends, so the throw
        // is still running when callers continue.
        if (m_onCompleteAnimation != null)
            m_onCompleteAnimation();
    }
}
