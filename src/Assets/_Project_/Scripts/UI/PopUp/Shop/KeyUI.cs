/*
 * Currency display whose icon plays a DOTween punch-scale bounce; a flag blocks a new bounce until
 * the running one completes.
 */
using DG.Tweening;
using UnityEngine;

public class KeyUI : MonoBehaviour
{
    public tk2dTextMesh m_currencyTxt;
    public Transform m_currencyIcon;

    private Vector3 m_scalePunch;
    private bool m_isAnimating;

    // ========================================== //
    // PUBLIC FUNCTION
    // ========================================== //
    public void Init()
    {
        m_scalePunch = m_currencyIcon.localScale;
        // The punch vector keeps the icon's current z scale while x and y become 0.5.
        m_scalePunch.x = 0.5f;
        m_scalePunch.y = 0.5f;
        m_isAnimating = false;
    }

    public void AnimateIcon()
    {
        if (m_isAnimating == false)
        {
            m_isAnimating = true;
        }
        else
        {
            return;
        }

        // Lasts 0.2 seconds with 3 vibrations; Init must run first, or the punch vector is zero.
        m_currencyIcon.DOPunchScale(m_scalePunch, 0.2f, 3).OnComplete(OnPunchScaleEnd);
    }

    public void UpdatePlayerCurrency()
    {
    }

    // ========================================== //
    // CALLBACK METHODS
    // ========================================== //
    void OnPunchScaleEnd()
    {
        m_isAnimating = false;
    }
}
