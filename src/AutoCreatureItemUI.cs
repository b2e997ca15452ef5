/*
 * Drives one row of the auto creature list: the lock look, level and DPS text, a bar toward the
 * evolve level, a strip of skill icons and a button area with three modes. Init binds the slot,
 * hooks the UpgradeButtonUI callbacks, builds the icons and picks a mode. Each purchase takes gold
 * through PlayerManager and changes the slot through CreatureManager or the slot itself. It then
 * refreshes the text and picks the mode again: Skill if the next skill's level is reached,
 * otherwise Evolve if the slot can evolve, otherwise Normal. The content methods cache the skill
 * and evolve prices, which the affordability checks and click handlers read later.
 */
using System.Collections.Generic;
using UnityEngine;

public class AutoCreatureItemUI : MonoBehaviour
{
    #region Reminder

    public ReminderUIScript m_reminder;

    #endregion Reminder

    #region Data

    public AutoCreatureSlot m_slot;

    /// <summary>
    /// Selects which buttons show: the level-up UpgradeButtonUI, the learn-skill button or the
    /// evolve button.
    /// </summary>
    public enum UI_STATE
    {
        Normal = 0,
        Skill,
        Evolve
    }

    #endregion Data

    #region Related To Design

    public tk2dSpriteData m_bgEnableSpriteData;
    public tk2dSpriteData m_bgDisableSpriteData;
    public tk2dSpriteData m_bgEvolveSpriteData;
    public tk2dSpriteData m_arrowEnableSpriteData;
    public tk2dSpriteData m_arrowDisableSpriteData;
    public tk2dSpriteData m_arrowEvolveSpriteData;
    public ParticleSystem m_upgradeParticle;

    #endregion Related To Design

    [Header("Related To Skill")]
    public float m_iconGap = 1.0f;

    #region Main UI

    /// <summary>
    /// Current mode. EnableButton ignores a request for the mode already set, and UpdateButton and
    /// UpdatePurchaseable branch on this value.
    /// </summary>
    public UI_STATE m_uiState;
    public GameObject m_buttonContainer;
    public UpgradeButton m_skillButton;
    public UpgradeButton m_evolveButton;

    public UpgradeButtonUI m_upgradeButtonUI;

    public tk2dBaseSprite m_nameFrameSprite;
    public tk2dBaseSprite m_levelFrameSprite;
    public tk2dBaseSprite m_barFrameSprite;
    public tk2dSlicedSprite m_backgroundSprite;

    public tk2dSprite m_iconSprite;
    public tk2dSprite m_arrowSprite;
    public tk2dSprite m_iconBgSprite;

    public tk2dSprite m_autoCreatureSprite;
    public tk2dTextMesh m_autoCreatureNameTxt;
    public tk2dTextMesh m_levelTxt;
    public tk2dTextMesh m_dpsTxt;

    public Transform m_skillIconContainer;
    public Transform m_queenEvolveProgressBar;
    /// <summary>
    /// Bar scale captured in Init, so UpdateMainContent changes only x and keeps the designed y and
    /// z.
    /// </summary>
    private Vector3 m_queenEvolveProgressBarScale;

    /// <summary>
    /// Template icon placed in the scene. It becomes the first icon, and every other icon is cloned
    /// from it.
    /// </summary>
    public AutoCreatureSkillIconUI m_skillIconSample;

    #endregion Main UI

    #region Memory Object

    private ObscuredBigNumber m_upgradePrice;
    /// <summary>
    /// Set by UpdateSkillButtonContent and read by UpdateSkillButtonPurchasable and
    /// OnClickSkillUpgrade. It only holds the current price after the Skill content has been
    /// refreshed.
    /// </summary>
    private ObscuredBigNumber m_skillPrice;
    /// <summary>
    /// Set by UpdateEvolveButtonContent and charged by OnClickEvolve.
    /// </summary>
    private ObscuredBigNumber m_evolvePrice;
    private AutoCreatureUI m_autoCreatureUI;

    #endregion Memory Object

    #region Sub Menu

    private UpgradeMultiplierButton.MULTIPLIER m_currMultiplier;

    #endregion Sub Menu

    #region Skill Icons

