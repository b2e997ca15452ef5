/*
 * Checks reward prompts: the phoenix bonus and its premium ad prompt, the rating offer, the
 * cross-promo shown on leaving pause panels, and the daily loot with its final chest. Tests click
 * UI paths and read the log that Play collects, matching the ad and store entries written there.
 */
using UnityEngine;
using Xunit;

public class RewardTests
{
    /// <summary>
    /// Phoenixes are cloned under the bird container, so their clicks use this path.
    /// </summary>
    const string Phoenix = "BirdContainer/GoldenBird(Clone)";

    [Fact]
    public void ThePhoenixFliesByAndGivesItsBonusOrTheAdPromptForThePremiumOne()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        BirdManager birds = ManagerBase<BirdManager>.Instance;
        Transform infoBar = ManagerBase<StageManagerUI>.Instance.m_infoBarUI.m_container;
        // At progress 60, waits up to 60 s for a phoenix; one click counts once and adds one bonus
        // to the info bar.
        ManagerBase<PlayerManager>.Instance.m_progress = 60;
        for (int i = 0; i < 60 && !Play.Shows(Phoenix); i++)
        {
            Engine.Run(1f);
        }

        Play.Click(Phoenix, "OnClick");
        Assert.Equal(1, birds.GoldenBirdClickCount);
        Assert.Equal(1, infoBar.childCount);

        // past the advanced fairies a phoenix may carry a premium bonus, and the sixth plain one in a row surely does
        ManagerBase<PlayerManager>.Instance.m_progress = 500;
        // Spawns and clicks a phoenix every 3 s until the ad bonus popup shows, at most 8 times,
        // and then the current effect must be a premium one.
        for (int i = 0; i < 8 && !Play.Shows("StageManagerUI/m_adsBonusUI"); i++)
        {
            Engine.Run(3f);
            birds.SpawnGoldenBird();
            Play.Click(Phoenix, "OnClick");
        }
        Assert.Contains(birds.m_curEffect, birds.m_settings.premiumBonuses);
        int bonuses = infoBar.childCount;
        // Watching the ad closes the popup, adds one more info bar bonus, and logs the rewarded
        // entry.
        Play.Click("StageManagerUI/m_adsBonusUI", "OnClickWatchAd");

        Assert.False(Play.Shows("StageManagerUI/m_adsBonusUI"));
        Assert.Equal(bonuses + 1, infoBar.childCount);
        Assert.Contains("[Ads] rewarded_GOLDEN_BIRD", Play.Log.ToString());
        Play.NoErrors();
    }

    [Fact]
    public void RatingTheGameOpensTheStorePageAndGivesGems()
    {
        string save = Play.NewSave();
        Play.StartPastTheTutorial(save);
        ManagerBase<PlayerManager>.Instance.m_progress = 500;
        SaveSystem.SaveGame(false);
        Play.Start(save, false);
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        BirdManager birds = ManagerBase<BirdManager>.Instance;
        // the game ships with the prompt switched off; a chest opened once lets a premium phoenix ask
        BirdManager.m_rateMeEnable = true;
        try
        {
            birds.m_allowToSpawnRateMePhoenix = true;
            for (int i = 0; i < 8 && !Play.Shows("StageManagerUI/m_adsBonusUI"); i++)
            {
                Engine.Run(3f);
                birds.SpawnGoldenBird();
                Play.Click(Phoenix, "OnClick");
            }
            // The rating offer replaces the ad button in the same popup.
            Assert.True(Play.Shows("StageManagerUI/m_adsBonusUI/m_rateButton"));
            Assert.False(Play.Shows("StageManagerUI/m_adsBonusUI/m_adsButton"));
            int gems = player.m_gem;

            // Rating closes the popup, adds 50 gems, sets m_rateMe and logs the opening of the
            // store page.
            Play.Click("StageManagerUI/m_adsBonusUI", "OnClickRateUs");

            Assert.False(Play.Shows("StageManagerUI/m_adsBonusUI"));
            Assert.Equal(gems + 50, (int)player.m_gem);
            Assert.True(player.m_rateMe);
            Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.evmevan.lightaway", Play.Log.ToString());
            Play.NoErrors();
        }
        finally
        {
            BirdManager.m_rateMeEnable = false;
        }
    }

    [Fact]
    public void ClosingAPausePanelShowsTheCrossPromoAndMoreGamesShowsOurGames()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        Play.Click("StageManagerUI/m_settingsBtnUI");
        Play.Click("StageManagerUI/m_pauseMenuUIPopUp", "OpenSettingsPanel");
        // Opening a settings panel logs no cross-promo; closing it logs the promo played to the
        // end and returns to the main panel.
        Assert.DoesNotContain("[Ads] crosspromo_PAUSE_MENU", Play.Log.ToString());

        Play.Click("StageManagerUI/m_pauseMenuUIPopUp", "OnClickClose");
        Assert.Contains("[Ads] crosspromo_PAUSE_MENU: watched to the end", Play.Log.ToString());
        Assert.True(Play.Shows("StageManagerUI/m_pauseMenuUIPopUp/m_mainPanel"));

        // More Games logs its own cross-promo entry.
        Play.Click("StageManagerUI/m_pauseMenuUIPopUp", "OpenMoreGamesPanel");
        Assert.Contains("[Ads] crosspromo_MORE_GAMES: watched to the end", Play.Log.ToString());
        Play.NoErrors();
    }

    [Fact]
    public void TheDailyLootOpensOnStartAndFromThePauseMenuAndTheLastBottleGivesTheChest()
    {
        string save = Play.NewSave();
        Play.StartPastTheTutorial(save);
        ManagerBase<PlayerManager>.Instance.m_progress = 200;
        DailyLootManager loot = ManagerBase<DailyLootManager>.Instance;
        // Every bottle but the first is already claimed, at progress 200, so after the restart one
        // claim finishes the set.
        for (int i = 1; i < loot.m_lootList.Count; i++)
        {
            loot.m_lootList[i].m_claimed = true;
        }
        SaveSystem.SaveGame(false);
        Play.Start(save, false);
        loot = ManagerBase<DailyLootManager>.Instance;

        // the day's popup opens on start, under the dress mission
        Play.Click("StageManagerUI/m_avatarMissionPopUp", "OnClickClose");
        Assert.True(Play.Shows("StageManagerUI/m_dailyLootRewardUI"));
        Play.Click("StageManagerUI/m_dailyLootRewardUI", "OnClickClose");
        Play.Click("StageManagerUI/m_settingsBtnUI");
        Play.Click("StageManagerUI/m_pauseMenuUIPopUp", "OpenDailyLootRewardPanel");
        Assert.True(Play.Shows("StageManagerUI/m_dailyLootRewardUI"));

        // The reward kind varies, so any of three discover popups counts; with all bottles claimed
        // the chest button appears.
        Play.Click("StageManagerUI/m_dailyLootRewardUI/m_lootItemSample");
        Assert.True(loot.m_lootList[0].m_claimed);
        Assert.True(Play.Shows("StageManagerUI/m_gemDiscoverUI") || Play.Shows("StageManagerUI/m_discoverOrbUI") || Play.Shows("StageManagerUI/m_staffRewardUI"));
        Assert.True(Play.Shows("StageManagerUI/m_dailyLootRewardUI/m_chestButton"));

        // The chest opens the chest discovery and resets the open loot count to 0.
        Play.Click("StageManagerUI/m_dailyLootRewardUI", "OnClickChest");
        Assert.True(Play.Shows("StageManagerUI/m_chestDiscoverPopUp"));
        Assert.Equal(0, loot.OpenLootCount);
        Play.NoErrors();
    }
}
