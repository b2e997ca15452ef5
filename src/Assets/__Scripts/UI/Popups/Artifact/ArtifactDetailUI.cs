/*
 * Shows one artifact's details in a popup and lets the player pay gems to extract it back into
 * relics. SetData must run before Open, because Open, Focus and the click handlers all read the
 * stored artifact. Open subscribes two handlers to PlayerManager's m_gemObtained and Close
 * unsubscribes them, so the two calls must stay paired. Extraction takes two clicks: the first
 * switches the button into a confirm state, and the second sells the artifact. Any firing of
 * m_gemObtained re-checks whether the player can afford the cost, and it cancels a pending
 * confirmation.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class ArtifactDetailUI : PopUpBase
{
    public tk2dSprite m_iconSprite;
    public tk2dTextMesh m_nameTxt;
    public tk2dTextMesh m_levelTxt;
    public tk2dTextMesh[] m_currStatsList;
    public tk2dTextMesh m_descriptionTxt;
    public IconText m_extractTxt;
    public UpgradeButton m_extractButton;
    public IconText m_playerGemTxt;

    /// <summary>
    /// Artifact shown by the popup; SetData sets it, and PopulateInfo and UpdateButtonContent
    /// dereference it without a null check.
    /// </summary>
    private Artifact m_viewArtifact;
    private int m_relicCost;
    /// <summary>
    /// Gem price of extracting, recomputed by UpdateButtonContent from the artifact count and the
    /// viewed artifact's level.
    /// </summary>
    private int m_extractCost;
    /// <summary>
    /// Caller-supplied callback from SetData, invoked after an upgrade so the caller can refresh
    /// its own view.
    /// </summary>
    private Callback m_updateButtonContent;

    [Header("Confirmation Button")]
    public tk2dSpriteData m_extractSpriteData;
    public tk2dSpriteData m_confirmedSpriteData;
    public tk2dSlicedSprite m_extractButtonSprite;

    /// <summary>
    /// Two-click extract state; the setter also swaps the button sprite and label, so assigning it
    /// keeps the visuals in step with the flag.
    /// </summary>
    protected bool waitingConfirmation
    {
        get
        {
            return m_waitingConfirmation;
        }
        set
        {
            if (value)
            {
                m_extractButtonSprite.SetSprite(m_confirmedSpriteData);
                m_extractButton.SetText(Language.Get("ui_buttontext_confirm"));
            }
            else
            {
                m_extractButtonSprite.SetSprite(m_extractSpriteData);
                m_extractButton.SetText(Language.Get("ui_buttontext_extract"));
            }

            m_waitingConfirmation = value;
        }
    }

    private bool m_isGemObtainTxtAnimating = false;
    private bool m_waitingConfirmation = false;

    public override void Init()
    {
        // Goes through the property rather than the field so the button starts with the extract
        // sprite and label.
        waitingConfirmation = false;
        m_extractButton.Init();
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        waitingConfirmation = false;
        gameObject.SetActive(true);
        // Both handlers are added on every Open and removed in Close; a second Open without Close
        // would fire each one twice per event.
        ManagerBase<PlayerManager>.Instance.m_gemObtained += UpdateExtractPurchasable;
        ManagerBase<PlayerManager>.Instance.m_gemObtained += UpdateGemUsed;

        PopulateInfo();
        UpdateButtonContent();
        UpdatePlayerGemAvailable();
    }

    public override void Focus()
    {
        PopulateInfo();

        UpdateButtonContent();
        UpdatePlayerGemAvailable();
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        ManagerBase<PlayerManager>.Instance.m_gemObtained -= UpdateExtractPurchasable;
        ManagerBase<PlayerManager>.Instance.m_gemObtained -= UpdateGemUsed;
        gameObject.SetActive(false);
        return true;
    }

    public void SetData(Artifact artifact, Callback onClickUpgrade)
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        m_viewArtifact = artifact;
        m_updateButtonContent = onClickUpgrade;
    }

    /// <summary>
    /// Needs at least two entries in m_appliedStats and two text meshes in m_currStatsList, since
    /// indexes 0 and 1 are read unconditionally.
    /// </summary>
    public void PopulateInfo()
    {
        m_iconSprite.SetSprite(m_viewArtifact.IconSpriteName);
        m_nameTxt.text = m_viewArtifact.m_data.Name;
        m_levelTxt.text = "Lv. " + m_viewArtifact.m_level;

        List<Stat> pStats = m_viewArtifact.m_appliedStats;
        if (ManagerBase<GlobalStatsManager>.Instance.m_prestigeBonusArtifactDamage > 0)
        {
            // Bonus is added to 100 before being passed on, so a prestige bonus of 25 gives 125.
            int oriDmg = ManagerBase<GlobalStatsManager>.Instance.m_prestigeBonusArtifactDamage + 100;
            m_currStatsList[0].text = pStats[0].GetDescriptionWithBonus(FontColorManager.GetColor(FONT_COLOR_TYPE.StatBuffGreen), FontColorManager.GetColor(FONT_COLOR_TYPE.Default), oriDmg, FontColorManager.GetColor(FONT_COLOR_TYPE.StatBuffBlue));
        }
        else
        {
            m_currStatsList[0].text = pStats[0].GetDescription(FontColorManager.GetColor(FONT_COLOR_TYPE.StatBuffGreen), FontColorManager.GetColor(FONT_COLOR_TYPE.Default));
        }
        m_currStatsList[1].text = pStats[1].GetDescription(FontColorManager.GetColor(FONT_COLOR_TYPE.StatBuffGreen), FontColorManager.GetColor(FONT_COLOR_TYPE.Default));
        m_descriptionTxt.text = m_viewArtifact.m_data.Description;

        // The relic amount in the text comes from ArtifactManager's sell calculation for this
        // artifact, not from m_extractCost, which is in gems.
        string extractTxt = string.Format(Language.Get("ui_popup_artifact_textformat_relicgained"), ManagerBase<ArtifactManager>.Instance.CalculateSellArtifactRelicRegained(m_viewArtifact));
        m_extractTxt.SetText(extractTxt);
    }

    public void OnClickUpgrade()
    {
        if (m_relicCost > ManagerBase<PlayerManager>.Instance.m_relic)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);
            return;
        }

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);
        // Upgrades first, then deducts relics, then refreshes; the text and cost shown afterwards
        // reflect the new level.
        ManagerBase<ArtifactManager>.Instance.UpgradeArtifact(m_viewArtifact, 1, m_relicCost);
        ManagerBase<PlayerManager>.Instance.AddRelic(-m_relicCost);

        PopulateInfo();
        UpdateButtonContent();
        if (m_updateButtonContent != null)
        {
            m_updateButtonContent();
        }
    }


    public void OnClickExtract()
    {
        if (m_extractCost > ManagerBase<PlayerManager>.Instance.m_gem)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);
            // Shortfall passed to the not-enough-gems popup, for example a cost of 50 with 30 gems
            // gives 20.
            int gemRequire = (int)(m_extractCost - ManagerBase<PlayerManager>.Instance.m_gem);
            ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(gemRequire,StageManagerUI.POP_STYLE.SwitchKeep);
            return;
        }

        // First affordable click only arms confirmation and returns; nothing is spent until the
        // next click.
        if(waitingConfirmation == false)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);
            waitingConfirmation = true;
            return;
        }

        waitingConfirmation = false;

        // SellArtifact returns the relics actually regained, and that amount drives both the relic
        // grant and the particle effect.
        int reallyToGain = ManagerBase<ArtifactManager>.Instance.SellArtifact(m_viewArtifact);
        ManagerBase<PlayerManager>.Instance.AddRelic(reallyToGain, false);
        ManagerBase<CurrencyManager>.Instance.CreateRelicParticle(reallyToGain, transform.position + Vector3.up * 2.0f, ManagerBase<StageManagerUI>.Instance.m_menuUI.m_panelTransform);
        // Gems are deducted only after the sale, and the same cost is reported to analytics as a
        // sink.
        ManagerBase<PlayerManager>.Instance.AddGems(-m_extractCost);
        ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic(ResourceFlowType.Sink, ResourceCurrency.Diamond, m_extractCost,"Rune", "RuneExtract");
        // Drops the artifact from the menu's artifact list so the sold item no longer appears
        // there before the popup closes.
        ManagerBase<StageManagerUI>.Instance.m_menuUI.m_artifactUI.RemoveArtifact(m_viewArtifact);
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.RUNES_DISENCHANT);
        OnClickClose();
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    private void UpdatePlayerGemAvailable(bool animate = false)
    {
        // The flag stops a second punch tween from starting while one is running; OnComplete
        // clears it. The text itself is updated on every call.
        if (animate && !m_isGemObtainTxtAnimating)
        {
            m_playerGemTxt.transform.DOPunchScale(new Vector3(1.2f, 1.2f, 1f), 0.30f, 0, 1).OnComplete(() => { m_isGemObtainTxtAnimating = false; });
            m_isGemObtainTxtAnimating = true;
        }

        // Shows m_displayGem rather than m_gem.
        m_playerGemTxt.SetText(ManagerBase<PlayerManager>.Instance.m_displayGem.ToString());
    }

    private void UpdateGemUsed()
    {
        UpdatePlayerGemAvailable(true);
    }


    private void UpdateExtractPurchasable()
    {
        ObscuredInt currentGems = ManagerBase<PlayerManager>.Instance.m_gem;


        // When gems are short the button is disabled; otherwise a pending confirmation is
        // cancelled, and only with no confirmation pending is the button enabled.
        if (currentGems < m_extractCost)
        {
            m_extractButton.EnableButton(false);
        }
        else if (waitingConfirmation)
        {
            waitingConfirmation = false;
        }
        else
        {
            m_extractButton.EnableButton(true);
        }
    }

    public void UpdateButtonContent()
    {
        // Cost depends on how many artifacts the player owns and on this artifact's level, so it
        // is recomputed after upgrades and on every open or focus.
        m_extractCost = CalculationSystem.CalculateSellArtifactCost(ManagerBase<ArtifactManager>.Instance.ArtifactsCount, m_viewArtifact.m_level);

        m_extractButton.SetPriceText(m_extractCost.ToString());


        UpdateExtractPurchasable();
    }


}