    /// <summary>
    /// Icons in skill order, where index i matches the base setting's skill i. This means
    /// m_slot.m_skillLevel indexes the next skill to learn.
    /// </summary>
    private List<AutoCreatureSkillIconUI> m_skillIconList = new List<AutoCreatureSkillIconUI>();

    #endregion Skill Icons

    #region Language

    /// <summary>
    /// Localized captions fetched once in Init, for the unlock label and the level-up label.
    /// </summary>
    private string m_unlockStringTxt;
    private string m_levelUpStringTxt;

    #endregion Language

    #region Main Callback

    #region UI

    public void Init(AutoCreatureSlot slot, AutoCreatureUI autoCreatureUI)
    {
        m_slot = slot;
        m_autoCreatureUI = autoCreatureUI;

        m_unlockStringTxt = Language.Get("ui_text_attract", "Game");
        m_levelUpStringTxt = Language.Get("ui_text_levelup", "Game");

        #region Init

        m_upgradeButtonUI.Init();
        // The main button and both sub buttons all go to the same upgrade handler, which receives
        // the level count and price of the button pressed.
        m_upgradeButtonUI.m_onSubMenuOpen = UpdateSubMenuContent;
        m_upgradeButtonUI.m_onClickMainBtn = OnClickUpgrade;
        m_upgradeButtonUI.m_onClickSubBtn1 = OnClickSub1Upgrade;
        m_upgradeButtonUI.m_onClickSubBtn2 = OnClickSub2Upgrade;

        m_skillButton.Init();
        m_evolveButton.Init();

        m_reminder.DeactivateReminder();

        #endregion Init

        #region Checking

        // Level 0 is the unbought state, so such a row starts with the locked look.
        if (m_slot.m_level > 0)
        {
            SetLockState(false);
        }
        else
        {
            SetLockState(true);
        }

        #endregion Checking

        #region SetName

        m_autoCreatureNameTxt.text = m_slot.BaseSettings.Name;
        // The name colour follows the creature type. Any other type keeps the mesh's current
        // colour.
        if (m_slot.BaseSettings.m_type == CREATURE_TYPE.TypeA)
        {
            m_autoCreatureNameTxt.color = FontColorManager.GetColor(FONT_COLOR_TYPE.FairyRed);
        }
        else if (m_slot.BaseSettings.m_type == CREATURE_TYPE.TypeB)
        {
            m_autoCreatureNameTxt.color = FontColorManager.GetColor(FONT_COLOR_TYPE.FairyGreen);
        }
        else if (m_slot.BaseSettings.m_type == CREATURE_TYPE.TypeC)
        {
            m_autoCreatureNameTxt.color = FontColorManager.GetColor(FONT_COLOR_TYPE.FairyBlue);
        }

        #endregion SetName

        #region Prep Redundant Data

        // Captured before UpdateMainContent runs, because that method writes this scale back with
        // a new x.
        m_queenEvolveProgressBarScale = m_queenEvolveProgressBar.localScale;

        #endregion Prep Redundant Data

        InitSkillList();

        IsEvolved(m_slot.m_isEvolve);
        UpdateMainContent();
        // The order of checks matters: a reachable skill wins over evolving, and evolving wins
        // over plain level-ups.
        if (IsNextSkillUnlock() == true)
        {
            EnableButton(UI_STATE.Skill);
        }
        else
        {
            if (m_slot.CanEvolve() == true)
            {
                EnableButton(UI_STATE.Evolve);
            }
            else
            {
                EnableButton(UI_STATE.Normal);
            }
        }
    }

