/*
 * Drives one row of the ability list for a PowerUp. UpdateContent recomputes the row's state from
 * the level, caches the gold price of the next level, and shows either the unlock button or the
 * upgrade button. Purchase spends that cached price and upgrades the skill through AbilityManager,
 * then refreshes the row and saves. The owning AbilityUI supplies the frame colors and is asked to
 * recheck its reminder after every purchase.
 */
using UnityEngine;

// one skill in the ability tab: bought once to unlock, then levelled up with gold; a talent is chosen from level 3
public class AbilityItemUI : MonoBehaviour
{
    [HideInInspector]
    public PowerUp m_powerUp;
    [HideInInspector]
    public ITEM_UI_STATE m_uiState;

    public tk2dSprite m_iconSprite;
    public tk2dTextMesh m_nameTxt;
    public tk2dTextMesh m_levelTxt;
    public tk2dTextMesh m_descriptionTxt;
    public tk2dBaseSprite m_nameFrameSprite;
    public tk2dBaseSprite m_levelFrameSprite;

    public CommonButton m_unlockButton;
    public CommonButton m_upgradeButton;
    public ButtonBase m_talentButton;

    private AbilityUI m_abilityUI;
    private BigNumber m_price;

    private bool IsUnlockRequirementMet
    {
        get { return ManagerBase<CreatureManager>.Instance.GetCreatureLevel() >= m_powerUp.m_powerUpSettings.m_unlockRequirement; }
    }

    public void Init(PowerUp powerUp, AbilityUI abilityUI)
    {
        m_powerUp = powerUp;
        m_abilityUI = abilityUI;

        m_unlockButton.Init();
        m_upgradeButton.Init();
        m_talentButton.Init();

        m_nameTxt.text = m_powerUp.m_powerUpSettings.Name;

        UpdateAbilityIcon();
        UpdateContent();
    }

    private void UpdateContent()
    {
        // Level 0 means the skill has not been bought. The unlock price is the level-1 cost,
        // because the price is always computed for m_level + 1.
        m_uiState = m_powerUp.m_level > 0 ? ITEM_UI_STATE.UNLOCKED : ITEM_UI_STATE.LOCKED;
        bool locked = m_uiState == ITEM_UI_STATE.LOCKED;

        m_price = CalculationSystem.CalculatePowerUpUpgradeCost(m_powerUp.AbilityType, m_powerUp.m_level + 1);
        string priceTxt = CalculationSystem.ValueToString(m_price);

        m_levelTxt.text = string.Format(Language.Get("ui_textformat_level", "Game"), (int)m_powerUp.m_level);
        m_descriptionTxt.text = locked ? m_powerUp.GetFormattedShortDescription() : m_powerUp.GetFormattedNextLevelDifference();

        m_unlockButton.gameObject.SetActive(locked);
        m_upgradeButton.gameObject.SetActive(!locked);
        // The talent button needs both an unlocked skill and at least
        // AbilityManager.TALENT_UNLOCK_LEVEL levels.
        m_talentButton.gameObject.SetActive(!locked && m_powerUp.m_level >= AbilityManager.TALENT_UNLOCK_LEVEL);

        if (locked)
        {
            m_unlockButton.SetText(priceTxt, 0);
            UpdateLockButtonUnlockable();
        }
        else
        {
            m_upgradeButton.SetText(priceTxt, 0);
            // Unlocked rows always use the enabled frame colors; only locked rows grey out, in
            // UpdateLockButtonUnlockable.
            m_nameFrameSprite.color = m_abilityUI.m_nameFrameEnableColor;
            m_levelFrameSprite.color = m_abilityUI.m_levelFrameEnableColor;
            UpdateButtonPurchasable();
        }
    }

    public void UpdateButtonPurchasable()
    {
        // Compares the displayed gold with the price cached by the last UpdateContent, so it must
        // run after that method.
        m_upgradeButton.EnableButton(ManagerBase<PlayerManager>.Instance.m_displayGold >= m_price);
    }

    // the skill shows as available once the fairies reach its level
    public void UpdateLockButtonUnlockable()
    {
        bool available = IsUnlockRequirementMet;
        m_nameFrameSprite.color = available ? m_abilityUI.m_nameFrameEnableColor : m_abilityUI.m_nameFrameDisableColor;
        m_levelFrameSprite.color = available ? m_abilityUI.m_levelFrameEnableColor : m_abilityUI.m_levelFrameDisableColor;
        // The unlock button needs both the creature level requirement and enough gold; meeting the
        // requirement alone only changes the frame colors.
        m_unlockButton.EnableButton(available && ManagerBase<PlayerManager>.Instance.m_displayGold >= m_price);
    }

    public void UpdateAbilityIcon()
    {
        PowerUp.TALENT_TYPE talent = m_powerUp.GetTalentId();
        // A chosen talent replaces the skill's own icon, while TALENT_TYPE.None keeps the base
        // icon.
        tk2dSpriteData spriteData = talent == PowerUp.TALENT_TYPE.None
            ? m_powerUp.m_powerUpSettings.m_iconSprite
            : m_powerUp.m_powerUpSettings.GetTalentData((int)talent).m_iconSprite;

        m_iconSprite.SetSprite(spriteData.SpriteName);
    }

    public void UpdateOnPrestige()
    {
        UpdateAbilityIcon();
        UpdateContent();
    }

    public void OnClickUnlock()
    {
        // Only unlocking needs the creature level check; Purchase then checks gold for both paths.
        if (!IsUnlockRequirementMet)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);
            return;
        }

        Purchase(AudioDefination.UNLOCK);
    }

    public void OnClickUpgrade()
    {
        Purchase(AudioDefination.BUY_X1);
    }

    private void Purchase(AudioDefination sound)
    {
        if (ManagerBase<PlayerManager>.Instance.m_displayGold < m_price)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);
            return;
        }

        ManagerBase<AudioManager>.Instance.PlaySFX(sound);
        // Upgrading before UpdateContent makes the refreshed price that of the following level.
        // The gold is taken as a negative AddGold of the price cached before the upgrade.
        ManagerBase<AbilityManager>.Instance.UpgradePowerUp(m_powerUp);
        ManagerBase<PlayerManager>.Instance.AddGold(-m_price, true);

        UpdateContent();
        m_abilityUI.CheckForReminder();

        SaveSystem.SaveGame();
    }

    public void OnClickTalent()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        ManagerBase<StageManagerUI>.Instance.DisplayAbilityDetailUI(m_powerUp, StageManagerUI.POP_STYLE.Stack);
    }
}
