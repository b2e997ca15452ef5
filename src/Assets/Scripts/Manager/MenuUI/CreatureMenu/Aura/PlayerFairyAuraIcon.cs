/*
 * Shows one aura slot of a player fairy. SetData stores the skill id, tier and level, shows that
 * skill's icon and marks the slot filled, and Reset clears the mark and restores the default icon.
 * Clicking a filled slot asks the detail UI to open the stat popup at m_popUpDisplayPoint.
 */
using UnityEngine;

public class PlayerFairyAuraIcon : MonoBehaviour
{
    public tk2dSprite m_iconSprite;
    public Transform m_popUpDisplayPoint;

    private PlayerFairyDetailUI m_playerFairyDetailUI;

    private int m_levelSkill;
    private int m_randomSkillId;
    private int m_tierLvl;
    private bool m_statSet = false;

    public void SetData(int randomSkillId, int tierLvl, int levelSkill, PlayerFairyDetailUI playerFairyDetailUI)
    {
        m_playerFairyDetailUI = playerFairyDetailUI;
        m_levelSkill = levelSkill;
        m_randomSkillId = randomSkillId;
        m_tierLvl = tierLvl;
        m_iconSprite.SetSprite(CreatureSettings.Instance.GetPlayerRandomSkillData(m_randomSkillId).m_icon.SpriteName);

        m_statSet = true;
    }

    public void Reset()
    {
        m_statSet = false;
        m_iconSprite.SetSprite(CreatureSettings.Instance.m_defaultAuraIcon.SpriteName);
    }

    public void OnClickAura()
    {
        // A slot that was reset or never filled ignores clicks and plays no sound.
        if (!m_statSet)
            return;

        AudioManager.Instance.PlaySFX(AudioDefination.MINI_POPUP, 0);

        m_playerFairyDetailUI.OpenAuraStatPopUp(m_levelSkill, m_randomSkillId, m_tierLvl, m_popUpDisplayPoint.position);
    }
}
