/*
 * Popup for collecting gold earned while the player was offline. It has two panels chosen by
 * uiType: a plain offline gold view, and an offline progression view that also shows the stages
 * before and after. SetUIType must be called before Open, which resets the ad state and buttons,
 * shows the matching panel and fills its text. A successful rewarded ad adds half the uncollected
 * gold as a bonus, swaps both panels' buttons to the ad-confirm button and shows the boosted
 * total. Collecting by button, or closing after an ad while gold remains, passes the bonus to
 * StageManager.CollectOfflineGold.
 */
using UnityEngine;

using DG.Tweening;

public class ReturnGoldUI : PopUpBase
{
    [Header("Offline Gold")]
    public GameObject offlineGoldPanel;

    // Offline gold amount
    public IconText m_goldTxt;
    public tk2dTextMesh m_titleTxt;
    public tk2dTextMesh m_descriptionTxt;
    public GameObject m_goldBoostIcon;

    public CommonButton m_adConfirmButton;
    public CommonButton m_collectButton;
    public CommonButton m_adButton;


    [Header("Offline Progression")]
    public GameObject offlineProgressionPanel;

    public IconText m_opGoldTxt;
    public tk2dTextMesh m_opTitleTxt;
    public tk2dTextMesh m_opDescriptionTxt;
    public tk2dTextMesh m_opBeforeStageTxt;
    public tk2dTextMesh m_opAfterStageTxt;

    public CommonButton m_opAdConfirmButton;
    public CommonButton m_opCollectButton;
    public CommonButton m_opAdButton;

    /// <summary>
    /// Set only by a successful ad callback and cleared in Open; Close checks it to pay out after
    /// an ad.
    /// </summary>
    private bool m_watchAd = false;

    /// <summary>
    /// Ad bonus handed to CollectOfflineGold; Open resets it to zero, so a collect without an ad
    /// passes no bonus.
    /// </summary>
    ObscuredBigNumber m_adRewardExtraGold = default(ObscuredBigNumber);

    private UIType uiType;

    public override void Init()
    {
        m_adConfirmButton.Init();
        m_collectButton.Init();
        m_adButton.Init();

        m_titleTxt.text = Language.Get( "ui_popup_offlinegold_title" );
        m_descriptionTxt.text = Language.Get( "ui_popup_offlinegold_desc" );

        m_opTitleTxt.text = Language.Get( "ui_popup_offlineprogress_title" );
        m_opDescriptionTxt.text = Language.Get( "ui_popup_offlineprogress_desc" );

        gameObject.SetActive( false );
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX( AudioDefination.ICON_OPEN );

        m_watchAd = false;

        gameObject.SetActive( true );

        // Only one panel is visible at a time; any type other than OfflineGold shows the
        // progression panel.
        bool _OfflineGold = ( uiType == UIType.OfflineGold );
        offlineGoldPanel.SetActive( _OfflineGold );
        offlineProgressionPanel.SetActive( !_OfflineGold );

        // Both panels' buttons are reset to collect and watch-ad because a previous ad may have
        // left them swapped.
        m_adButton.gameObject.SetActive( true );
        m_collectButton.gameObject.SetActive( true );
        m_adConfirmButton.gameObject.SetActive( false );

        m_opAdButton.gameObject.SetActive( true );
        m_opCollectButton.gameObject.SetActive( true );
        m_opAdConfirmButton.gameObject.SetActive( false );

        m_adRewardExtraGold = BigNumber.ZERO;
        PopulateInfo();
    }

    public override void Focus()
    {
        PopulateInfo();
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX( AudioDefination.ICON_CLOSE );

        gameObject.SetActive( false );

        // After a successful ad, closing still pays out while uncollected gold remains, including
        // the bonus.
        if (m_watchAd && ManagerBase<PlayerManager>.Instance.m_uncollectedOfflineGold > BigNumber.ZERO)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX( AudioDefination.ICON_OPEN );

            ManagerBase<StageManager>.Instance.CollectOfflineGold(transform.position, m_adRewardExtraGold);
        }

