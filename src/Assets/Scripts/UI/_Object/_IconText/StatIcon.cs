/*
 * Shows a stat's icon sprite, chosen from the stat's type, and can swap that icon for a lock
 * sprite.
 */
using UnityEngine;

public class StatIcon : MonoBehaviour
{
    public tk2dSprite m_icon;

    public GameObject m_lockSpriteGO;

    Stat m_stat;

    public void Init(Stat stat)
    {
        gameObject.SetActive(true);

        m_stat = stat;
        PopulateInfo();
    }

    public void SetLock(bool isLock)
    {
        // The lock and the icon are toggled oppositely, so only one of them is visible at a time.
        m_lockSpriteGO.SetActive(isLock);
        m_icon.gameObject.SetActive(!isLock);
    }

    void PopulateInfo()
    {
        m_icon.SetSprite(Stat.GetIconType(m_stat.type));
    }
}