    /// <summary>
    /// Builds one icon per skill in the base setting and sets each icon's lock state.
    /// SkillIconReveal then hides the icons past the next skill.
    /// </summary>
    private void InitSkillList()
    {
        AutoCreatureSlotBaseSetting autoCreatureSlotBaseSetting = (AutoCreatureSlotBaseSetting)m_slot.m_baseSetting;
        CreatureSkill[] m_skills = autoCreatureSlotBaseSetting.m_skills;

        // Icons with an index below this level start unlocked: with m_skillLevel 2, icons 0 and 1
        // unlock and the rest lock.
        int currAndEvolvedSkillLevel = m_slot.m_skillLevel;

        for (int i = 0; i < m_skills.Length; i++)
        {
            AutoCreatureSkillIconUI autoCreatureSkillIconUI;
            if (i == 0)
            {
                // The first icon is the sample itself, so only Length - 1 clones are made.
                autoCreatureSkillIconUI = m_skillIconSample;
                autoCreatureSkillIconUI.Init(m_slot, m_skills[i]);
            }
            else
            {
                GameObject go = Instantiate(m_skillIconSample.gameObject);
                go.transform.parent = m_skillIconContainer;
                go.transform.localScale = Vector3.one;
                Vector3 position = m_skillIconSample.transform.position;
                // Each clone sits m_iconGap * i to the right of the sample in world space; with a
                // gap of 1.0, icon 3 lands at the sample's x + 3.
                position.x += m_iconGap * i;
                go.transform.position = position;
                autoCreatureSkillIconUI = go.GetComponent<AutoCreatureSkillIconUI>();
                autoCreatureSkillIconUI.Init(m_slot, m_skills[i]);
            }

            //Checking
            if (currAndEvolvedSkillLevel > i)
            {
                autoCreatureSkillIconUI.SetLockState(false);
            }
            else
            {
                autoCreatureSkillIconUI.SetLockState(true);
            }

            m_skillIconList.Add(autoCreatureSkillIconUI);
        }

        SkillIconReveal();
    }

    private void SkillIconReveal()
    {
        int currLevel = m_slot.m_skillLevel;
        // Learned icons and the next one are shown, and later ones are hidden. With m_skillLevel
        // 2, icons 0 to 2 are visible and icons from 3 onward are not.
        for (int i = m_skillIconList.Count - 1; i >= 0; i--)
        {
            if (i <= currLevel)
            {
                m_skillIconList[i].Reveal(true);
            }
            else
            {
                m_skillIconList[i].Reveal(false);
            }
        }
    }

    /// <summary>
    /// True == Is Locked
    /// False == is Unlocked
    /// </summary>
    /// <param name="isLocked"></param>
    public void SetLockState(bool isLocked)
    {
        // Locking also locks the upgrade sub-menu. The locked look swaps in a grey icon background
        // and the creature sprite name with the "_grayscale" suffix.
        m_upgradeButtonUI.m_subMenuLock = isLocked;
        if (isLocked == true)
        {
            m_backgroundSprite.SetSprite(m_bgDisableSpriteData.SpriteName);
            m_arrowSprite.SetSprite(m_arrowDisableSpriteData.SpriteName);
            m_nameFrameSprite.color = m_autoCreatureUI.m_nameFrameDisableColor;
            m_barFrameSprite.color = m_autoCreatureUI.m_nameFrameDisableColor;
            m_levelFrameSprite.color = m_autoCreatureUI.m_levelFrameEnableColor;

            m_iconSprite.SetSprite(m_slot.BaseSettings.m_creatureSprite.SpriteName + "_grayscale");
            m_iconBgSprite.SetSprite(CreatureSettings.Instance.m_autoCreatureGreyIconBg.SpriteName);
        }
        else
        {
            m_backgroundSprite.SetSprite(m_bgEnableSpriteData.SpriteName);
            m_arrowSprite.SetSprite(m_arrowEnableSpriteData.SpriteName);
            m_nameFrameSprite.color = m_autoCreatureUI.m_nameFrameEnableColor;
            m_barFrameSprite.color = m_autoCreatureUI.m_nameFrameEnableColor;
            m_levelFrameSprite.color = m_autoCreatureUI.m_levelFrameEnableColor;

            m_iconSprite.SetSprite(m_slot.BaseSettings.m_creatureSprite);
            m_iconBgSprite.SetSprite(CreatureSettings.Instance.GetSpriteNameAutoCreatureIcon(
                m_slot.BaseSettings.m_type, false));
        }
    }

