/*
 * Shows the player's displayed gem count and punches the icon each time PlayerManager raises
 * m_gemObtained.
 */
using DG.Tweening;
using UnityEngine;

public class GemUI : MonoBehaviour
{
    public tk2dTextMesh m_currencyTxt;
    public Transform m_currencyIcon;

    private Vector3 m_scalePunch;
    private bool m_isAnimating;

    public void Init()
    {
        // The punch vector keeps the icon's z scale but uses 0.5 on x and y.
        m_scalePunch = m_currencyIcon.localScale;
        m_scalePunch.x = 0.5f;
        m_scalePunch.y = 0.5f;
        m_isAnimating = false;
        PlayerManager.Instance.m_gemObtained += UpdatePlayerCurrency;
    }

    public void AnimateIcon()
    {
        // Calls are ignored while a punch is running, so rapid gem updates don't stack tweens.
        // OnPunchScaleEnd clears the flag when the 0.2 s punch ends.
        if (!m_isAnimating) {
            m_isAnimating = true;
        } else {
            return;
        }
        m_currencyIcon.DOPunchScale(m_scalePunch, 0.2f, 3).OnComplete(OnPunchScaleEnd);
    }

    public void UpdatePlayerCurrency()
    {
        int gem = (int)PlayerManager.Instance.m_displayGem;
        string gemAmount = gem.ToString();
        AnimateIcon();
        m_currencyTxt.text = gemAmount;
    }

    void OnPunchScaleEnd()
    {
        m_isAnimating = false;
    }
}
