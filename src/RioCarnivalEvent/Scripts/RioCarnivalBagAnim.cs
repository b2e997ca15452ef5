/*
 * Drops a carnival bag in from above and shakes it. It then swaps the closed model for the open
 * one with a particle burst and sound, and fires the completion callback. DeactivateInternal kills
 * the transform tweens and stops the particles.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class RioCarnivalBagAnim : ChestAnimBase
{
    public GameObject m_closeBagGO;
    public GameObject m_openBagGO;
    
    public ParticleSystem m_chestParticle;

    public float m_chestFallDuration;
    public Ease m_chestFallEase = Ease.Linear;

    private bool m_open;
    /// <summary>
    /// After any assignment exactly one of the two bag objects is active, so the bag shows as
    /// either open or closed.
    /// </summary>
    public bool OpenChest
    {
        get { return m_open; }
        set
        {
            m_open = value;
            if (m_open)
            {
                m_openBagGO.SetActive(true);
                m_closeBagGO.SetActive(false);
            }
            else
            {
                m_openBagGO.SetActive(false);
                m_closeBagGO.SetActive(true);
            }
        }
    }

    protected override void PlayInternal()
    {
        this.gameObject.SetActive(true);
        // The bag is reset to closed so a replay does not start with the open bag left over from
        // the previous run.
        OpenChest = false;
        StartCoroutine(AnimRoutine());
    }

    protected override void DeactivateInternal()
    {
        transform.DOKill();
        m_chestParticle.Stop();
        this.gameObject.SetActive(false);
    }

    IEnumerator AnimRoutine()
    {
        gameObject.SetActive(true);

        transform.SetLocalPositionY(7f);
        yield return new WaitForSeconds(.1f);

        transform.DOLocalMoveY(-3.45f, m_chestFallDuration).SetEase(m_chestFallEase).OnComplete(() =>
        {
            AudioManager.Instance.PlaySFX(AudioDefination.CHEST_FALL);
        });

        // The fall length comes from the inspector. With m_chestFallDuration = 0.5, the shake
        // starts 0.9 s after play: a 0.1 s delay, a 0.5 s fall and 0.3 s of rest.
        yield return new WaitForSeconds(m_chestFallDuration + 0.3f);
        transform.DOShakeRotation(0.5f, 40, 200, 90);

        AudioManager.Instance.PlaySFX(AudioDefination.CHEST_SHAKE);

        yield return new WaitForSeconds(0.6f);

        // The bag opens 0.6 s after the 0.5 s shake begins, so the shake has finished first.
        OpenChest = true;
        
        AudioManager.Instance.PlaySFX(AudioDefination.PURCHASE_VENDORITEMS);
        

        m_chestParticle.Play();

        if (m_onCompleteAnimation != null)
        {
            m_onCompleteAnimation();
        }
    }
}