        return true;
    }

    public void SetUIType( UIType type )
    {
        uiType = type;
    }

    private void PopulateInfo()
    {
        switch ( uiType )
        {
            case UIType.OfflineGold:            PopulateOfflineGoldInfo();       break;
            case UIType.OfflineProgression:     PopulateOfflineProgressionInfo();break;
        }
    }

    private void PopulateOfflineGoldInfo()
    {
        BigNumber totalGold = ManagerBase<PlayerManager>.Instance.m_uncollectedOfflineGold;
        

        // The skill-tree bonus is shown only as a label. For example, 25 appends " (x125%)" in the
        // buff color, and the displayed total itself is not multiplied here.
        if ( ManagerBase<GlobalStatsManager>.Instance.m_skillTreeIdleGoldIncrease > 0 )
        {
            int buffRate = ManagerBase<GlobalStatsManager>.Instance.m_skillTreeIdleGoldIncrease + 100;
            string colorCode = FontColorManager.GetColorCodeTK2D( FONT_COLOR_TYPE.StatBuffBlue ) + " (x" + buffRate + "%)";

            m_goldTxt.SetText( CalculationSystem.ValueToString( totalGold ) + colorCode );
        }
        else
        {
            m_goldTxt.SetText( CalculationSystem.ValueToString( totalGold ) );
        }
    }

    private void PopulateOfflineProgressionInfo()
    {
        BigNumber totalGold = ManagerBase<PlayerManager>.Instance.m_uncollectedOfflineGold;

        m_opGoldTxt.SetText( CalculationSystem.ValueToString( totalGold ) );
        m_opBeforeStageTxt.text = ManagerBase<PlayerManager>.Instance.OfflineProgressLevelBefore.ToString();
        m_opAfterStageTxt.text = ManagerBase<PlayerManager>.Instance.OfflineProgressLevelAfter.ToString();
    }

    public void OnClickGoldCollect()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX( AudioDefination.ICON_OPEN );

        ManagerBase<PlayerManager>.Instance.m_uncollectedOfflineGold = 
                ManagerBase<PlayerManager>.Instance.m_uncollectedOfflineGold.ToBigNumber();

        ManagerBase<StageManager>.Instance.CollectOfflineGold(transform.position, m_adRewardExtraGold);
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    public void OnClickWatchAd()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX( AudioDefination.ICON_OPEN );

        ManagerBase<AnalyticsManager>.Instance.ReportAdsClicked( AnalyticsAdsLocation.LumiIdleStardust );
        // Everything in the callback runs only when the ad reports success; otherwise the popup is
        // left unchanged.
        ManagerBase<AdManager>.Instance.ShowVideoAds( VideoAdsLocation.RETURN_IDLE_GOLD, delegate(bool success) {
            if ( success )
            {
                // Hides the side return-gold button once the ad bonus has been granted.
                ManagerBase<StageManagerUI>.Instance.DisplayReturnGoldButton( false );
                m_watchAd = true;
                BigNumber totalGold = ManagerBase<PlayerManager>.Instance.m_uncollectedOfflineGold;
                // The bonus is half the uncollected gold; e.g. 1000 uncollected gives 500 extra
                // and a shown total of 1500.
                m_adRewardExtraGold = totalGold * 0.5f;

                m_adConfirmButton.gameObject.SetActive( true );
                m_collectButton.gameObject.SetActive( false );
                m_adButton.gameObject.SetActive( false );


                m_opAdConfirmButton.gameObject.SetActive( true );
                m_opCollectButton.gameObject.SetActive( false );

                m_opAdButton.gameObject.SetActive( false );

                // Both panels' buttons are swapped, but the boosted total is written only to the
                // gold text of the active panel.
                IconText usedText = (uiType == UIType.OfflineGold) ? m_goldTxt : m_opGoldTxt;
                
                if ( ManagerBase<GlobalStatsManager>.Instance.m_skillTreeIdleGoldIncrease > 0 )
                {
                    int buffRate = ManagerBase<GlobalStatsManager>.Instance.m_skillTreeIdleGoldIncrease + 100;
                    string colorCode = FontColorManager.GetColorCodeTK2D( FONT_COLOR_TYPE.StatBuffBlue ) + " (x" + buffRate + "%)";
                    usedText.SetText( CalculationSystem.ValueToString( totalGold + m_adRewardExtraGold ) + colorCode );
                }
                else
                {
                    usedText.SetText( CalculationSystem.ValueToString( totalGold + m_adRewardExtraGold ) );
                }
            }
        } );
    }

    public void OnClickAdGoldCollect()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX( AudioDefination.ICON_OPEN );

        ManagerBase<PlayerManager>.Instance.m_uncollectedOfflineGold = 
                ManagerBase<PlayerManager>.Instance.m_uncollectedOfflineGold.ToBigNumber();

        // By this point m_adRewardExtraGold holds the bonus set in the ad callback.
        ManagerBase<StageManager>.Instance.CollectOfflineGold( transform.position, m_adRewardExtraGold );
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    /// <summary>
    /// Selects which panel Open shows and which PopulateInfo branch runs.
    /// </summary>
    public enum UIType
    {
        OfflineGold,
        OfflineProgression
    }
}