    public void UpdateMainContent()
    {
        m_levelTxt.text = "Lv." + m_slot.m_level.ToString();
        string dpsString = CalculationSystem.ValueToString(m_slot.m_finalDPS);
        // The format receives the DPS value and two tk2d colour codes for its placeholders.
        m_dpsTxt.text = string.Format(
            Language.Get("ui_textformat_fps", "Stats"),
            dpsString,
            FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.Description),
            FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.StatBuffBlue));

        if (m_slot.m_isEvolve == true)
        {
            // An evolved slot always shows a full bar.
            m_queenEvolveProgressBarScale.x = 1;
            m_queenEvolveProgressBar.localScale = m_queenEvolveProgressBarScale;
        }
        else
        {
            ///<summary>
            /// evolveLevelNeeded = 25                         remainingTillEvolveNeeded
            /// currLevel = 15                                 evolveLevelNeeded - (evolveLevelNeeded - currLevel)
            /// evolveLevelNeeded - currLevel = 10             current position till bar
            /// 
            /// remainingTillEvolveNeeded / (evolveLevelNeeded - currLevel)
            /// 25 / 10
            ///</summary>
            int evolveLevel = CreatureSettings.Instance.m_autoCreatureEvolveLevel;
            // For non-negative levels the clamp makes this min(level, evolveLevel). With
            // evolveLevel 50 at level 20 it gives 50 - 30 = 20, a scale of 0.4. At level 70 the
            // gap clamps to 0 and the bar is full.
            int currBarPos = evolveLevel - Mathf.Clamp(evolveLevel - (int)m_slot.m_level, 0, evolveLevel);
            m_queenEvolveProgressBarScale.x = ((float)currBarPos / (float)evolveLevel);
            m_queenEvolveProgressBar.localScale = m_queenEvolveProgressBarScale;
        }
    }

    /// <summary>
    /// Recomputes the text and affordability of whichever buttons the current mode shows.
    /// </summary>
    public void UpdateButton()
    {
        if (m_uiState == UI_STATE.Normal)
        {
            UpdateButtonContent();
            UpdateButtonPurchasable();
        }
        if (m_uiState == UI_STATE.Skill)
        {
            UpdateSkillButtonContent();
        }
        if (m_uiState == UI_STATE.Evolve)
        {
            UpdateEvolveButtonContent();
        }
    }

    private void UpdateSkillButtonContent()
    {
        int levelRequired = 0;
        // Needs m_skillLevel below the icon count, which Skill mode ensures through
        // IsNextSkillUnlock. The cost uses the skill's base requirement, without any evolve
        // offset.
        levelRequired = m_skillIconList[m_slot.m_skillLevel].m_creatureSkill.m_levelRequirement;

        m_skillPrice = CalculationSystem.CalculateAutoCreatureSkillCost(m_slot, levelRequired);
        string skillName = m_skillIconList[m_slot.m_skillLevel].m_creatureSkill.Name;
        ///<summary> WARNING: The multi line costs a lot of performace </summary>
        BigNumber skillEvolvePrice = m_skillPrice;
        m_skillButton.SetPriceText(CalculationSystem.ValueToString(skillEvolvePrice));

        m_skillButton.SetText(Language.Get("ui_text_learn", "Game"), 0);
        m_skillButton.SetText(skillName, 1);

        UpdateSkillButtonPurchasable();
    }

    private void UpdateEvolveButtonContent()
    {
        // The evolution cost depends on the current level and is cached for OnClickEvolve.
        m_evolvePrice = CalculationSystem.CalculateAutoCreatureEvolutionCost(m_slot, (int)m_slot.m_level);

        ///<summary> WARNING: The multi line costs a lot of performace </summary>
        BigNumber autoCreatureEvolvePrice = m_evolvePrice;
        m_evolveButton.SetPriceText(CalculationSystem.ValueToString(autoCreatureEvolvePrice));
        m_evolveButton.SetText("Evolve", 0);

        UpdateEvolveButtonPurchasable();
    }

    private void UpdateButtonPurchasable()
    {
        m_upgradeButtonUI.UpdateButtonPurchaseable();

        // The reminder only follows affordability while the creature is still unbought. After
        // that, UpdateButtonContent switches it off.
        if (m_slot.m_level == 0)
        {
            if (m_upgradeButtonUI.m_mainBtn.m_isEnable == true)
            {
                m_reminder.ActivateReminder();
            }
            else
            {
                m_reminder.DeactivateReminder();
            }
        }
    }

    /// <summary>
    /// Only affordability is rechecked for the current mode. Prices and labels stay as last
    /// computed, except that the evolve check recomputes its own cost.
    /// </summary>
    public void UpdatePurchaseable()
    {
        if (m_uiState == UI_STATE.Normal)
        {
            UpdateButtonPurchasable();
        }
        if (m_uiState == UI_STATE.Skill)
        {
            UpdateSkillButtonPurchasable();
        }
        if (m_uiState == UI_STATE.Evolve)
        {
            UpdateEvolveButtonPurchasable();
        }
    }

    private void UpdateSkillButtonPurchasable()
    {
        BigNumber playerGold = ManagerBase<PlayerManager>.Instance.m_displayGold;
        // Compares against the displayed gold from PlayerManager. Gold equal to the price counts
        // as affordable.
        if (playerGold < m_skillPrice)
        {
            m_skillButton.EnableButton(false);
        }
        else
        {
            m_skillButton.EnableButton(true);
        }
    }

    private void UpdateEvolveButtonPurchasable()
    {
        BigNumber playerGold = ManagerBase<PlayerManager>.Instance.m_displayGold;
        // Recomputes the evolve price from the current level instead of reading m_evolvePrice.
        BigNumber evolveAutoCreatureCoreUpcomingPrice = CalculationSystem.CalculateAutoCreatureEvolutionCost(m_slot, (int)m_slot.m_level);
        if (playerGold < evolveAutoCreatureCoreUpcomingPrice)
        {
            m_evolveButton.EnableButton(false);
        }
        else
        {
            m_evolveButton.EnableButton(true);
        }
    }

    private void EnableButton(UI_STATE state)
    {
        // A request for the mode already set returns at once without refreshing content. Otherwise
        // the new mode's content is computed before its button is shown.
        if (m_uiState == state)
        {
            return;
        }
        else
        {
            m_uiState = state;
            switch (state)
            {
                case UI_STATE.Normal:
                    //Update
                    UpdateButtonContent();
                    UpdateButtonPurchasable();

                    //Toggle
                    m_upgradeButtonUI.gameObject.SetActive(true);
                    m_skillButton.gameObject.SetActive(false);
                    m_evolveButton.gameObject.SetActive(false);

                    break;

                case UI_STATE.Skill:
                    //Update
                    UpdateSkillButtonContent();

                    //Toggle
                    m_skillButton.gameObject.SetActive(true);
                    m_evolveButton.gameObject.SetActive(false);

                    break;

                case UI_STATE.Evolve:
                    //Update
                    UpdateEvolveButtonContent();

                    //Toggle
                    m_upgradeButtonUI.gameObject.SetActive(false);
                    m_skillButton.gameObject.SetActive(false);
                    m_evolveButton.gameObject.SetActive(true);

                    break;
            }
        }
    }

    #endregion UI

    #region Upgrade Buttons

    private void OnClickSub1Upgrade(int levelAdded, BigNumber price)
    {
        OnClickUpgrade(levelAdded, price);
    }

    private void OnClickSub2Upgrade(int levelAdded, BigNumber price)
    {
        OnClickUpgrade(levelAdded, price);
    }

    private void OnClickUpgrade(int levelAdded, BigNumber price)
    {
        // The main button and both sub buttons share this handler; levelAdded and price come from
        // whichever button was pressed.
        m_reminder.DeactivateReminder();
        m_upgradeParticle.Emit(5);
        ///<summary>
        ///Deduct the gold when upgrading
        ///</summary>
        if (m_slot.m_level > 0)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);
            ManagerBase<PlayerManager>.Instance.AddGold(-price);
            ManagerBase<CreatureManager>.Instance.UpgradeAutoCreature(m_slot.m_id, levelAdded);
        }
        else
        {
            // Buying an unbought creature adds exactly one level, whatever levelAdded says. It
            // then starts the creature's spawner and switches the row to the unlocked look.
            ManagerBase<PlayerManager>.Instance.AddGold(-price);
            ManagerBase<CreatureManager>.Instance.UpgradeAutoCreature(m_slot.m_id, 1);
            ManagerBase<CreatureManager>.Instance.SetAutoCreatureSpawner(m_slot, true);

            SetLockState(false);
        }
        UpdateMainContent();
        UpdateButtonContent();

        // The parent list recomputes its own reminder now that gold has changed.
        ManagerBase<StageManagerUI>.Instance.m_menuUI.m_autoCreatureUI.CheckForReminder();
        // An open sub-menu is recomputed, because the number of affordable levels changed with the
        // gold spent.
        if (m_upgradeButtonUI.m_subMenuOpened == true)
        {
            UpdateSubMenuContent();
        }
        UpdateButtonPurchasable();

        if (IsNextSkillUnlock() == true)
        {
            EnableButton(UI_STATE.Skill);
        }
        else
        {
            if (m_slot.CanEvolve() == true)
            {
                EnableButton(UI_STATE.Evolve);
            }
            else
            {
                EnableButton(UI_STATE.Normal);
            }
        }
    }

    public void OnClickSkillUpgrade()
    {
        BigNumber skillPrice = m_skillPrice;
        // Checks the cached price against displayed gold again, so a click that is no longer
        // affordable only plays the refusal sound.
        if (skillPrice > ManagerBase<PlayerManager>.Instance.m_displayGold)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);
            return;
        }
        m_upgradeParticle.Emit(5);
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.SPIRIT_EVOLVE);

        //Logic
        ManagerBase<PlayerManager>.Instance.AddGold(-skillPrice);
        // The next icon's skill is learned here. The following line reads m_skillLevel - 1, which
        // is that same icon when this call advances m_skillLevel by one.
        ManagerBase<CreatureManager>.Instance.UpgradeAutoCreatureSkill(m_slot, m_skillIconList[m_slot.m_skillLevel].m_creatureSkill);
        m_skillIconList[m_slot.m_skillLevel - 1].SetLockState(false);

        //Checking
        bool skill = IsNextSkillUnlock();

        SkillIconReveal();

        //UI
        if (skill == true)
        {
            // Staying in Skill mode needs a direct refresh, because EnableButton(Skill) would
            // return early without pricing the next skill.
            UpdateSkillButtonContent();
        }
        else
        {
            if (m_slot.CanEvolve() == true)
            {
                EnableButton(UI_STATE.Evolve);
            }
            else
            {
                EnableButton(UI_STATE.Normal);
            }
        }
    }

    public void OnClickEvolve()
    {
        BigNumber price = m_evolvePrice;
        if (price > ManagerBase<PlayerManager>.Instance.m_displayGold)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);
            return;
        }
        m_upgradeParticle.Emit(5);
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.SPIRIT_EVOLVE);

        //Logic
        ManagerBase<PlayerManager>.Instance.AddGold(-price);

        // Refresh every skill, resetting the auto creature, and enabling the new skill
        m_slot.Evolve();
        // After Evolve, one more level is added through CreatureManager; only the evolve price is
        // charged.
        ManagerBase<CreatureManager>.Instance.UpgradeAutoCreature(m_slot.m_id, 1);
        // Every icon is relocked and its label recomputed, since evolved skills need the evolve
        // level on top of their requirement.
        for (int i = 0; i < m_skillIconList.Count; i++)
        {
            m_skillIconList[i].ReinitLevel();
            m_skillIconList[i].SetLockState(true);
        }
        SkillIconReveal();
        IsEvolved(true);

        //UI
        if (IsNextSkillUnlock() == true)
        {
            // Evolve mode is not offered again here. The row goes to Skill if the first evolved
            // skill is already reachable, otherwise to Normal.
            EnableButton(UI_STATE.Skill);
        }
        else
        {
            EnableButton(UI_STATE.Normal);
        }
    }

    #endregion Upgrade Buttons

    /// <summary>
    /// Only true changes anything. False leaves the current sprites in place, so it does not undo
    /// the evolved look.
    /// </summary>
    public void IsEvolved(bool flag)
    {
        if (flag == true)
        {
            m_backgroundSprite.SetSprite(m_bgEvolveSpriteData.SpriteName);
            m_arrowSprite.SetSprite(m_arrowEvolveSpriteData.SpriteName);
            m_iconBgSprite.SetSprite(CreatureSettings.Instance.GetSpriteNameAutoCreatureIcon(
                m_slot.BaseSettings.m_type, true));
        }
    }

    #endregion Main Callback

    #region Pop Up Detail

    public void DisplayDetailInfo()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayAutoCreatureDetail(m_slot, StageManagerUI.POP_STYLE.Stack);
    }

    #endregion Pop Up Detail

    #region Active State

    public bool IsNextSkillUnlock()
    {
        // Once every skill is learned, m_skillLevel equals the icon count, so this returns false
        // before indexing past the list.
        if (m_slot.m_skillLevel >= m_skillIconList.Count)
        {
            // When the skill level reaches the skill count,
            // all the skills are unlocked already
            return false;
        }

        // Evolved creatures need the evolve level on top of the requirement
        if (m_slot.m_isEvolve == true)
        {
            // With evolve level 50 and a requirement of 10, an evolved slot needs level 60, while
            // an unevolved one needs level 10.
            int evolvedSkillNextLevel = CreatureSettings.Instance.m_autoCreatureEvolveLevel
                + m_skillIconList[m_slot.m_skillLevel].m_creatureSkill.m_levelRequirement;
            if (m_slot.m_level >= evolvedSkillNextLevel)
            {
                return true;
            }
        }
        else
        {
            // Get to see if the level has reached the level requirement needed
            int levelUnlocked = m_skillIconList[m_slot.m_skillLevel].m_creatureSkill.m_levelRequirement;
            if (m_slot.m_level >= levelUnlocked)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True from the evolve level upward, whether or not the slot has already evolved.
    /// </summary>
    public bool IsEvolveable()
    {
        if (m_slot.m_level < CreatureSettings.Instance.m_autoCreatureEvolveLevel)
        {
            return false;
        }
        return true;
    }

    #endregion Active State

    #region Button Updating

    private void UpdateButtonContent()
    {
        // Additional Dps Calculation
        BigNumber gainedDps = new BigNumber(0);

        // WARNING: Final Dps calculation here is quite perform heavy
        gainedDps = CalculationSystem.CalculateAutoCreatureDamage(m_slot, (int)m_slot.m_level + 1, true) - m_slot.m_finalDPS;
        // The gain is the damage at the next level minus the current final DPS, shown with a
        // leading plus sign.
        string gainedDpsString = "+" + CalculationSystem.ValueToString(gainedDps);

        // Upgrade Cost Calculation
        BigNumber upgradeCost = CalculationSystem.CalculateAutoCreatureUpgradeCost(m_slot, (int)m_slot.m_level);
        // The cost is for the level about to be bought. The caption reads level-up for owned
        // creatures and unlock for unbought ones.
        if (m_slot.m_level > 0)
        {
            m_upgradeButtonUI.SetMainButtonContent(upgradeCost, m_levelUpStringTxt, gainedDpsString);

            m_reminder.DeactivateReminder();
        }
        else
        {
            m_upgradeButtonUI.SetMainButtonContent(upgradeCost, m_unlockStringTxt, gainedDpsString);
        }
    }

    /// <summary>
    /// Works out how many levels in a row the displayed gold can buy, up to 1000, and fills the sub
    /// buttons from that count.
    /// </summary>
    private void UpdateSubMenuContent()
    {
        int level = (int)m_slot.m_level;

        BigNumber playerGold = ManagerBase<PlayerManager>.Instance.m_displayGold;
        BigNumber additionalCost = new BigNumber(0);
        BigNumber totalAdditionalCost = new BigNumber(0);

        BigNumber cost10Levels = new BigNumber(0);
        BigNumber cost100Levels = new BigNumber(0);
        BigNumber cost1000Levels = new BigNumber(0);

        int multipliedLevels = 0;

        // Each pass adds the cost of one more level, starting at the current level. The running
        // total after exactly 10, 100 and 1000 levels is saved for the fixed-step buttons.
        for (int i = 0; i < 1000; i++)
        {
            additionalCost = CalculationSystem.CalculateAutoCreatureUpgradeCost(m_slot, level + i);
            totalAdditionalCost += additionalCost;

            // When gold runs out, the cost of the unaffordable level is removed and the count
            // stays at the last affordable level.
            if (playerGold < totalAdditionalCost)
            {
                totalAdditionalCost -= additionalCost;
                break;
            }

            multipliedLevels++;

            // An unevolved slot cannot pass the evolve level. At level 20 with evolve level 25 and
            // ample gold, the sixth pass raises the count to 6, so it is cut back to 5 and the
            // level-25 cost is removed, leaving the cost of levels 20 to 24. A slot already at the
            // evolve level ends with a count of 0.
            if (m_slot.m_isEvolve == false && (int)m_slot.m_level + multipliedLevels > CreatureSettings.Instance.m_autoCreatureEvolveLevel)
            {
                multipliedLevels = CreatureSettings.Instance.m_autoCreatureEvolveLevel - (int)m_slot.m_level;
                totalAdditionalCost -= additionalCost;
                break;
            }

            if (multipliedLevels == 10)
            {
                cost10Levels = totalAdditionalCost;
            }
            if (multipliedLevels == 100)
            {
                cost100Levels = totalAdditionalCost;
            }
            if (multipliedLevels == 1000)
            {
                cost1000Levels = totalAdditionalCost;
            }
        }

        // Buttons show a fixed step where the count reaches it, and otherwise the exact affordable
        // count, passed with true. For example, 73 affordable levels give a 10-level button and a
        // 73-level button at the summed cost.
        if (multipliedLevels >= 1000)
        {
            m_upgradeButtonUI.OpenSubOptionButtons(true, true);
            m_upgradeButtonUI.SetSubButton1Content(cost100Levels, 100, false);
            m_upgradeButtonUI.SetSubButton2Content(cost1000Levels, 1000, false);
        }
        else if (multipliedLevels >= 500 && multipliedLevels < 1000)
        {
            m_upgradeButtonUI.OpenSubOptionButtons(true, true);
            m_upgradeButtonUI.SetSubButton1Content(cost100Levels, 100, false);
            m_upgradeButtonUI.SetSubButton2Content(totalAdditionalCost, multipliedLevels, true);
        }
        else if (multipliedLevels >= 100 && multipliedLevels < 500)
        {
            m_upgradeButtonUI.OpenSubOptionButtons(true, true);
            m_upgradeButtonUI.SetSubButton1Content(cost10Levels, 10, false);
            m_upgradeButtonUI.SetSubButton2Content(cost100Levels, 100, false);
        }
        else if (multipliedLevels >= 50 && multipliedLevels < 100)
        {
            m_upgradeButtonUI.OpenSubOptionButtons(true, true);
            m_upgradeButtonUI.SetSubButton1Content(cost10Levels, 10, false);
            m_upgradeButtonUI.SetSubButton2Content(totalAdditionalCost, multipliedLevels, true);
        }
        else if (multipliedLevels >= 10 && multipliedLevels < 50)
        {
            m_upgradeButtonUI.OpenSubOptionButtons(true, false);
            m_upgradeButtonUI.SetSubButton1Content(cost10Levels, 10, false);
        }
        else if (multipliedLevels >= 5 && multipliedLevels < 10)
        {
            m_upgradeButtonUI.OpenSubOptionButtons(true, false);
            m_upgradeButtonUI.SetSubButton1Content(totalAdditionalCost, multipliedLevels, true);
        }
        else if (multipliedLevels < 5)
        {
            // Below five affordable levels, no sub buttons open.
            m_upgradeButtonUI.OpenSubOptionButtons(false, false);
        }

        UpdateButtonPurchasable();
    }

    #endregion Button Updating

    #region Prestige Related

    /// <summary>
    /// Returns the row to its unbought look: refreshed text, Normal mode, every icon relocked with
    /// its label recomputed, later icons hidden and the row locked. Text and labels come from the
    /// slot's values at call time, so they show a reset only if the slot was reset first.
    /// </summary>
    public void UpdateOnPrestige()
    {
        UpdateMainContent();
        EnableButton(UI_STATE.Normal);

        for (int i = 0; i < m_skillIconList.Count; i++)
        {
            m_skillIconList[i].ReinitLevel();
            m_skillIconList[i].SetLockState(true);
        }
        SkillIconReveal();
        SetLockState(true);
    }

    #endregion Prestige Related
}
