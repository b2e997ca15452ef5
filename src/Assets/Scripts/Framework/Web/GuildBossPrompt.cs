/*
 * Plays timed prompts for a guild boss fight: a ready banner that slides across the boss camera
 * view and is then replaced by a fight sprite that fades and pops in, or a times-up sprite that
 * fades and grows. Init must run first to hide the sprites and record the times-up scale. Each
 * Activate method stores one callback, enables the object and starts a coroutine that invokes the
 * callback and then hides everything.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GuildBossPrompt : MonoBehaviour
{
    public SpriteRenderer m_readySprite;
    public SpriteRenderer m_fightSprite;
    public SpriteRenderer m_timesUpSprite;
    /// <summary>
    /// Recorded in Init before any animation shrinks the sprite, so the pop-in can grow back to its
    /// starting size; only x is read, and it is used for y as well.
    /// </summary>
    private float m_timesUpOriScale;

    /// <summary>
    /// Both routines share this field, so starting a second prompt before the first ends means the
    /// first routine invokes the newer callback.
    /// </summary>
    private Callback m_completeCallback;

    public void Init()
    {
        m_readySprite.gameObject.SetActive(false);
        m_fightSprite.gameObject.SetActive(false);
        m_timesUpSprite.gameObject.SetActive(false);
        m_timesUpOriScale = m_timesUpSprite.transform.localScale.x;

        // The Activate methods re-enable the object because Unity cannot start a coroutine on an
        // inactive object.
        gameObject.SetActive(false);
    }

    public void ActivateReadyFght(Callback completeCallback)
    {
        gameObject.SetActive(true);
        m_completeCallback = completeCallback;

        StartCoroutine(PromptReadyFightRoutine());
    }

    public void ActivateTimesUp(Callback completeCallback)
    {
        gameObject.SetActive(true);
        m_completeCallback = completeCallback;

        StartCoroutine(PromptTimesUpRoutine());
    }

    private IEnumerator PromptTimesUpRoutine()
    {
        m_timesUpSprite.gameObject.SetActive(true);

        m_timesUpSprite.SetAlpha(0f);
        m_timesUpSprite.transform.SetLocalScale(0.2f, 0.2f);

        DOTween.ToAlpha(() => m_timesUpSprite.color, x =>
        {
            m_timesUpSprite.color = x;
        }, 1f, 0.5f);

        m_timesUpSprite.transform.DOScale(new Vector3(m_timesUpOriScale, m_timesUpOriScale, 1f), 0.5f).SetEase(Ease.OutBack);

        // The 2 s wait includes the 0.5 s tweens, so the sprite stays fully shown for about 1.5 s.
        yield return new WaitForSeconds(2f);

        if (m_completeCallback != null)
            m_completeCallback.Invoke();

        m_timesUpSprite.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    private IEnumerator PromptReadyFightRoutine()
    {
        var rightMostPoint = MainCameraSystem.GuildBossCameraMaxPoint.x;
        var leftMostPoint = MainCameraSystem.GuildBossCameraMinPoint.x;

        m_fightSprite.gameObject.SetActive(true);
        m_readySprite.gameObject.SetActive(true);

        m_fightSprite.SetAlpha(0f);
        m_fightSprite.transform.SetLocalScale(0f, 0f);
        // The banner starts 3 units beyond the right camera bound, so it slides in from
        // off-screen.
        m_readySprite.transform.SetPositionX(rightMostPoint + 3f);

        m_readySprite.transform.DOMoveX(MainCameraSystem.GuildBossCamera.transform.position.x, 1f).SetEase(Ease.OutSine);

        // The slide-in takes 1 s, so this 1.2 s wait leaves the banner at the camera centre for
        // 0.2 s.
        yield return new WaitForSeconds(1.2f);

        m_readySprite.transform.DOMoveX(leftMostPoint - 3f, 1f).SetEase(Ease.InSine);

        yield return new WaitForSeconds(1f);

        DOTween.ToAlpha(() => m_fightSprite.color, x =>
        {
            m_fightSprite.color = x;
        }, 1f, 0.5f);

        m_fightSprite.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);

        // The whole sequence takes 1.2 + 1 + 1.5 = 3.7 s before the callback runs.
        yield return new WaitForSeconds(1.5f);

        if (m_completeCallback != null)
            m_completeCallback.Invoke();

        m_fightSprite.gameObject.SetActive(false);
        m_readySprite.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }
}
