/*
 * Fills one evolve entry with the evolve level label, a localized name and description, and a dark
 * or bright background colour chosen by the caller.
 */
using UnityEngine;

public class AutoCreatureEvolveItemUI : MonoBehaviour
{
    public tk2dTextMesh m_level;
    public tk2dTextMesh m_skillName;
    public tk2dTextMesh m_skillDescription;
    public tk2dSlicedSprite m_backgroundSprite;

    #region Color Settings

    [Header("Color Settings")]
    public Color darkBGColor;

    public Color brightBGColor;

    #endregion Color Settings

    public void Init(bool darkSkin)
    {
        m_level.text = "Lv.\n" + CreatureSettings.Instance.m_autoCreatureEvolveLevel.ToString();
        m_skillName.text = Language.Get("autocreature_all_name", "AutoCreatures");
        m_skillDescription.text = Language.Get("autocreature_all_desc", "AutoCreatures");

        if (darkSkin == true)
        {
            m_backgroundSprite.color = darkBGColor;
        }
        else
        {
            m_backgroundSprite.color = brightBGColor;
        }
    }

    public void DisplayLocked(bool flag)
    {
        // Only the level label reacts to this: it shows while locked and hides once unlocked.
        m_level.gameObject.SetActive(flag);
    }
}
