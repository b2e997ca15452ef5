/*
 * Shows the boss button on boss stages, ready to click and with the right sprite, and hides it
 * otherwise.
 */
using UnityEngine;

public class WinCountUI : MonoBehaviour
{
    public BossButtonUI m_bossButtonUI;

    public void Init()
    {
        m_bossButtonUI.Init();
    }

    public void SetupForBoss()
    {
        m_bossButtonUI.gameObject.SetActive(true);
        m_bossButtonUI.EnableButton(true);
        m_bossButtonUI.SetSprite();
    }

    public void SetupForNormal()
    {
        m_bossButtonUI.gameObject.SetActive(false);
    }
}
