/*
 * Puts a dress's stat icons into fixed slots and hides any slot beyond the dress's stat count.
 * When unlock tracking is on, a stat whose unlock level is above the dress level is dimmed and
 * gets the locked background; otherwise it gets the unlocked one.
 */
using UnityEngine;

public class DressStatIconPanelUI : MonoBehaviour
{
    public tk2dSpriteData m_lockBgSpriteData;
    public tk2dSpriteData m_unlockBgSpriteData;
    public tk2dSprite[] m_statIconList;
    public tk2dSprite[] m_statIconBgSpriteList;

    private Dress m_dress;
    private bool m_updateUnlockStatus;

    public void Init(Dress dress, bool updateUnlockStatus = false)
    {
        m_dress = dress;
        m_updateUnlockStatus = updateUnlockStatus;

        UpdateStatIcons();
    }

    public void UpdateStatIcons()
    {
        var statList = m_dress.m_dressData.m_statList;


        for (int i = 0; i < m_statIconList.Length; i++)
        {
            // m_unlockLevel is indexed in step with statList, so the i-th stat unlocks at the i-th
            // level.
            if (i < statList.Length)
            {
                m_statIconList[i].SetSprite(Stat.GetIconType(statList[i].type));
                m_statIconList[i].SetAlpha(1.0f);

                if (m_updateUnlockStatus)
                {
                    // For example, dress level 2 against unlock level 3 gives the icon 35% alpha
                    // on the locked background.
                    if ((int)m_dress.m_level < m_dress.m_dressData.m_unlockLevel[i])
                    {
                        m_statIconList[i].SetAlpha(0.35f);
                        m_statIconBgSpriteList[i].SetSprite(m_lockBgSpriteData.SpriteName);
                    }
                    else
                    {
                        m_statIconBgSpriteList[i].SetSprite(m_unlockBgSpriteData.SpriteName);
                    }
                }
            }
            else
            {
                m_statIconList[i].gameObject.SetActive(false);
            }
        }
    }
}
