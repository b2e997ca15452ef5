/*
 * Shows an icon with a text label and punch-scales the icon on request. m_isAnimating blocks new
 * tweens until OnComplete clears it, so repeated calls during a tween are ignored.
 */
using UnityEngine;
using DG.Tweening;

public class MenuPanelUI : MonoBehaviour
{
    public GameObject m_icon;
    public IconText m_iconTxt;

    private bool m_isAnimating;

    public void SetText(string txt)
    {
        m_iconTxt.SetText(txt);
    }

    public void HideIcon(bool flag)
    {
        m_icon.SetActive(flag);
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

        // Punches the scale by 0.4 over 0.3 seconds with 3 vibrations.
        m_icon.transform.DOPunchScale(Vector3.one * 0.4f, 0.3f, 3)
                              .OnComplete(OnPunchScaleEnd);
    }

    private void OnPunchScaleEnd()
    {
        m_isAnimating = false;
    }
}
