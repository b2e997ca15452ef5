/*
 * Drives a full-screen overlay that persists across scene loads and fades its sprite alpha over
 * m_fadeDuration. Open fades it to 0 and Close fades it to 1. Callbacks set beforehand run when
 * the tween completes and stay stored, so they fire again on later fades until replaced.
 */
using DG.Tweening;
using UnityEngine;

public class OverlayController : MonoBehaviour
{
    public tk2dBaseSprite m_overlaySprite;
    public GameObject m_loadingAnimation;
    public float m_fadeDuration = 0.5f;

    private Callback m_onCompleteOpen;
    private Callback m_onCompleteClose;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void SetCallbackOpen(Callback callback)
    {
        m_onCompleteOpen = callback;
    }

    public void SetCallbackClose(Callback callback)
    {
        m_onCompleteClose = callback;
    }

    public void InitLoadingAnimations()
    {
        m_loadingAnimation.SetActive(true);
    }

    public void EndLoadingAnimations()
    {
        m_loadingAnimation.SetActive(false);
    }

    // Fades the overlay out to show the scene
    public void Open()
    {
        Fade(0f, m_onCompleteOpen);
    }

    // Fades the overlay in to cover the scene
    public void Close()
    {
        Fade(1f, m_onCompleteClose);
    }

    /// <summary>
    /// The callback is passed in and captured when the fade starts, so changing the stored callback
    /// mid-fade does not affect the running tween.
    /// </summary>
    private void Fade(float alpha, Callback onComplete)
    {
        DOTween.ToAlpha(() => m_overlaySprite.color, x => m_overlaySprite.color = x, alpha, m_fadeDuration).OnComplete(delegate
        {
            if (onComplete != null)
            {
                onComplete();
            }
        });
    }
}
