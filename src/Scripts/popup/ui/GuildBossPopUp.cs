/*
 * Guild boss lobby popup. Init builds 20 ranking rows and 25 buff dots once from hidden samples.
 * Open subscribes OnGetBossData to GuildManager.m_onUpdateGuildBossUI and fills the boss state,
 * ranking and buff info, and Close unsubscribes. The view switches between an alive panel and a
 * defeated panel. Coroutines ticking once per second count down the fight cooldown, the boss
 * respawn and the buff decay. When one finishes, it either repopulates the view or asks
 * GuildManager for fresh boss data. Each timer is started only while its handle is null, so
 * repeated refreshes do not stack duplicate timers. Both fight buttons end in
 * StageManager.SetupToGuildBossMode. The gem route, and the regular route when
 * IsGuildFuncResumable is true, first go through EnterGuildBossFight and play the buff effect
 * inside its callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GuildBossPopUp : PopUpBase
{
    public tk2dTextMesh m_damageTxt;
    public IconText m_trophyIconTxt;

    [Header("Defeated Panel")] 
    public GameObject m_defeatedPanel;
    public tk2dTextMesh m_respawnTimerTxt;
    
    [Header("Alive Panel")] 
    public GameObject m_alivePanel;
    public tk2dSlicedSprite m_bossHpSprite;
    public tk2dTextMesh m_bossHpTxt;
    public tk2dTextMesh m_fightStateTxt;
    public GameObject m_chestIconGO;
    public ButtonBase m_fightButton;
    public ShopButton m_fightAgainButton;
    public tk2dTextMesh m_fightTokenTxt;
    
    [Header("MemberRankingPanel")] 
    public float m_yGap = 1f;
    public GameObject m_memberRankingItemUISample;
    public tk2dUIScrollableArea m_scrollableArea;
    public GameObject m_memberRankingContentPanel;
    
    [Header("Guild Buff Panel")]
    public GameObject m_guildBuffPanel;
    public GameObject m_buffDotContainer;
    public GameObject m_buffDotSample;
    public float m_buffDotGap = 1f;
    public tk2dTextMesh m_buffPetDamageTxt;
    public tk2dTextMesh m_buffTimerTxt;
    public ParticleSystem m_addBuffParticle;
    
    private List<GuildBuffDotItemUI> m_guildBuffDotItemUIList = new List<GuildBuffDotItemUI>();
    private List<MemberRankingItemUI> m_memberRankingItemUIList = new List<MemberRankingItemUI>();
    private float m_maxHpSpriteX = 1f;
    private Coroutine m_fightBossTimerCoroutine;
    private Coroutine m_respawnTimerCoroutine;
    private Coroutine m_guildBuffTimerCoroutine;
    
    /// <summary>
    /// Setting this also enables or disables the fight-again button, with the opposite value.
    /// </summary>
    private bool WaitingForConfirmation
    {
        get { return m_waitingForConfirmation; }
        set
        {
            m_waitingForConfirmation = value;
            m_fightAgainButton.EnableButton(!m_waitingForConfirmation); 
        }
    }
    private bool m_waitingForConfirmation;
    
    public override void Init()
    {
        // The popup is active only while the templates are measured and cloned, and it ends
        // hidden. m_maxHpSpriteX stores the full width of the HP sprite, which PopulateInfo later
        // scales by the health ratio.
        gameObject.SetActive(true);
        m_fightButton.Init();
        m_fightAgainButton.Init();
        m_maxHpSpriteX = m_bossHpSprite.dimensions.x;
        
        m_fightAgainButton.SetText(ManagerBase<GuildManager>.Instance.m_guildFightAgainBaseCost.ToString());
        PopulateItemUI();
        PopulateGuildBuffItemUI();
        
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        ManagerBase<GuildManager>.Instance.m_onUpdateGuildBossUI += OnGetBossData;
        gameObject.SetActive(true);
        
        PopulateInfo();
        PopulateRankingInfo();
        PopulateGuildBuffInfo();
    }

    private void PopulateGuildBuffItemUI()
    {
        m_buffDotSample.gameObject.SetActive(true);

        // Dot i is placed i × m_buffDotGap to the right of the sample in local space.
        for (int i = 0; i < 25; i++)
        {
            GameObject panel = Instantiate(m_buffDotSample, m_buffDotContainer.transform);
            panel.transform.localPosition = m_buffDotSample.transform.localPosition + Vector3.right * i * m_buffDotGap;

            GuildBuffDotItemUI itemUI = panel.GetComponent<GuildBuffDotItemUI>();
            m_guildBuffDotItemUIList.Add(itemUI);
        }

        m_buffDotSample.gameObject.SetActive(false);
    }

    private void PopulateItemUI()
    {
        m_memberRankingItemUISample.SetActive(true);
        
        // Rows are stacked m_yGap apart downward. The content length is recalculated after the
        // sample is hidden, so the scroll area measures only the clones.
        for (int i = 0; i < 20; i++)
        {
            GameObject panel = Instantiate(m_memberRankingItemUISample, m_memberRankingContentPanel.transform);
            panel.transform.position = m_memberRankingItemUISample.transform.position + Vector3.down * (i * m_yGap);

            MemberRankingItemUI itemUI = panel.GetComponent<MemberRankingItemUI>();
            m_memberRankingItemUIList.Add(itemUI);
        }

        m_memberRankingItemUISample.SetActive(false);
        m_scrollableArea.CalculateContentLength();
    }

    public override void Focus()
    {
    }

    /// <summary>
    /// Deactivating the GameObject stops its coroutines in Unity, so the handles are cleared here
    /// to let the next Open restart the timers.
    /// </summary>
    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        ManagerBase<GuildManager>.Instance.m_onUpdateGuildBossUI -= OnGetBossData;
        
        gameObject.SetActive(false);

        m_fightBossTimerCoroutine = null;
        m_respawnTimerCoroutine = null;
        m_guildBuffTimerCoroutine = null;
        
        return true;
    }

    private void PopulateRankingInfo()
    {
        var memberRanking = ManagerBase<GuildManager>.Instance.m_memberRanking;

        // Rows are filled in ranking order. Rows beyond the ranking count are cleared, and members
        // past the 20th row are not shown.
        for (int i = 0; i < m_memberRankingItemUIList.Count; i++)
        {
            if (i < memberRanking.Count)
            {
                // The third argument marks the row that belongs to the local member.
                m_memberRankingItemUIList[i].Init(memberRanking[i].m_name, memberRanking[i].m_totalDamage,
                    memberRanking[i].m_id == ManagerBase<GuildManager>.Instance.MyMember.m_memberId);
            }
            else
            {
                m_memberRankingItemUIList[i].ClearInfo();
            }
        }
    }

    private void OnGetBossData()
    {
        PopulateInfo();
        PopulateRankingInfo();
        PopulateGuildBuffInfo();
    }
    
    private void PopulateInfo()
    {
        UpdatePetDamageInfo();
        m_trophyIconTxt.SetText(string.Format("{0}", ManagerBase<GuildManager>.Instance.MyGuild.m_guildTrophyCount));

        if (ManagerBase<GuildManager>.Instance.IsGuildBossAlive)
        {
            // The buff panel sits at local Y 0.68 when the boss is alive and at 0.5 when it is
            // defeated.
            m_guildBuffPanel.transform.SetLocalPositionY(0.68f);
            m_alivePanel.SetActive(true);
            m_defeatedPanel.SetActive(false);
            
            var guildBoss = ManagerBase<GuildManager>.Instance.MyGuildBoss;
            
            m_bossHpTxt.text = guildBoss.BossHealthTxtFormat;
            // The width is scaled by the health ratio: a ratio of 0.4 with a full width of 2 gives
            // 0.8.
            m_bossHpSprite.dimensions = new Vector2(guildBoss.BossHealthRatio * m_maxHpSpriteX, m_bossHpSprite.dimensions.y);

            // During the cooldown, the fight-again button replaces the fight button, and
            // FightBossTimerRoutine writes the countdown into m_fightStateTxt.
            if (!ManagerBase<GuildManager>.Instance.CanFightBoss)
            {
                if (m_fightBossTimerCoroutine == null)
                {
                    m_fightBossTimerCoroutine = StartCoroutine(FightBossTimerRoutine());
                }
                m_fightStateTxt.transform.SetLocalPositionX(0f);
                m_fightButton.gameObject.SetActive(false);
                m_fightAgainButton.gameObject.SetActive(true);
                m_fightTokenTxt.text = string.Format(
                    Language.Get("ui_popup_guildboss_fighttoken", "Guild"));
            }
            else
            {
                m_chestIconGO.SetActive(true);
                m_fightStateTxt.transform.SetLocalPositionX(0.22f);
                m_fightStateTxt.text = Language.Get("ui_popup_guildboss_claimchest", "Guild");

                m_fightButton.gameObject.SetActive(true);
                m_fightAgainButton.gameObject.SetActive(false);
            }
        }
        else
        {
            m_guildBuffPanel.transform.SetLocalPositionY(0.5f);
            
            // The respawn countdown runs only if it is not already running, so repeated data
            // refreshes do not restart it.
            if (m_respawnTimerCoroutine == null)
            {
                m_respawnTimerCoroutine = StartCoroutine(RespawnTimerRoutine());
            }
            
            m_alivePanel.SetActive(false);
            m_defeatedPanel.SetActive(true);
        }
    }

    private void PopulateGuildBuffInfo()
    {
        var buffLevel = ManagerBase<GuildManager>.Instance.GuildBuffLevel;
        
        for (int i = 0 ; i < m_guildBuffDotItemUIList.Count ; i++)
        {
            // Dots with an index below the buff level are lit: level 3 lights dots 0, 1 and 2.
            if (buffLevel > i)
            {
                m_guildBuffDotItemUIList[i].SetActivate(true);
            }
            else
            {
                m_guildBuffDotItemUIList[i].SetActivate(false);
            }
        }

        // Only the newest lit dot gets the decay animation, and only while the boss is alive.
        if (ManagerBase<GuildManager>.Instance.IsGuildBossAlive && buffLevel > 0)
        {
            m_guildBuffDotItemUIList[buffLevel - 1].SetDecayAnim();
        }
        
        m_buffPetDamageTxt.text = ManagerBase<GuildManager>.Instance.MyGuildBoss.GuildBuffDamageTxtFormat;

        if (ManagerBase<GuildManager>.Instance.IsGuildBossAlive)
        {
            if (buffLevel > 0)
            {
                m_buffTimerTxt.gameObject.SetActive(true);
                if (m_guildBuffTimerCoroutine == null)
                {
                    m_guildBuffTimerCoroutine = StartCoroutine(GuildBuffTimerRoutine());
                }
            }
            else
            {
                m_buffTimerTxt.gameObject.SetActive(false);
            }
        }
        else
        {
            m_buffTimerTxt.gameObject.SetActive(false);
        }
    }
    
    private void UpdatePetDamageInfo()
    {
        m_damageTxt.text = ManagerBase<GuildManager>.Instance.GetPetBuffDamageTxtFormat();
    }

    public void OnClickFight()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);
        
        // When IsGuildFuncResumable is false, the popup switches straight to boss mode without
        // calling EnterGuildBossFight or playing the buff effect.
        if (!ManagerBase<TutorialManager>.Instance.IsGuildFuncResumable)
        {
            ManagerBase<StageManager>.Instance.SetupToGuildBossMode();
        }
        else
        {
            ManagerBase<GuildManager>.Instance.EnterGuildBossFight(() =>
            {
                AddGuildBuffEffect();
                ManagerBase<StageManager>.Instance.SetupToGuildBossMode();
            });
        }
    }

    public void OnClickFightAgain()
    {
        // Both the cost and the displayed gems are truncated to int. Example: with a cost of 50
        // and 30 gems, the not-enough popup is asked for 20.
        var cost = (int)ManagerBase<GuildManager>.Instance.m_guildFightAgainBaseCost;
        
        if ((int)ManagerBase<PlayerManager>.Instance.m_displayGem < cost)
        {
            var requiredGem = cost - (int) ManagerBase<PlayerManager>.Instance.m_displayGem;
            ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(requiredGem, StageManagerUI.POP_STYLE.Stack);
            return;
        }

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);
        // The flag is set before the request. The gem deduction, the analytics event and the save
        // happen only inside the success callback.
        ManagerBase<GuildManager>.Instance.m_enterWithDiamonds = true;
        ManagerBase<GuildManager>.Instance.EnterGuildBossFight(() =>
        {
            ManagerBase<PlayerManager>.Instance.AddGems(-cost, true);
            ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic(ResourceFlowType.Sink, ResourceCurrency.Diamond, cost, "Guild", "GuildBossFightAgain");
            AddGuildBuffEffect();
            ManagerBase<StageManager>.Instance.SetupToGuildBossMode();
            SaveSystem.SaveGame(true);
        });
    }

    public void OnClickInfo()
    {
    }

    private void AddGuildBuffEffect()
    {
        // Stops every timer and any pending damage-text update, then clears the handles so that a
        // later PopulateInfo can start them again.
        StopAllCoroutines();
        m_fightBossTimerCoroutine = null;
        m_guildBuffTimerCoroutine = null;
        m_respawnTimerCoroutine = null;
        
        var buffLevel = ManagerBase<GuildManager>.Instance.GuildBuffLevel;
        
        for (int i = 0 ; i < m_guildBuffDotItemUIList.Count ; i++)
        {
            if (buffLevel > i)
            {
                m_guildBuffDotItemUIList[i].SetActivate(true);
            }
            else
            {
                m_guildBuffDotItemUIList[i].SetActivate(false);
            }
        }
        
        // At level 0 the dots are all unlit and no particle plays.
        if (buffLevel == 0)
        {
            return;
        }

        // The newest dot is switched off and then on again, and the particle is placed at its
        // position, 1 unit lower on z.
        var currBuffDot = m_guildBuffDotItemUIList[buffLevel - 1];
        currBuffDot.SetActivate(false);
        
        var particlePos = currBuffDot.transform.position;
        particlePos.z -= 1f;
        
        currBuffDot.SetActivate(true);
        m_addBuffParticle.transform.position = particlePos;
        m_addBuffParticle.Play();
        // The buff text changes to GetBuffDamageTxtFormat now, and the pet damage label is
        // refreshed 0.2s later.
        m_buffPetDamageTxt.text = ManagerBase<GuildManager>.Instance.GetBuffDamageTxtFormat();
        
        StartCoroutine(UpdateDamageTxtRoutine(buffLevel));
    }

    IEnumerator UpdateDamageTxtRoutine(int buffLevel)
    {
        yield return new WaitForSeconds(0.2f);
        UpdatePetDamageInfo();
    }
    
    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    IEnumerator GuildBuffTimerRoutine()
    {
        // Updates the buff timer text once per second until the decay timer is reached, then asks
        // GuildManager for fresh boss data and clears its handle.
        var guildBoss = ManagerBase<GuildManager>.Instance.MyGuildBoss;
        while (true)
        {
            if (guildBoss.HasBuffDecayTimerReached)
            {
                break;
            }

            m_buffTimerTxt.text = ManagerBase<GuildManager>.Instance.MyGuildBoss.GuildBuffTimerTxtFormat;
            yield return new WaitForSeconds(1f);
        }
        
        ManagerBase<GuildManager>.Instance.GetGuildBossData();
        m_guildBuffTimerCoroutine = null;
    }

    IEnumerator RespawnTimerRoutine()
    {
        var boss = ManagerBase<GuildManager>.Instance.MyGuildBoss;
        
        // The text is set before the loop, so it shows even when the boss is already respawnable
        // on the first check.
        m_respawnTimerTxt.text = ManagerBase<GuildManager>.Instance.MyGuildBoss.BossRespawnTimerTxtFormat;
        
        while (true)
        {
            if (boss.IsBossRespawnable)
            {
                break;
            }

            m_respawnTimerTxt.text = ManagerBase<GuildManager>.Instance.MyGuildBoss.BossRespawnTimerTxtFormat;
            yield return new WaitForSeconds(1f);
        }
        ManagerBase<GuildManager>.Instance.GetGuildBossData();
        m_respawnTimerCoroutine = null;
    }
    
    IEnumerator FightBossTimerRoutine()
    {
        while (true)
        {
            // When the cooldown ends, PopulateInfo takes the can-fight branch and swaps the
            // buttons back, and then the handle is cleared.
            if (ManagerBase<GuildManager>.Instance.CanFightBoss)
            {
                break;
            }
            m_fightStateTxt.text = string.Format(
                Language.Get("ui_popup_guildboss_fightcooldown", "Guild"),
                ManagerBase<GuildManager>.Instance.FightBossCooldownTxtFormat,
                FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.StatYellow));
            yield return new WaitForSeconds(1f);
        }
        
        PopulateInfo();
        m_fightBossTimerCoroutine = null;
    }
    
    /// <summary>
    /// Tutorial step, run as a coroutine. It moves the fight button to the position TutorialManager
    /// returns for highlighting, points at it, and waits for a click on its UI item. It then
    /// restores the original position and deactivates the pointer.
    /// </summary>
    public IEnumerator HighLightFightButton()
    {
        var pointer = ManagerBase<TutorialManager>.Instance.GetPointer();
        var oldPos = m_fightButton.transform.position;
        m_fightButton.transform.position = ManagerBase<TutorialManager>.Instance.GetPosForHighlight(oldPos);
        
        pointer.Point(m_fightButton.transform.position, true, true);
        yield return new WaitForClick(m_fightButton.m_tk2dUIItem);
        
        m_fightButton.transform.position = oldPos;
        pointer.Deactivate();
    }
}
