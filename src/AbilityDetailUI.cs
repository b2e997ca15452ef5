/*
 * Fills a pop-up from one PowerUp: its icon, name, level, description and three talent rows, with
 * learning done through AbilityManager. SetData must come before Open or Focus, because
 * UpdateContent reads m_powerUp with no null check. Each row stands for TALENT_TYPE (its array
 * index + 1). SelectedItem keeps one row picked and enables the learn button, and OnClickLearn
 * passes that type on and then redraws. Once a talent is learned, every row but that one is locked
 * and the learn button is hidden.
 */
using System;
using UnityEngine;

// a skill's details and its three talents: one of them can be learned from level 3
public class AbilityDetailUI : PopUpBase
{
    public tk2dSprite m_iconSprite;
    public tk2dTextMesh m_nameTxt;
    public tk2dTextMesh m_levelTxt;
    public tk2dTextMesh m_descriptionTxt;
    public TalentItemUI[] m_talentItemUIs;
    public CommonButton m_learnButton;

    private PowerUp m_powerUp;
    /// <summary>
    /// The row that is picked but not yet learned; every redraw sets it back to null, so each learn
    /// needs a fresh pick.
    /// </summary>
    private TalentItemUI m_selectedItem;

    public override void Init()
    {
        m_learnButton.Init();
        for (int i = 0; i < m_talentItemUIs.Length; i++)
        {
            m_talentItemUIs[i].Init();
        }

        // Stays hidden until Open.
        gameObject.SetActive(false);
    }

    public void SetData(PowerUp powerUp)
    {
        m_powerUp = powerUp;
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        UpdateContent();
        gameObject.SetActive(true);
    }

    public override void Focus()
    {
        UpdateContent();
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        gameObject.SetActive(false);
        return true;
    }

    private void UpdateContent()
    {
        PowerUpSettings settings = m_powerUp.m_powerUpSettings;
        PowerUp.TALENT_TYPE learned = m_powerUp.GetTalentId();
        // Learning is offered only when no talent is learned yet and the level has reached
        // AbilityManager.TALENT_UNLOCK_LEVEL.
        bool canLearn = learned == PowerUp.TALENT_TYPE.None && m_powerUp.m_level >= AbilityManager.TALENT_UNLOCK_LEVEL;

        // Once a talent is learned, its own icon replaces the skill's, found by casting the
        // learned type to the talent data id.
        m_iconSprite.SetSprite(learned == PowerUp.TALENT_TYPE.None ? settings.m_iconSprite.SpriteName : settings.GetTalentData((int)learned).m_iconSprite.SpriteName);
        m_nameTxt.text = settings.Name;
        m_levelTxt.text = string.Format(Language.Get("ui_textformat_level", "Game"), (int)m_powerUp.m_level);
        m_descriptionTxt.text = m_powerUp.GetFormattedShortDescription();

        m_selectedItem = null;
        for (int i = 0; i < m_talentItemUIs.Length; i++)
        {
            TalentItemUI item = m_talentItemUIs[i];
            // Talent data ids start at 1, so row 0 shows talent 1.
            item.UpdateInformation(settings.GetTalentData(i + 1));
            item.IsSelected = learned == GetTalentType(item);
            // When learning is not offered, every row but the learned one is locked; below the
            // unlock level, with nothing learned, all three are locked.
            item.IsLocked = !canLearn && !item.IsSelected;
        }

        m_learnButton.gameObject.SetActive(canLearn);
        // Even when the learn button is shown, it stays disabled until SelectedItem picks a row.
        m_learnButton.EnableButton(false);
    }

    private PowerUp.TALENT_TYPE GetTalentType(TalentItemUI item)
    {
        return (PowerUp.TALENT_TYPE)(Array.IndexOf(m_talentItemUIs, item) + 1);
    }

    public void SelectedItem(TalentItemUI selectedItem)
    {
        // A pick does nothing on a locked row or after a talent is learned.
        if (selectedItem.IsLocked || m_powerUp.GetTalentId() != PowerUp.TALENT_TYPE.None)
        {
            return;
        }

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.CLICK_X1);
        for (int i = 0; i < m_talentItemUIs.Length; i++)
        {
            m_talentItemUIs[i].IsSelected = m_talentItemUIs[i] == selectedItem;
        }

        m_selectedItem = selectedItem;
        m_learnButton.EnableButton(true);
    }

    public void OnClickLearn()
    {
        // With nothing picked, only a can't-buy sound plays.
        if (m_selectedItem == null)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);
            return;
        }

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PLAYER_LEARNAURA);
        ManagerBase<AbilityManager>.Instance.LearnTalent(m_powerUp, GetTalentType(m_selectedItem));
        // Redraws from the power-up, which clears the pick and checks again whether learning is
        // still offered.
        UpdateContent();
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }
}
