/*
 * Shows one player aura slot, either as a locked view with a level requirement and progress bar or
 * as an unlocked view with buff texts. Init must come first, because it stores the skill data and
 * the flag that picks the background color. LockPanel shows one of two views: a far lock with an
 * empty bar, or a next-up lock whose bar RefreshProgressBar fills. UnlockPanel reads the randomly
 * learned skill and its learned tier from the creature manager to set the icon and the
 * descriptions.
 */
using UnityEngine;

public class PlayerAuraPanelUI : MonoBehaviour
{
    public tk2dSprite m_auraIconSprite;
    public tk2dSlicedSprite m_backgroundSprite;

    [Header("Text Color")]
    public Color m_whiteTextColor;
    public Color m_statTextColor;

    [Header("Panel Color")]
    public Color m_bluePanelColor;
    public Color m_darkBluePanelColor;
    public Color m_lockedPanelColor;

    [Header("Unlocked Panel")]
    public GameObject m_unlockPanelObj;
    public tk2dTextMesh m_auraMainBuffText;
    public tk2dTextMesh m_auraSecondaryBuffText;
    public tk2dTextMesh m_auraQueenBuffText;

    [Header("Locked Panel")]
    public GameObject m_lockPanelObj;
    public Color m_blueUnlockTextColor;
    public Color m_darkUnlockTextColor;
    public Transform m_progressBar;
    public tk2dTextMesh m_levelRequirementText;

    [Header("Sprites")]
    public tk2dSpriteData m_nextUnlockIcon;
    public tk2dSpriteData m_farUnlockIcon;

    /// <summary>
    /// Only x is ever changed, so y and z stay at the 1 set in Init.
    /// </summary>
    private Vector3 m_progressBarScale;
    private PlayerSkillData m_data;
    private bool m_isUnlocked;
    private bool m_darkSkinned;

    public void Init(PlayerSkillData data, bool dark)
    {
        m_progressBarScale = Vector3.one;
        m_data = data;
        m_darkSkinned = dark;

        // A true flag picks m_bluePanelColor and a false one picks m_darkBluePanelColor, and the
        // same mapping is repeated in LockPanel and UnlockPanel.
        if (dark)
        {
            m_backgroundSprite.color = m_bluePanelColor;
        }
        else
        {
            m_backgroundSprite.color = m_darkBluePanelColor;
        }
    }

    public void LockPanel(bool isFar)
    {
        m_isUnlocked = false;
        m_unlockPanelObj.SetActive(false);
        m_lockPanelObj.SetActive(true);
        m_levelRequirementText.text = "Unlock at Lv." + m_data.m_levelReq;

        if (isFar)
        {
            m_auraIconSprite.SetSprite(m_farUnlockIcon.m_index);
            m_levelRequirementText.color = m_darkUnlockTextColor;
            m_backgroundSprite.color = m_lockedPanelColor;
            m_progressBarScale.x = 0f;
            m_progressBar.localScale = m_progressBarScale;
        }
        else
        {
            m_levelRequirementText.color = m_blueUnlockTextColor;
            m_auraIconSprite.SetSprite(m_nextUnlockIcon.m_index);

            if (m_darkSkinned)
            {
                m_backgroundSprite.color = m_bluePanelColor;
            }
            else
            {
                m_backgroundSprite.color = m_darkBluePanelColor;
            }

            RefreshProgressBar();
        }

    }

    public void UnlockPanel()
    {
        // An unlocked panel returns early, so repeated calls skip the lookups and the text
        // rebuild.
        if (m_isUnlocked) return;

        if (m_darkSkinned)
        {
            m_backgroundSprite.color = m_bluePanelColor;
        }
        else
        {
            m_backgroundSprite.color = m_darkBluePanelColor;
        }
        // Both learned arrays are indexed by m_id - 1, so skill ids start at 1. The learned tier
        // is 1-based too, so tier 1 reads m_tierValues[0].
        int randomId = ManagerBase<CreatureManager>.Instance.m_randomSkillLearned[m_data.m_id - 1];
        PlayerRandomSkillData data = CreatureSettings.Instance.GetPlayerRandomSkillData(randomId);
        int amount = data.m_tierValues[ManagerBase<CreatureManager>.Instance.m_randomSkillTierLearned[m_data.m_id - 1] - 1];
        Stat stat = new Stat(data.m_bonusStatType, amount);

        m_auraIconSprite.SetSprite(data.m_icon.m_index);

        m_isUnlocked = true;
        m_lockPanelObj.SetActive(false);
        m_unlockPanelObj.SetActive(true);

        m_auraMainBuffText.text = m_data.m_bonusStat.GetDescription(FontColorManager.GetColor(FONT_COLOR_TYPE.StatBuffBlue), FontColorManager.GetColor(FONT_COLOR_TYPE.Default));
        // The format gets the amount as {0} and the blue and default TK2D color codes as {1} and
        // {2}.
        m_auraSecondaryBuffText.text = string.Format(data.Description, stat.amount, FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.StatBuffBlue), FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.Default));
        m_auraQueenBuffText.text = string.Format(Language.Get("stat_65_desc", "Stats"),
            m_data.GetDPSToDamageText,
            FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.StatBuffBlue),
            FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.Default));
    }

    public void RefreshProgressBar()
    {
        int curMaxLevel = CreatureSettings.Instance.GetPlayerSkillData(m_data.m_id).m_levelReq;
        int prevMaxLevel = 0;
        // The first skill has no previous requirement, so its bar measures from level 0.
        if (m_data.m_id > 1)
        {
            prevMaxLevel = CreatureSettings.Instance.GetPlayerSkillData(m_data.m_id - 1).m_levelReq;
        }

        int targetReq = curMaxLevel - prevMaxLevel;
        // Example: previous requirement 10 and current 20 give targetReq 10. At level 15, the
        // clamp gives 5, so level is 5 and the bar is at 0.5. At level 8 the clamp caps at 10,
        // giving 0. At level 25 it floors at 0, giving a full bar of 1.
        int level = targetReq -
            Mathf.Clamp(curMaxLevel - ManagerBase<CreatureManager>.Instance.GetCreatureLevel(), 0, targetReq);

        float value = (float)level / (float)targetReq;

        m_progressBarScale.x = value;
        m_progressBar.localScale = m_progressBarScale;
    }
}
