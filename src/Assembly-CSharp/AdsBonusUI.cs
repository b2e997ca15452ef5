/*
 * Popup that offers a reward for watching a video ad, or, for the bird case, may instead ask the
 * player to rate the app. A caller first passes SetData the object that triggered the offer (a
 * BirdManager or a MonsterGoldBoostPowerUp) and a result callback. Open then uses that object's
 * runtime type to choose the icon, texts, analytics report and ad location. OnClickWatchAd asks
 * AdManager to play the video with SuccesfullyWatchedAds as its handler, which closes the popup
 * and passes the result to the stored callback. In the rate-me variant, declining or rating sets
 * PlayerManager.m_rateMe and saves, so the prompt is not offered again.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class AdsBonusUI : PopUpBase
{
    public tk2dSpriteData m_phoenixIconData;
    public tk2dTextMesh m_titleText;
    public tk2dTextMesh m_infoText;
    public IconText m_rateMeRewardTxt;
    public ShopButton m_adsButton;
    public CommonButton m_cancelButton;
    public CommonButton m_rateButton;
    public tk2dSprite m_iconSprite;
    /// <summary>
    /// Set by SetData and invoked at most once, because SuccesfullyWatchedAds clears it after the
    /// call.
    /// </summary>
    private Action<bool> m_storedAdCallback;
    /// <summary>
    /// Only the two ad branches of Open assign this. It selects the video passed to AdManager and
    /// whether click analytics are sent.
    /// </summary>
    private VideoAdsLocation m_videoAdsLocation;
    /// <summary>
    /// Runtime type of the object given to SetData picks the content branch in Open, so SetData has
    /// to run before Open.
    /// </summary>
    private UnityEngine.Object m_adType;
    /// <summary>
    /// True while the rate-app variant is showing. CheckForRateMe sets it and OnClickCancel clears
    /// it.
    /// </summary>
    private bool m_isRateMe;

    public override void Init()
    {
        m_adsButton.Init();
        m_cancelButton.Init();
        m_rateButton.Init();
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);

        base.gameObject.SetActive(true);

        if (m_adType is BirdManager)
        {
            m_iconSprite.SetSprite(m_phoenixIconData.m_collection, m_phoenixIconData.m_index);

            // CheckForRateMe has side effects: when it returns true it has already swapped the
            // buttons and texts to the rate-app variant. This branch therefore only fills in the
            // ad variant.
            if (!CheckForRateMe())
            {
                m_rateButton.gameObject.SetActive(false);
                m_adsButton.gameObject.SetActive(true);

                m_infoText.color = FontColorManager.GetColor(FONT_COLOR_TYPE.Description);

                m_titleText.SetText(ManagerBase<BirdManager>.Instance.GetBonusDataTitle());
                m_infoText.SetText(ManagerBase<BirdManager>.Instance.GetBonusDataInfo());

                m_videoAdsLocation = VideoAdsLocation.GOLDEN_BIRD;

                m_adsButton.SetText(Language.Get("ui_text_watch", "Game"));

                BirdManager bird = m_adType as BirdManager;

                // Shown-ad analytics depend on the bird's current bonus. Bonus kinds not listed
                // here report nothing.
                if (bird.m_curEffect.bonus == BirdManager.GoldenBirdBonus.GoldBig)
                {
                    ManagerBase<AnalyticsManager>.Instance.ReportAdsShown(AnalyticsAdsLocation.PhoenixLargeStardust);
                }
                else if (bird.m_curEffect.bonus == BirdManager.GoldenBirdBonus.GemBig)
                {
                    ManagerBase<AnalyticsManager>.Instance.ReportAdsShown(AnalyticsAdsLocation.PhoenixLargeDiamond);
                }
                else if (bird.m_curEffect.bonus == BirdManager.GoldenBirdBonus.SkillGoldenMonsterBoost)
                {
                    ManagerBase<AnalyticsManager>.Instance.ReportAdsShown(AnalyticsAdsLocation.SparklingUmbra);
                }
                else if (bird.m_curEffect.bonus == BirdManager.GoldenBirdBonus.SkillGold)
                {
                    ManagerBase<AnalyticsManager>.Instance.ReportAdsShown(AnalyticsAdsLocation.SoulLantern);
                }
            }
        }
        else if (m_adType is MonsterGoldBoostPowerUp)
        {
            MonsterGoldBoostPowerUp stardustPowerUp = ManagerBase<AbilityManager>.Instance.m_monsterGoldBoostPowerUp;

            m_rateButton.gameObject.SetActive(false);
            m_adsButton.gameObject.SetActive(true);

            m_titleText.SetText(Language.Get("ui_popup_goldboost_title", "Game"));

            MonsterGoldBoostPowerUpSettings monsterGoldBoostPowerUpSettings = ManagerBase<AbilityManager>.Instance.m_monsterGoldBoostPowerUp.m_powerUpSettings as MonsterGoldBoostPowerUpSettings;

            // A positive Beacon of Light modifier scales the boost and appends the total
            // percentage. For example, multiplier 2 and modifier 50 give (int)(2 * 1.5) = 3 and
            // the text " (x150%)". The int cast truncates, so 3 with modifier 25 gives 3.75, which
            // shows as 3.
            if (ManagerBase<GlobalStatsManager>.Instance.m_prestigeBonusBeaconOfLightModifier > 0)
            {
                m_infoText.color = FontColorManager.GetColor(FONT_COLOR_TYPE.Default);

                int goldGained = (int)(monsterGoldBoostPowerUpSettings.m_goldBoostMultiplier * (1 + (ManagerBase<GlobalStatsManager>.Instance.m_prestigeBonusBeaconOfLightModifier / 100f)));
                int totalPercentage = ManagerBase<GlobalStatsManager>.Instance.m_prestigeBonusBeaconOfLightModifier + 100;
                // Color codes switch to buff blue for the percentage, then back to the description
                // colour for any text that follows.
                string percentTxt = FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.StatBuffBlue) + " (x" + totalPercentage + "%)" + FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.Description);

                m_infoText.SetText(string.Format(Language.Get("ui_popup_goldboost_description", "Game"), goldGained, FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.Description), percentTxt));
            }
            else
            {
                int goldGained = monsterGoldBoostPowerUpSettings.m_goldBoostMultiplier;

                m_infoText.color = FontColorManager.GetColor(FONT_COLOR_TYPE.Description);

                // Empty strings fill the same two placeholders so one format string serves both
                // branches.
                m_infoText.SetText(string.Format(Language.Get("ui_popup_goldboost_description", "Game"), goldGained, string.Empty, string.Empty));
            }

            m_iconSprite.SetSprite(stardustPowerUp.m_powerUpSettings.m_iconSprite);

            m_videoAdsLocation = VideoAdsLocation.MONSTER_GOLD_BOOST;

            m_adsButton.SetText(Language.Get("ui_text_watchad", "Game"));
        }
    }

    public override void Focus()
    {
        
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);

        base.gameObject.SetActive(false);

        return true;
    }

    public void SetData(UnityEngine.Object adType, Action<bool> callback)
    {
        m_storedAdCallback = callback;
        m_adType = adType;
    }

    public void OnClickWatchAd()
    { 
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);

        // Click analytics are sent only for the golden bird, which mirrors the shown-ad reports
        // made in Open.
        if (m_videoAdsLocation == VideoAdsLocation.GOLDEN_BIRD)
        {
            BirdManager bird = m_adType as BirdManager;

            if (bird.m_curEffect.bonus == BirdManager.GoldenBirdBonus.GoldBig)
            {
                ManagerBase<AnalyticsManager>.Instance.ReportAdsClicked(AnalyticsAdsLocation.PhoenixLargeStardust);
            }
            else if (bird.m_curEffect.bonus == BirdManager.GoldenBirdBonus.GemBig)
            {
                ManagerBase<AnalyticsManager>.Instance.ReportAdsClicked(AnalyticsAdsLocation.PhoenixLargeDiamond);
            }
            else if (bird.m_curEffect.bonus == BirdManager.GoldenBirdBonus.SkillGoldenMonsterBoost)
            {
                ManagerBase<AnalyticsManager>.Instance.ReportAdsClicked(AnalyticsAdsLocation.SparklingUmbra);
            }
            else if (bird.m_curEffect.bonus == BirdManager.GoldenBirdBonus.SkillGold)
            {
                ManagerBase<AnalyticsManager>.Instance.ReportAdsClicked(AnalyticsAdsLocation.SoulLantern);
            }
        }

        // Whatever the outcome, SuccesfullyWatchedAds receives the result and forwards it to the
        // stored callback.
        ManagerBase<AdManager>.Instance.ShowVideoAds(m_videoAdsLocation, SuccesfullyWatchedAds);
    }

    /// <summary>
    /// Offers the rate prompt only if the feature flag is on, the player has not rated or declined,
    /// the stage is at least 20 and BirdManager allows it. If any check fails it returns false and
    /// changes nothing.
    /// </summary>
    private bool CheckForRateMe()
    {
        if (!BirdManager.m_rateMeEnable)
        {
            return false;
        }

        if (ManagerBase<PlayerManager>.Instance.m_rateMe)
        {
            return false;
        }

        if (ManagerBase<PlayerManager>.Instance.Stage < 20)
        {
            return false;
        }

        if (!ManagerBase<BirdManager>.Instance.m_allowToSpawnRateMePhoenix)
        {
            return false;
        }

        m_isRateMe = true;

        m_rateButton.gameObject.SetActive(true);
        m_adsButton.gameObject.SetActive(false);
        // The +50 shown here matches the 50 gems granted in OnClickRateUs.
        m_rateMeRewardTxt.SetText(" +" + 50, true, false);

        m_titleText.SetText(Language.Get("ui_popup_rateapp_title", "Game"));
        m_infoText.SetText(Language.Get("ui_popup_rateapp_desc", "Game"));

        return true;
    }

    public void OnClickCancel()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();

        // Declining marks the player as asked and saves at once, so CheckForRateMe returns false
        // from then on.
        if (m_isRateMe)
        {
            ManagerBase<PlayerManager>.Instance.m_rateMe = true;
            m_isRateMe = false;

            SaveSystem.SaveGame(false);
        }
    }

    /// <summary>
    /// Used as the AdManager result handler. It closes the popup whether or not the ad succeeded.
    /// </summary>
    public void SuccesfullyWatchedAds(bool success)
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();

        if (m_storedAdCallback != null)
        {
            m_storedAdCallback(success);
        }

        // Cleared so that a later result cannot call the same callback a second time.
        m_storedAdCallback = null;
    }

    public void OnClickRateUs()
    {
        // The m_rateMe check stops the gem reward from being granted twice. OnClickCancel then
        // sets the flag and saves before the store page opens.
        if (!ManagerBase<PlayerManager>.Instance.m_rateMe)
        {
            ManagerBase<PlayerManager>.Instance.AddGems(50, false);
            ManagerBase<CurrencyManager>.Instance.CreatePearlParticle(10, 50, this.transform.position, ManagerBase<StageManagerUI>.Instance.m_menuUI.m_panelTransform, true);

            OnClickCancel();
            Application.OpenURL("https://play.google.com/store/apps/details?id=com.evmevan.lightaway");
        }
    }
}
