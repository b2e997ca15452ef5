/*
 * Plays a one-shot drop-and-open animation for a chest. The chest falls in from above, then its
 * lid shakes and rises while a glow fades in. The lid then flies off, a particle burst plays and
 * the inherited completion callback fires. PlayInternal starts the coroutine, and
 * DeactivateInternal kills the tweens and hides the object.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class InstaBoxAnim : ChestAnimBase
{
    [Header("Chest")]
    public GameObject m_chestGO;
    public tk2dSprite m_chestLidSprite;
    public tk2dSprite m_chestBodySprite;
    public tk2dSprite m_chestGlowSprite;
    public ParticleSystem m_sproutParticle;
    public Ease m_chestFallEase = Ease.Linear;


    public InstaBoxAnim() { }

    protected override void PlayInternal()
    {
        // The object is activated before StartCoroutine because Unity will not start a coroutine
        // on an inactive GameObject.
        this.gameObject.SetActive(true);
        StartCoroutine(AnimRoutine());
    }

    protected override void DeactivateInternal()
    {
        m_chestGO.transform.DOKill();
        m_chestLidSprite.DOKill();
        m_chestGlowSprite.DOKill();
        this.gameObject.SetActive(false);
    }

    IEnumerator AnimRoutine()
    {
        m_chestGO.SetActive(true);
        
        // The lid pose and glow are reset on every run, so a replay starts closed and unlit
        // wherever the last run left them.
        m_chestLidSprite.transform.SetLocalPositionY(-.13f);
        m_chestLidSprite.transform.eulerAngles = Vector3.zero;
        
        m_chestGlowSprite.SetAlpha(0);
        m_chestGO.transform.SetLocalPositionY(7f);

        float chestFallDuration = 0.5f;

        m_chestGO.transform.DOLocalMoveY(-4.45f, chestFallDuration).SetEase(m_chestFallEase).OnComplete(() =>
        {
            AudioManager.Instance.PlaySFX(AudioDefination.CHEST_FALL);
        });

        // This waits out the 0.5 s fall plus 0.3 s of rest, so the lid phase begins 0.8 s after
        // play.
        yield return new WaitForSeconds(chestFallDuration + 0.3f);
        
        float lidAnimDuration = 1.5f;
        
        DOTween.ToAlpha(() => m_chestGlowSprite.color, x => m_chestGlowSprite.color = x, 1, lidAnimDuration);
        m_chestLidSprite.transform.DOShakeRotation(lidAnimDuration, 20, 40, 180);
        
        m_chestLidSprite.transform.DOLocalMoveY(0.25f, lidAnimDuration);
        AudioManager.Instance.PlaySFX(AudioDefination.CHEST_SHAKE);
        
        yield return new WaitForSeconds(lidAnimDuration);
        
        AudioManager.Instance.PlaySFX(AudioDefination.PUMPKIN_CHEST_OPEN);
        m_sproutParticle.Play();
        m_chestLidSprite.transform.DOLocalMoveY(13f, 0.5f).SetEase(Ease.OutCubic);

        // The callback fires as soon as the lid's 0.5 s fly-off tween starts, about 2.3 s after
        // play, not when that tween ends.
        if (m_onCompleteAnimation != null)
        {
            m_onCompleteAnimation();
        }
    }

    
}
