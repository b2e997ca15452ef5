/*
 * Plays the pumpkin chest's drop-and-open animation and sprays a pool of candy objects out of it.
 * InitInternal builds 25 hidden SpinAndFallObj clones. PlayInternal runs a coroutine that drops
 * the chest and shakes the lid while the eye and body glows fade in. The coroutine then throws the
 * lid off and launches each pooled candy in turn before raising the completion callback.
 * DeactivateInternal kills the chest tweens and hides the object.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PumpkinChestAnim : ChestAnimBase
{
    #region Adjustable Variables
    [Header("Chest")]
    public GameObject m_chestGO;
    public tk2dSprite m_chestLidSprite;
    public tk2dSprite m_chestBodySprite;
    public tk2dSprite m_chestGlowSprite;
    public tk2dSprite m_chestEyesGlowSprite;
    public ParticleSystem m_sproutParticle;

    public SpinAndFallObj m_candyObj;
    public Transform m_candyGOParent;

    [Header("Chest Animation")]
    public Ease m_chestFallEase = Ease.Linear;

    private List<SpinAndFallObj> m_candyGOList = new List<SpinAndFallObj>();
    #endregion

    #region Public Variables
    /// <summary>
    /// Reading returns only the eyes' alpha, while writing sets both glow sprites to the same
    /// alpha.
    /// </summary>
    public float GlowAlpha
    {
        get { return m_chestEyesGlowSprite.color.a; }
        set
        {
            m_chestEyesGlowSprite.SetAlpha(value);
            m_chestGlowSprite.SetAlpha(value);
        }
    }

    private void InitCandy()
    {
        // The template is switched on so each clone is instantiated active, which in Unity runs
        // the clone's Awake before the clone is hidden below. The template itself is hidden again
        // after the loop.
        m_candyObj.gameObject.SetActive(true);
        // Candy comes only from this pool. If InitInternal never ran, the list stays empty and
        // AnimRoutine launches no candy. Each further call adds another 25 clones.
        for (int i = 0; i < 25; i++)
        {
            GameObject itemGO = Instantiate(m_candyObj.gameObject, m_candyGOParent);
            itemGO.transform.localPosition = Vector3.zero;
            itemGO.SetActive(false);
            SpinAndFallObj bagChestObj = itemGO.GetComponent<SpinAndFallObj>();

            m_candyGOList.Add(bagChestObj);
        }

        m_candyObj.gameObject.SetActive(false);
    }
    #endregion


    protected override void InitInternal()
    {
        InitCandy();
    }

    protected override void PlayInternal()
    {
        this.gameObject.SetActive(true);
        StartCoroutine(AnimRoutine());
    }

    protected override void DeactivateInternal()
    {
        m_chestGO.transform.DOKill();
        m_chestLidSprite.DOKill();
        m_chestEyesGlowSprite.DOKill();
        m_chestGlowSprite.DOKill();
        this.gameObject.SetActive(false);
    }

    IEnumerator AnimRoutine()
    {
        m_chestGO.SetActive(true);
        
        m_chestLidSprite.transform.SetLocalPositionY(0.84f);
        m_chestLidSprite.transform.eulerAngles = Vector3.zero;
        m_chestGO.transform.SetLocalPositionY(7f);

        float chestFallDuration = 0.5f;

        m_chestGO.transform.DOLocalMoveY(-4.45f, chestFallDuration).SetEase(m_chestFallEase).OnComplete(() =>
        {
            AudioManager.Instance.PlaySFX(AudioDefination.CHEST_FALL);
        });

        yield return new WaitForSeconds(chestFallDuration + 0.3f);
        
        // The eyes glow only to half alpha over this phase, while the body glow reaches full
        // alpha.
        float lidAnimDuration = 1.75f;
        
        DOTween.ToAlpha(() => m_chestEyesGlowSprite.color, x => m_chestEyesGlowSprite.color = x, 0.5f, lidAnimDuration);
        DOTween.ToAlpha(() => m_chestGlowSprite.color, x => m_chestGlowSprite.color = x, 1, lidAnimDuration);
        m_chestLidSprite.transform.DOShakeRotation(lidAnimDuration, 20, 40, 180);
        
        m_chestLidSprite.transform.DOLocalMoveY(1f, lidAnimDuration);
        AudioManager.Instance.PlaySFX(AudioDefination.CHEST_SHAKE);
        
        yield return new WaitForSeconds(lidAnimDuration);
        
        AudioManager.Instance.PlaySFX(AudioDefination.PUMPKIN_CHEST_OPEN);
        m_sproutParticle.Play();
        m_chestLidSprite.transform.DOLocalMoveY(11.3f, 0.5f).SetEase(Ease.OutCubic);

        for (int i = 0; i < m_candyGOList.Count; i++)
        {
            // The target x is drawn within 3.5 units either side of the chest body, and the start
            // x within 0.5 units of the candy parent. For example, a body at x = 2 gives targets
            // between -1.5 and 5.5.
            float minX = m_chestBodySprite.transform.position.x - 3.5f;
            float maxX = m_chestBodySprite.transform.position.x + 3.5f;

            float randX = Random.Range(minX, maxX);
            Vector3 sproutPos = m_candyGOParent.position;
            sproutPos.x = Random.Range(m_candyGOParent.position.x - 0.5f, m_candyGOParent.position.x + 0.5f);
            m_candyGOList[i].Init(sproutPos, randX);
            // Launches are staggered, so the 25 candies delay the callback by at least 0.25 s.
            yield return new WaitForSeconds(0.01f);
        }

        if (m_onCompleteAnimation != null)
        {
            m_onCompleteAnimation();
        }
    }

    
}
