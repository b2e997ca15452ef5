/*
 * Offers a choice of random auras for one player skill level. Init hides the panel.
 * DisplayInformation loads the skill data, marks the choice open and fills each button from
 * CreatureManager's current random selection. The first accepted click closes the choice, reports
 * the aura and may grant a relic.
 */
using UnityEngine;

public class PlayerRandomSkillUI : MonoBehaviour
{
    public RandomSkillButtonUI[] m_randomSkillButtonUI;
    private PlayerCreatureUI m_playerCreatureUI;
    private PlayerSkillData m_data;
    /// <summary>
    /// Set by DisplayInformation and cleared by the first accepted pick, so each display accepts
    /// only one pick.
    /// </summary>
    private bool m_unlock = false;

    public void Init(PlayerCreatureUI playerCreatureUI)
    {
        m_playerCreatureUI = playerCreatureUI;

        for (int i = 0; i < m_randomSkillButtonUI.Length; i++)
        {
            m_randomSkillButtonUI[i].Init();
        }
        this.gameObject.SetActive(false);
    }

    public void DisplayInformation(int playerSkillId)
    {
        m_unlock = true;
        this.gameObject.SetActive(true);
        m_data = CreatureSettings.Instance.GetPlayerSkillData(playerSkillId);
        PopulateInfo();
    }

    public void CloseUI()
    {
    }

    public void PopulateInfo()
    {
        // The selection list needs at least as many entries as there are buttons; button i shows
        // selection i at the current skill's tier.
        int[] skillSelections = ManagerBase<CreatureManager>.Instance.m_randomSkillSelection.ToArray();

        for (int i = 0; i < m_randomSkillButtonUI.Length; i++)
        {
            m_randomSkillButtonUI[i].Init(skillSelections[i], m_data.m_tierLevel);
        }
    }

    public void OnClickSkill1()
    {
        OnClickRandomSkill(m_randomSkillButtonUI[0].m_data);
    }

    public void OnClickSkill2()
    {
        OnClickRandomSkill(m_randomSkillButtonUI[1].m_data);
    }

    public void OnClickSkill3()
    {
        OnClickRandomSkill(m_randomSkillButtonUI[2].m_data);
    }

    void OnClickRandomSkill(PlayerRandomSkillData randomSkillData)
    {
        if (!m_unlock)
            return;

        // While the tutorial's learn-aura flag is false, picks are ignored and the choice stays
        // open.
        if (!ManagerBase<TutorialManager>.Instance.m_learnAuraFirstTime)
            return;

        // A relic is granted only when the skill's level requirement reaches the configured
        // threshold; lower levels only report and play the sound.
        if (m_data.m_levelReq >= FormulaSettings.Instance.m_gameVars.m_gainRelicAfterLearningAuraLevelRequirement)
        {
            ManagerBase<PlayerManager>.Instance.AddRelic(1);
            ManagerBase<StageManagerUI>.Instance.SpawnRelicPrompt(1);
        }

        ManagerBase<AnalyticsManager>.Instance.ReportAuraLearned(randomSkillData);
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PLAYER_LEARNAURA);
        m_unlock = false;
        CloseUI();
    }


}
