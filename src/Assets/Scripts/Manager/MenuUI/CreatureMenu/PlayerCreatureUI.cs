/*
 * Drives the player creature panel of the menu. Init wires the upgrade, reborn and aura buttons,
 * subscribes to player, creature, prestige and stage events, builds the three creature rows and
 * then refreshes every section. The rows, the ancient fey row and the prestige block are stacked
 * downward by m_yGap from a start point, and each rearrangement re-measures the scrollable area so
 * its length matches. Upgrades flow from UpgradeButtonUI callbacks into OnClickUpgrade, which
 * levels up, charges gold and refreshes the buttons, sub-menu, progress bar and particles. The
 * coroutines at the end run tutorial steps that lock scrolling, lift a button for highlighting,
 * wait for its click and put it back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerCreatureUI : MonoBehaviour
{
    // Private
    private MenuUI m_menuUI; 

    /// <summary>
    /// Rows in spawn order: index 0 is the scene template bound to TypeA, followed by clones for
    /// TypeB and TypeC. CheckLockState pairs these indexes with PlayerManager's fairy list.
    /// </summary>
    private List<PlayerCreatureItemUI> m_playerCreatureItemUIList = new List<PlayerCreatureItemUI>();

    [Header("Frame ColorComponent")]
    public Color m_nameFrameEnableColor;
    public Color m_levelFrameEnableColor;
    public Color m_nameFrameDisableColor;
    public Color m_levelFrameDisableColor;

    [Header("Layout")]
    public tk2dUILayout m_mainLayout;
    public tk2dUILayout m_prestigeLayout;

    [Header("Player")]
    public PlayerCreatureItemUI m_playerCreatureItemUI;
    /// <summary>
    /// Vertical distance between stacked rows; the ancient fey row and the prestige block are also
    /// placed at multiples of it below the first row.
    /// </summary>
    public float m_yGap = 1f;

    [Header("Reminder")]
    public ReminderUIScript m_uiReminder;
    public ReminderUIScript m_auraReminder;
    public tk2dTextMesh m_auraCountTxt;

    [Header("ContentContainer")]
    public Transform m_contentContainer;

    [Header("Buttons")]
    public UpgradeButton m_upgradeButton;
    public UpgradeButtonUI m_upgradeButtonUI;

    public CommonButton m_rebornButton;
    public ButtonBase m_awakenButton;
    public ButtonBase m_auraButton;

    [Header("Main Content Literals")]
    public Text m_playerNameTxt;
    public tk2dTextMesh m_levelTxt;
    public IconText m_averageDamageTxt;

    [Header("Reborn Content Literals")]
    public tk2dTextMesh m_rebornLvlTxt;
    public tk2dTextMesh m_rebornDescriptionTxt;

    [Header("Ancient Fey CreatureItemUI")]
    public AncientFeyCreatureItemUI m_ancientFeyItemUI;

    [Header("Keepers of Light CreatureItemUI")]
    public KeeperOfLightUI m_keeperOfLightUI;

    [Header("Scrollable Area")]
    public tk2dUIScrollableArea m_scrollableArea;
    public Transform m_defaultPos;

    [Header("Aura Progress Bar")]
    public GameObject m_auraBarGroup;
    public tk2dSlicedSprite m_auraProgressBar;
    /// <summary>
    /// Full width of the aura progress bar, read once in Init; UpdateProgressBar scales it by the
    /// progress fraction.
    /// </summary>
    private float m_maxProgressBarWidth;

    /// <summary>
    /// Rounded price set by UpdateButtonContent; ClickPlayerCreatureUpgradeTutorial compares it
    /// with the displayed gold.
    /// </summary>
    private BigNumber m_price;
    private Vector3 m_progressBarScale;

    private string m_displayPrice;
    private bool m_isAnimatingAuraSelection = false;

    [Header("Particles")]
    public ParticleSystem m_upgradeParticle;

    // Level Upgrade
    private UpgradeMultiplierButton.MULTIPLIER m_currMultiplier = UpgradeMultiplierButton.MULTIPLIER.x1;

    public void Init(MenuUI menuUI)
    {
        m_menuUI = menuUI;
        m_menuUI.AdjustLayout(m_mainLayout);

        m_playerNameTxt.text = PlayerManager.Instance.m_name;

        // Read before UpdateProgressBar runs further down, because that call resizes the bar;
        // reading it later would take a shrunk width as the maximum.
        m_maxProgressBarWidth = m_auraProgressBar.dimensions.x;

        
        m_upgradeButton.Init();

        m_upgradeButtonUI.Init();
        // The sub-menu is recomputed from current gold each time it opens, and the main button and
        // both sub buttons all funnel into the same upgrade path.
        m_upgradeButtonUI.m_onSubMenuOpen = UpdateSubMenuContent;

        m_upgradeButtonUI.m_onClickMainBtn = OnClickUpgrade;
        m_upgradeButtonUI.m_onClickSubBtn1 = OnClickSub1Upgrade;
        m_upgradeButtonUI.m_onClickSubBtn2 = OnClickSub2Upgrade;

        m_rebornButton.Init();

        m_auraButton.Init();

        // UpdateMainContent, called further down, sets the aura button and reminder again from the
        // available aura count, so that count decides the state Init leaves.
        if (CreatureManager.Instance.RandomSkillSelectionChosen)
        {
            m_auraButton.gameObject.SetActive(true);
            ActivateReminder(true);
        }
        else
        {
            m_auraButton.gameObject.SetActive(false);
            ActivateReminder(false);
        }

        PlayerManager.Instance.m_goldObtained += UpdateButtonPurchasable;
        PlayerManager.Instance.m_isProgress += UpdateRebornEnable;
        // UpdateMainContent and UpdateCreatureContent both listen to the same slot-update event,
        // so one slot change refreshes the header and every row.
        CreatureManager.Instance.m_updateCreatureSlots += UpdateMainContent;

        CreatureManager.Instance.m_updateCreatureSlots += UpdateCreatureContent;
        PrestigeManager.Instance.m_prestigeComplete += UpdateOnPrestige;
        PlayerManager.Instance.m_renamePlayer += UpdatePlayerName;

        StageManager.Instance.OnShopUnlocked += ArrangeContents;

        // Must run before the update calls below, because UpdateCreatureContent walks the row list
        // that SpawnClones fills.
        SpawnClones();

        UpdateMainContent();
        UpdateRebornMainContent();
        UpdateRebornButton();
        UpdateButtonContent2();
        UpdateButtonPurchasable();
        UpdateCreatureContent();
        UpdateProgressBar();

        // The awaken button starts hidden; only ClickAwakenTutorial shows it, swapping it in for
        // the upgrade button.
        m_awakenButton.Init();
        m_awakenButton.gameObject.SetActive(false);
        m_upgradeButton.gameObject.SetActive(true);

    }

   

    private void UpdatePlayerName() {
        m_playerNameTxt.text = PlayerManager.Instance.m_name;
    } 

    public void ActivateReminder( bool flag )
    {
        if (flag)
        {
            // The count text is refreshed only when the reminder is turned on; turning it off
            // leaves the last number in place.
            m_auraCountTxt.text =  CreatureManager.Instance.GetAuraAvailableCount().ToString();
            m_auraReminder.ActivateReminder();
        }
        else
        {
            m_auraReminder.DeactivateReminder();
        }
    }

    /// <summary>
    /// Row i follows the unlock flag of PlayerManager's fairy i, so that list needs at least as
    /// many entries as there are rows. The rows are then restacked.
    /// </summary>
    public void CheckLockState(){
        for (int i = 0; i < m_playerCreatureItemUIList.Count; i ++)
        {
            if (PlayerManager.Instance.m_playerFairyList[i].m_fairyUnlock)
            {
                m_playerCreatureItemUIList[i].SetLockState(false);
            }
            else
            {
                m_playerCreatureItemUIList[i].SetLockState(true);
            }
        }

        ArrangeContents();
    }

    #region AuraSelection
    /// <summary>
    /// Animation-finish callbacks: both clear the animating flag, allow swipe scrolling again and
    /// re-measure the content, and closing also refreshes the aura bar.
    /// </summary>
    private void OnOpenSkillMenuFinish()
    {
        m_isAnimatingAuraSelection = false;
        m_scrollableArea.allowSwipeScrolling = true;
        MeasureContentLength();
    }

    private void OnCloseSkillMenuFinish()
    {
        m_isAnimatingAuraSelection = false;
        m_scrollableArea.allowSwipeScrolling = true;
        MeasureContentLength();
        UpdateProgressBar();
    }
    #endregion

    #region Scrolling

    /// <summary>
    /// Lays out the panel once. The template row goes to the start position and is bound to TypeA,
    /// and two copies are made beneath it for TypeB and TypeC. With a start y of Y and m_yGap 1,
    /// rows sit at Y, Y-1 and Y-2 and the fey row at Y-3. The prestige block goes to Y-4.27 when
    /// the fey is owned, or to Y-3 in the fey's place when it is not.
    /// </summary>
    private void SpawnClones()
    {
        m_keeperOfLightUI.Init();

        m_playerCreatureItemUI.transform.position = CalculateStartPos(m_playerCreatureItemUI.transform.position);
        // Unlike ArrangeContents, this first pass shows the keeper row based only on the chest
        // tutorial flag.
        m_keeperOfLightUI.gameObject.SetActive(TutorialManager.Instance.m_unlockFirstChest);

        m_playerCreatureItemUI.Init(CreatureManager.Instance.GetCreatureSlot(CREATURE_TYPE.TypeA));
        m_playerCreatureItemUIList.Add(m_playerCreatureItemUI);

        for (int i = 0; i < 2; i++)
        {
            // Cloned after the template has been initialised; each clone is initialised with its
            // own slot right after.
            GameObject newClone = Instantiate(m_playerCreatureItemUI.gameObject) as GameObject;
            newClone.transform.parent = m_contentContainer;
            // Scale is set after parenting so the clone has unit scale relative to the container.
            newClone.transform.localScale = Vector3.one;
            newClone.transform.position = m_playerCreatureItemUI.transform.position + (Vector3.down * m_yGap * (i + 1));

            PlayerCreatureItemUI newCreature = newClone.GetComponent<PlayerCreatureItemUI>();

            if (i == 0)
            {
                newCreature.Init(CreatureManager.Instance.GetCreatureSlot(CREATURE_TYPE.TypeB));
            }
            else if (i == 1)
            {
                newCreature.Init(CreatureManager.Instance.GetCreatureSlot(CREATURE_TYPE.TypeC));
            }

            m_playerCreatureItemUIList.Add(newCreature);
        }

        m_ancientFeyItemUI.Init();
        Vector3 ancientFeyPos = m_ancientFeyItemUI.transform.position;
        ancientFeyPos.y = m_playerCreatureItemUI.transform.position.y + (-1 * m_yGap * m_playerCreatureItemUIList.Count);
        m_ancientFeyItemUI.transform.position = ancientFeyPos;

        if (AbilityManager.Instance.OwnsAncientFey)
        {
            Vector3 prestigeLayoutPos = m_prestigeLayout.transform.position;
            prestigeLayoutPos.y = m_playerCreatureItemUI.transform.position.y - 0.27f + (-1 * m_yGap * (m_playerCreatureItemUIList.Count + 1));
            m_prestigeLayout.transform.position = prestigeLayoutPos;
        }
        else
        {
            m_ancientFeyItemUI.gameObject.SetActive(false);

            Vector3 prestigeLayoutPos = m_prestigeLayout.transform.position;
            prestigeLayoutPos.y = m_playerCreatureItemUI.transform.position.y + (-1 * m_yGap * m_playerCreatureItemUIList.Count);
            m_prestigeLayout.transform.position = prestigeLayoutPos;
        }

        MeasureContentLength();
    }

    /// <summary>
    /// Keeps x and z, takes y from m_defaultPos, and moves one gap lower when the shop button is
    /// showing or the first chest is unlocked. ArrangeContents shows the keeper of light row under
    /// that same condition.
    /// </summary>
    private Vector3 CalculateStartPos(Vector3 pos)
    {
        Vector3 adjustedPos = new Vector3(pos.x, m_defaultPos.position.y, pos.z);

        if (StageManagerUI.Instance.m_shopBtnUI.gameObject.activeSelf || TutorialManager.Instance.m_unlockFirstChest)
        {
            adjustedPos += (Vector3.down * m_yGap);
        }

        return adjustedPos;
    }

    /// <summary>
    /// Restacks everything from a freshly computed start position. The rows keep their index
    /// offsets, but the fey and prestige heights count only active rows. With all three rows active
    /// and the fey owned, the fey row sits three gaps below the first row and the prestige block
    /// four gaps plus 0.27 below it.
    /// </summary>
    private void ArrangeContents(){
        m_playerCreatureItemUI.transform.position = CalculateStartPos(m_playerCreatureItemUI.transform.position);
        m_keeperOfLightUI.gameObject.SetActive(StageManagerUI.Instance.m_shopBtnUI.gameObject.activeSelf || TutorialManager.Instance.m_unlockFirstChest);

        for (int i = 1; i < m_playerCreatureItemUIList.Count; i ++)
        {
            m_playerCreatureItemUIList[i].transform.position = m_playerCreatureItemUI.transform.position + (Vector3.down * m_yGap * (i));
        }

        int count = 0;
        for (int i = 0; i < m_playerCreatureItemUIList.Count; i ++)
        {
            if (m_playerCreatureItemUIList[i].gameObject.activeSelf)
            {
                count ++;
            }
        }

        if (AbilityManager.Instance.OwnsAncientFey)
        {
            Vector3 ancientFeyPos = m_ancientFeyItemUI.transform.position;
            ancientFeyPos.y = m_playerCreatureItemUI.transform.position.y + (-1 * m_yGap * count);
            m_ancientFeyItemUI.transform.position = ancientFeyPos;

            Vector3 prestigeLayoutPos = m_prestigeLayout.transform.position;
            prestigeLayoutPos.y = m_playerCreatureItemUI.transform.position.y - 0.27f + (-1 * m_yGap * (count + 1));
            m_prestigeLayout.transform.position = prestigeLayoutPos;
        }
        else
        {
            Vector3 ancientFeyPos = m_ancientFeyItemUI.transform.position;
            ancientFeyPos.y = m_playerCreatureItemUI.transform.position.y + (-1 * m_yGap * count);
            m_ancientFeyItemUI.transform.position = ancientFeyPos;
            
            m_ancientFeyItemUI.gameObject.SetActive(false);

            Vector3 prestigeLayoutPos = m_prestigeLayout.transform.position;
            // Without the fey, the prestige block takes the height the fey row would have used.
            prestigeLayoutPos.y = m_playerCreatureItemUI.transform.position.y + (-1 * m_yGap * count);
            m_prestigeLayout.transform.position = prestigeLayoutPos;
        }

        MeasureContentLength();
    }

    /// <summary>
    /// Recomputes the scroll range from the current content; it is called after every reposition or
    /// content change.
    /// </summary>
    private void MeasureContentLength()
    {
        m_scrollableArea.ContentLength = m_scrollableArea.MeasureContentLength();
    }

    #endregion

    #region Reborn

    private void UpdateRebornMainContent()
    {
        m_rebornLvlTxt.text = string.Format(Language.Get("ui_textformat_world", "Game"), PlayerManager.Instance.WorldLevel);
        m_rebornDescriptionTxt.text = Language.Get("ui_text_prestige_desc", "Game");
    }


    #endregion

    #region AuraBar

    /// <summary>
    /// Shows progress by creature level from the current aura skill's level requirement to the next
    /// one's. For example, requirements of 10 and 25 with creature level 18 give a span of 15 and 7
    /// levels left, so progress is 8 and the bar is 8/15 of full width. A level at or past 25
    /// clamps the remainder to 0 and fills the bar, and a level at or below 10 clamps it to 15 and
    /// empties it.
    /// </summary>
    private void UpdateProgressBar()
    {
        int currPlayerSkillLvl = (int)CreatureManager.Instance.m_playerSkillLevel;
        // At or beyond the number of configured skills there is no next requirement, so the group
        // is hidden before level+1 is looked up.
        if(currPlayerSkillLvl >= CreatureSettings.Instance.m_playerSkills.Length){
            m_auraBarGroup.SetActive( false );
            return;
        }

        m_auraBarGroup.SetActive( true );
        int playerSkillReq = 0;
        int nextPlayerSkillLevelReq = CreatureSettings.Instance.GetPlayerSkillData(currPlayerSkillLvl + 1).m_levelReq;

        // Skill level 0 has no previous requirement, so its span starts from creature level 0.
        if (currPlayerSkillLvl > 0)
        {
            playerSkillReq = CreatureSettings.Instance.GetPlayerSkillData(currPlayerSkillLvl).m_levelReq;
        }

        int skillReqDifference = nextPlayerSkillLevelReq - playerSkillReq;
        int progressToNextLvlUp = skillReqDifference - Mathf.Clamp(nextPlayerSkillLevelReq - CreatureManager.Instance.GetCreatureLevel(), 0, skillReqDifference);

        float newBarSize = ((float) progressToNextLvlUp / (float) skillReqDifference) * m_maxProgressBarWidth;
        m_auraProgressBar.SetDimensionX(newBarSize);

    }

    #endregion

    #region Level Upgrade

    /// <summary>
    /// Both sub-menu buttons take the same path as the main button; only the level count and price
    /// passed in differ.
    /// </summary>
    private void OnClickSub1Upgrade(int levelAdded, BigNumber price){
        OnClickUpgrade(levelAdded, price);
    }

    private void OnClickSub2Upgrade(int levelAdded, BigNumber price){
        OnClickUpgrade(levelAdded, price);
    }

    /// <summary>
    /// Applies a purchase whose levels and price were computed by the button UI. Gold is subtracted
    /// by passing the negated price, and CheckNextSkillUpgrade runs after the level change so it
    /// sees the new level. The sub-menu is recomputed only while it is open, because its affordable
    /// counts depend on the gold just spent.
    /// </summary>
    private void OnClickUpgrade(int levelAdded, BigNumber price)
    {
        m_upgradeParticle.Emit(5);

        AudioManager.Instance.PlaySFX(AudioDefination.BUY_X1, 0);
        CreatureManager.Instance.UpgradeCreature(levelAdded);
        PlayerManager.Instance.AddGold(-price, true);
        
        CreatureManager.Instance.CheckNextSkillUpgrade();
        UpdateButtonContent2();
        
        if (m_upgradeButtonUI.m_subMenuOpened)
        {
            UpdateSubMenuContent();
        }

        UpdateButtonPurchasable();
        UpdateProgressBar();

        PlayParticleForCreatureItemUI();
    }

    public void OnClickAuraButton()
    {
        AudioManager.Instance.PlaySFX(AudioDefination.BUY_X1, 0);
        StageManagerUI.Instance.DisplayAuraDetailUI( StageManagerUI.POP_STYLE.Stack );
    }

    /// <summary>
    /// Refreshes the header level and damage, the aura button and the progress bar; it also runs on
    /// every creature slot update.
    /// </summary>
    public void UpdateMainContent()
    {
        int playerCreatureLvl = CreatureManager.Instance.GetCreatureLevel();
        // The format string receives the level, then the green colour code, then the default
        // colour code to switch back to.
        m_levelTxt.text = string.Format(Language.Get("ui_textformat_level_colored", "Game"), playerCreatureLvl, FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.StatBuffGreen), FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.Default));

        m_averageDamageTxt.SetText(CalculationSystem.ValueToString(CreatureManager.Instance.m_averageDamage), true, false);

        // The aura button and its reminder appear only while at least one aura can be picked.
        if(CreatureManager.Instance.GetAuraAvailableCount() > 0)
        {
            m_auraButton.gameObject.SetActive(true);
            ActivateReminder(true);
        }
        else
        {
            m_auraButton.gameObject.SetActive(false);
            ActivateReminder(false);
        }

        UpdateProgressBar();
    }

    private void UpdateButtonPurchasable()
    {
        m_upgradeButtonUI.UpdateButtonPurchaseable();
    }

    /// <summary>
    /// The main button shows the cost of the next single level and the average one-level damage
    /// gain across all creature slots. Each slot's gain from its own level to level+1 is summed,
    /// rounded, divided by the slot count and floored: gains of 10, 11 and 13 give 34/3, shown as
    /// +11.
    /// </summary>
    private void UpdateButtonContent2(){
        int playerCreatureLvl = CreatureManager.Instance.GetCreatureLevel();
        CreatureSlot[] creatureSlts = CreatureManager.Instance.m_creatureSlotDatas;

        BigNumber currentDamage = 0;
        BigNumber upgradeCost = 0;
        
        upgradeCost = CalculationSystem.CalculatePlayerCreatureUpgradeCost(playerCreatureLvl);

        for (int i = 0; i < creatureSlts.Length; ++i)
        {
            currentDamage += CalculationSystem.CalculatePlayerCreatureDamageDifference(creatureSlts[i], (int)creatureSlts[i].m_level, (int)creatureSlts[i].m_level + 1);
        }

        currentDamage = BigNumber.Floor(BigNumber.Round(currentDamage) / creatureSlts.Length);

        m_upgradeButtonUI.SetMainButtonContent(upgradeCost, "+ " + CalculationSystem.ValueToString(currentDamage));
    }

    /// <summary>
    /// Counts how many consecutive levels the displayed gold can buy, up to 1000, and records the
    /// cumulative cost at exactly 10, 100 and 1000 levels.
    /// </summary>
    private void UpdateSubMenuContent(){
        int playerCreatureLvl = CreatureManager.Instance.GetCreatureLevel();
        BigNumber currentGold = PlayerManager.Instance.m_displayGold;
        BigNumber cumMoney = 0;
        BigNumber upgradeCost = 0;

        BigNumber cost10 = 0;
        BigNumber cost100 = 0;
        BigNumber cost1000 = 0;

        int levelAdded = 0;
        for (int i = 0; i < 1000; ++i)
        {
            upgradeCost = CalculationSystem.CalculatePlayerCreatureUpgradeCost(playerCreatureLvl + i);
            cumMoney += upgradeCost;

            // The cost of the first unaffordable level is taken back out, so cumMoney is the total
            // for the levelAdded affordable levels.
            if (currentGold < cumMoney)
            {
                cumMoney -= upgradeCost;
                break;
            }
            else
            {
                levelAdded += 1;

                if (levelAdded == 10)
                {
                    cost10 = cumMoney;
                }

                if (levelAdded == 100)
                {
                    cost100 = cumMoney;
                }

                if (levelAdded == 1000)
                {
                    cost1000 = cumMoney;
                }
            }
        }

        // Picks the bulk options from the affordable count. Round tiers show fixed 10, 100 or 1000
        // level buttons, and in-between tiers show the exact affordable count and its total with
        // the extra true flag. For example, 60 affordable levels give 10 levels on the first
        // button and all 60 on the second, 7 give one button for 7, and under 5 no sub buttons
        // open.
        if (levelAdded >= 1000)
        {
            m_upgradeButtonUI.OpenSubOptionButtons(true, true);
            m_upgradeButtonUI.SetSubButton1Content(cost100, 100);
            m_upgradeButtonUI.SetSubButton2Content(cost1000, 1000);
        }
        else if (levelAdded >= 500)
        {
            m_upgradeButtonUI.OpenSubOptionButtons(true, true);
            m_upgradeButtonUI.SetSubButton1Content(cost100, 100);
            m_upgradeButtonUI.SetSubButton2Content(cumMoney, levelAdded, true);
        }
        else if (levelAdded >= 100)
        {
            m_upgradeButtonUI.OpenSubOptionButtons(true, true);
            m_upgradeButtonUI.SetSubButton1Content(cost10, 10);
            m_upgradeButtonUI.SetSubButton2Content(cost100, 100);
        }
        else if (levelAdded >= 50)
        {
            m_upgradeButtonUI.OpenSubOptionButtons(true, true);
            m_upgradeButtonUI.SetSubButton1Content(cost10, 10);
            m_upgradeButtonUI.SetSubButton2Content(cumMoney, levelAdded, true);
        }
        else if (levelAdded >= 10)
        {
            m_upgradeButtonUI.OpenSubOptionButtons(true, false);
            m_upgradeButtonUI.SetSubButton1Content(cost10, 10);

        }
        else if (levelAdded >= 5)
        {
            m_upgradeButtonUI.OpenSubOptionButtons(true, false);
            m_upgradeButtonUI.SetSubButton1Content(cumMoney, levelAdded, true);
        }
        else if (levelAdded < 5)
        {
            m_upgradeButtonUI.OpenSubOptionButtons(false, false);
        }

        UpdateButtonPurchasable();
    }

    /// <summary>
    /// Prices the number of levels chosen by m_currMultiplier by summing each level's cost from the
    /// current level upward. It shows the average damage gain across slots for that many levels and
    /// stores the rounded price in m_price.
    /// </summary>
    private void UpdateButtonContent()
    {
        int playerCreatureLvl = CreatureManager.Instance.GetCreatureLevel();
        CreatureSlot[] creatureSlts = CreatureManager.Instance.m_creatureSlotDatas;
        BigNumber price = 0;
        BigNumber averageDamage = 0;

        int creatureCount = 0;
        int levelMultiplier = 0;
        

        if (m_currMultiplier == UpgradeMultiplierButton.MULTIPLIER.x1)
        {
            price = CalculationSystem.CalculatePlayerCreatureUpgradeCost(playerCreatureLvl);
            levelMultiplier = 1;

        }
        else if (m_currMultiplier == UpgradeMultiplierButton.MULTIPLIER.Tenth)
        {
            for (int i = 0; i < 10; i ++)
            {
                price += CalculationSystem.CalculatePlayerCreatureUpgradeCost(playerCreatureLvl + i);
            }

            levelMultiplier = 10;
            
        }
        else if (m_currMultiplier == UpgradeMultiplierButton.MULTIPLIER.Hundred)
        {
            for (int i = 0; i < 100; i ++)
            {
                price += CalculationSystem.CalculatePlayerCreatureUpgradeCost(playerCreatureLvl + i);
            }

            levelMultiplier = 100;
        }
        else if (m_currMultiplier == UpgradeMultiplierButton.MULTIPLIER.Thousand)
        {
            for (int i = 0; i < 1000; i ++)
            {
                price += CalculationSystem.CalculatePlayerCreatureUpgradeCost(playerCreatureLvl + i);
            }

            levelMultiplier = 1000;
        }

        for (int i = 0; i < creatureSlts.Length; ++i)
        {
            averageDamage += CalculationSystem.CalculatePlayerCreatureDamageDifference(creatureSlts[i], (int)creatureSlts[i].m_level, (int)creatureSlts[i].m_level + levelMultiplier);
            ++creatureCount;
        }

        averageDamage = BigNumber.Floor(BigNumber.Round(averageDamage) / creatureCount);
        m_price = BigNumber.Round(price);
        m_displayPrice = CalculationSystem.ValueToString(m_price);

        m_upgradeButton.SetPriceText(m_displayPrice);
        string upgradeTxt = Language.Get("ui_text_levelup", "Game") + " x" + levelMultiplier;
        m_upgradeButton.SetText(upgradeTxt, 0);
        m_upgradeButton.SetText("+ " + CalculationSystem.ValueToString(averageDamage), 1);

        UpdateButtonPurchasable();
    }

    /// <summary>
    /// Refreshes each row in the list and the ancient fey row, with no check on whether they are
    /// active.
    /// </summary>
    public void UpdateCreatureContent()
    {
        for (int i = 0; i < m_playerCreatureItemUIList.Count; i ++)
        {
            m_playerCreatureItemUIList[i].UpdateInfo();
        }

        m_ancientFeyItemUI.UpdateInfo();
    }
    #endregion

    #region Details

    public void OnClickGirlProfile()
    {
        StageManagerUI.Instance.DisplayPlayerSkillDetail( StageManagerUI.POP_STYLE.Stack );
    }

    // Prestige

    public void OnClickPrestige(){
        // Below the required stage the click only plays the can't-buy sound; from that stage on it
        // opens the prestige detail.
        int currWorld = PlayerManager.Instance.Stage;
        int prestigeWorldReq = FormulaSettings.Instance.m_gameVars.m_prestigeLevelRequirement; 
        
        if(currWorld < prestigeWorldReq)
        {
            AudioManager.Instance.PlaySFX(AudioDefination.STORE_CANTBUY, 0);
            return;
        }

        StageManagerUI.Instance.DisplayPrestigeDetail( StageManagerUI.POP_STYLE.Stack );
    }

    /// <summary>
    /// Text slot 0 holds the unlock requirement and slot 1 the prestige label, both filled by
    /// UpdateRebornButton; exactly one is shown, matching whether the button is enabled.
    /// </summary>
    public void UpdateRebornEnable()
    {
        int currWorld = PlayerManager.Instance.Stage;
        int prestigeWorldReq = FormulaSettings.Instance.m_gameVars.m_prestigeLevelRequirement;

        if (currWorld < prestigeWorldReq)
        {
            m_rebornButton.EnableButton(false);
            m_rebornButton.SetActiveText(true, 0);
            m_rebornButton.SetActiveText(false, 1);
        }
        else
        {
            m_rebornButton.EnableButton(true);
            m_rebornButton.SetActiveText(false, 0);
            m_rebornButton.SetActiveText(true, 1);
        }
    }

    #endregion

    #region RebornUpdate

    /// <summary>
    /// Fills both text slots, then lets UpdateRebornEnable choose which one is visible.
    /// </summary>
    private void UpdateRebornButton()
    {
        int prestigeWorldReq = FormulaSettings.Instance.m_gameVars.m_prestigeLevelRequirement;
        string txt0 = string.Format(Language.Get("ui_textformat_unlockbyprogress_2lines", "Game"), prestigeWorldReq);
        
        m_rebornButton.SetText(txt0, 0);
        m_rebornButton.SetText(Language.Get("ui_text_prestige", "Game"), 1);
        m_rebornButton.SetActiveText(false, 1);

        UpdateRebornEnable();
    }

    #endregion

    #region OnPrestige

    /// <summary>
    /// Refreshes every section after a prestige; the scroll position returns to the top only after
    /// the content length has been re-measured.
    /// </summary>
    private void UpdateOnPrestige(PRESTIGE_TYPE type)
    {
        UpdateButtonContent2();
        UpdateButtonPurchasable();

        UpdateRebornButton();
        UpdateRebornMainContent();
        UpdateMainContent();
        UpdateCreatureContent();

        UpdateProgressBar();
        MeasureContentLength();
        
        m_scrollableArea.contentContainer.transform.localPosition = Vector3.zero;
    }

    #endregion

    #region Particle

    /// <summary>
    /// Called after each upgrade; it loops over every row in the list.
    /// </summary>
    public void PlayParticleForCreatureItemUI()
    {
        for (int i = 0; i < m_playerCreatureItemUIList.Count; ++i)
        {
            m_playerCreatureItemUIList[i].PlayUpgradeParticle();
        }
    }

    public void ShowEvolvedCreatureIcon()
    {
        for (int i = 0; i < m_playerCreatureItemUIList.Count; ++i)
        {
            m_playerCreatureItemUIList[i].ShowEvolvedCreatureIcon();
        }
    }

    #endregion

    #region AncientFey

    /// <summary>
    /// Re-initialises and places the fey row as SpawnClones does, using the full row count rather
    /// than the active count. It then shows the fey row and moves the prestige block below it only
    /// when the fey is owned.
    /// </summary>
    public void ShowAncientFeyTab()
    {
        m_ancientFeyItemUI.Init();
        Vector3 ancientFeyPos = m_ancientFeyItemUI.transform.position;
        ancientFeyPos.y = m_playerCreatureItemUI.transform.position.y + (-1 * m_yGap * m_playerCreatureItemUIList.Count);
        m_ancientFeyItemUI.transform.position = ancientFeyPos;

        if (AbilityManager.Instance.OwnsAncientFey)
        {
            m_ancientFeyItemUI.gameObject.SetActive(true);

            Vector3 prestigeLayoutPos = m_prestigeLayout.transform.position;
            prestigeLayoutPos.y = m_playerCreatureItemUI.transform.position.y - 0.27f + (-1 * m_yGap * (m_playerCreatureItemUIList.Count + 1));
            m_prestigeLayout.transform.position = prestigeLayoutPos;
        }
        else
        {
            m_ancientFeyItemUI.gameObject.SetActive(false);

            Vector3 prestigeLayoutPos = m_prestigeLayout.transform.position;
            prestigeLayoutPos.y = m_playerCreatureItemUI.transform.position.y + (-1 * m_yGap * (m_playerCreatureItemUIList.Count));
            m_prestigeLayout.transform.position = prestigeLayoutPos;
           
        }

        MeasureContentLength();
    }

    #endregion

    #region Tutorial

    /// <summary>
    /// Tutorial step that swaps the awaken button in for the upgrade button and waits for its
    /// click. It then unlocks fairies B and C and lets CheckLockState restack the rows before
    /// putting both buttons back.
    /// </summary>
    public IEnumerator ClickAwakenTutorial(){
        TutorialPointer pointer = TutorialManager.Instance.GetPointer();

        // Disable scrolling
        m_scrollableArea.SetScrolling(false);
        // Scroll back to original position
        m_scrollableArea.contentContainer.transform.localPosition = Vector3.zero;
        
        // Move awaken button to top so it doesn't get covered by pointer
        m_awakenButton.gameObject.SetActive(true);
        m_upgradeButton.gameObject.SetActive(false);
        Vector3 oldPos = m_awakenButton.transform.position;

        m_awakenButton.transform.position = TutorialManager.Instance.GetPosForHighlight(oldPos);

        // Pointing Effect
        pointer.Point( m_awakenButton.transform.position, false, true );

        // Scrolling stays off until this click, so the highlighted button cannot scroll away from
        // the pointer.
        yield return new WaitForClick( m_awakenButton.m_tk2dUIItem );

        // Renable scrolling
        m_scrollableArea.SetScrolling(true);

        // Unlock fairy B & C
        PlayerManager.Instance.UnlockFairy(CREATURE_TYPE.TypeB);
        PlayerManager.Instance.UnlockFairy(CREATURE_TYPE.TypeC);

        CheckLockState();

        // Move awaken button back to original position
        m_awakenButton.transform.position = oldPos;
        m_awakenButton.gameObject.SetActive(false);
        m_upgradeButton.gameObject.SetActive(true);

        pointer.Deactivate();
    }

    /// <summary>
    /// Highlights the upgrade button and waits for one click on it.
    /// </summary>
    public IEnumerator ClickPlayerCreatureUpgradeTutorial(){
        TutorialPointer pointer = TutorialManager.Instance.GetPointer();

        // Disable scrolling
        m_scrollableArea.SetScrolling(false);
        m_scrollableArea.contentContainer.transform.localPosition = Vector3.zero;

        // Move upgrade button to top so it doesn't get covered by pointer
        Vector3 oldPos = m_upgradeButton.transform.position;
        m_upgradeButton.transform.position = TutorialManager.Instance.GetPosForHighlight(oldPos);

        // Pointing Effect
        pointer.Point( m_upgradeButton.transform.position, false, true );

        // When the stored price exceeds the displayed gold, the step waits a second before
        // listening for the click.
        if(m_price > ((BigNumber)PlayerManager.Instance.m_displayGold))
        {
            // Slight wait before allowing tutorial to proceed
            yield return new WaitForSeconds(1f);
        }

        yield return new WaitForClick( m_upgradeButton.m_tk2dUIItem );

        // Renable scrolling
        m_scrollableArea.SetScrolling(true);

        // Move upgrade button back to original position
        m_upgradeButton.transform.position = oldPos;

        pointer.Deactivate();
    }

    /// <summary>
    /// Unlike the other steps, this one leaves scrolling enabled while it waits, after snapping the
    /// content back to the top.
    /// </summary>
    public IEnumerator ClickLearnAuraTutorial(){
        m_scrollableArea.contentContainer.transform.localPosition = Vector3.zero;
        TutorialPointer pointer = TutorialManager.Instance.GetPointer();
        Vector3 oldPos = m_auraButton.transform.position;
        m_auraButton.transform.position = TutorialManager.Instance.GetPosForHighlight(oldPos);

        pointer.Point( m_auraButton.transform.position, true, TutorialPointer.SPRITE_TYPE.Finger, true );
        
        yield return new WaitForClick( m_auraButton.m_tk2dUIItem );

        // Deactivate pointer        
        pointer.Deactivate();

        // Put aura button back in its original position
        m_auraButton.transform.position = oldPos;

    }

    public IEnumerator ClickToLevelUpToLearnFirstAura(){
        TutorialPointer pointer = TutorialManager.Instance.GetPointer();
        // Disable scrolling
        m_scrollableArea.SetScrolling(false);
        m_scrollableArea.contentContainer.transform.localPosition = Vector3.zero;

        // Move upgrade button to top so it doesn't get covered by pointer
        Vector3 oldPos = m_upgradeButton.transform.position;
        m_upgradeButton.transform.position = TutorialManager.Instance.GetPosForHighlight(oldPos);

        // Pointing Effect
        pointer.Point( m_upgradeButton.transform.position, false, TutorialPointer.SPRITE_TYPE.Finger, true );
        
        // Each click is one wait. The loop ends once the creature level reaches 10 and is skipped
        // entirely if it already has.
        while(CreatureManager.Instance.GetCreatureLevel() < 10){
            yield return new WaitForClick( m_upgradeButton.m_tk2dUIItem );
        }

        // Renable scrolling
        m_scrollableArea.SetScrolling(true);

        // Move upgrade button back to original position
        m_upgradeButton.transform.position = oldPos;

        pointer.Deactivate();
    }

    /// <summary>
    /// Highlights the reborn button for the prestige step and waits for its click.
    /// </summary>
    public IEnumerator HighlightLightUpButton(){
        TutorialPointer pointer = TutorialManager.Instance.GetPointer();
        // Disable scrolling
        m_scrollableArea.SetScrolling(false);
        // Scrolls to the prestige block rather than resetting the content to the top.
        m_scrollableArea.ScrollTo( m_prestigeLayout.transform );

        Vector3 oldPos = m_rebornButton.transform.position;
        m_rebornButton.transform.position = TutorialManager.Instance.GetPosForHighlight(oldPos);

        pointer.Point( m_rebornButton.transform.position, true, TutorialPointer.SPRITE_TYPE.Finger, true );

        yield return new WaitForClick( m_rebornButton.m_tk2dUIItem );
        // The button is put back right after the click, before scrolling is re-enabled.
        m_rebornButton.transform.position = oldPos;

        // Renable scrolling
        m_scrollableArea.SetScrolling(true);
        pointer.Deactivate();
    }

    #endregion
}
