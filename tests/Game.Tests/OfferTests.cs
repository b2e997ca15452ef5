/*
 * Checks paid offers through IAPAgent. A purchase whose product was not marked with SetPaidForTest
 * must show the error popup and grant nothing. A marked purchase must grant its gold, gems,
 * materials or flag. StartAt saves a strong player at a given progress. KillAnUmbra taps until
 * that progress changes, which is what brings the stage offers out. The restore test buys on one
 * fresh save and restores on a second.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class OfferTests
{
    [Fact]
    public void PacksAreOfferedAtTheirStagesWithTheirTimersAndOnlyAPaidOneIsGiven()
    {
        // At progress 451, neither offer button shows until an umbra falls.
        StartAt(451);
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        Assert.False(Play.Shows("StageManagerUI/m_starterPack1Button") || Play.Shows("StageManagerUI/m_stardustStormButton"));
        KillAnUmbra();

        Play.Click("StageManagerUI/m_starterPack1Button");
        Engine.Run(2f);
        // Two seconds after opening, the starter pack's timer must read between 01:59:50 and
        // 01:59:59.
        Assert.Matches("ui_text_timeleft: 01:59:5[0-9]", ManagerBase<StageManagerUI>.Instance.m_starterPack1PopUp.m_timeLeftTxt.text);
        // This product was not marked paid, so the purchase must fail with the error popup and
        // leave the offer button up.
        Play.Click("StageManagerUI/m_starterPack1PopUp", "OnClickPurchase");

        Assert.True(Play.Shows("StageManagerUI/m_errorPopUp"));
        Assert.True(Play.Shows("StageManagerUI/m_starterPack1Button"));
        Play.Click("StageManagerUI/m_errorPopUp", "OnClickConfirm");

        Play.Click("StageManagerUI/m_stardustStormButton");
        // The storm's gold is computed before buying. The check below accepts any gain at or above
        // that amount, since the three seconds of play may add more.
        BigNumber storm = ManagerBase<AbilityManager>.Instance.m_stardustStormPowerUp.CalculateGoldAmount();
        BigNumber gold = player.m_gold;
        // After the paid purchase, the storm's button must disappear while the starter pack's
        // button stays.
        IAPAgent.Instance.SetPaidForTest("com.evmevan.lightaway.starduststorm");
        Play.Click("StageManagerUI/m_stardustStormPopUp", "OnClickPurchase");
        Engine.Run(3f);

        Assert.True((BigNumber)player.m_gold - gold >= storm);
        Assert.False(Play.Shows("StageManagerUI/m_stardustStormButton"));
        Assert.True(Play.Shows("StageManagerUI/m_starterPack1Button"));
        Play.NoErrors();
    }

    [Fact]
    public void TheDiamondAngelSubscriptionIsBoughtAndItsDailyGemsClaimed()
    {
        StartAt(191);
        PlayerManager player = ManagerBase<PlayerManager>.Instance;

        Play.Click("StageManagerUI/m_diamondAngelOfferButtonUI");
        // The first buy is unpaid and refused. The second, made after marking the product paid,
        // goes through, and its premium reward popup is closed.
        Play.Click("StageManagerUI/m_diamondAngelOfferPopUp", "OnClickBuy");
        Assert.True(Play.Shows("StageManagerUI/m_errorPopUp"));
        Assert.False(ManagerBase<DailyGemManager>.Instance.IsPurchased);
        Play.Click("StageManagerUI/m_errorPopUp", "OnClickConfirm");

        IAPAgent.Instance.SetPaidForTest("com.evmevan.lightaway.dailygem");
        Play.Click("StageManagerUI/m_diamondAngelOfferPopUp", "OnClickBuy");
        Engine.Run(2f);
        Play.Click("StageManagerUI/m_premiumRewardUI", "OnClickClose");
        Engine.Run(1f);

        Assert.True(ManagerBase<DailyGemManager>.Instance.IsPurchased);
        // Once subscribed, the daily claim shows x100 and adds exactly 100 gems, after which it is
        // no longer ready to claim.
        Assert.Equal("x100", ManagerBase<StageManagerUI>.Instance.m_dailyGemUI.m_rewardTxt.text);
        int gems = player.m_gem;
        Play.Click("StageManagerUI/m_dailyGemUI", "OnClickClaim");
        Engine.Run(3f);

        Assert.Equal(gems + 100, (int)player.m_gem);
        Assert.False(ManagerBase<DailyGemManager>.Instance.IsReadyToClaim());
        Play.NoErrors();
    }

    [Fact]
    public void LightSeedsAreBoughtWithGemsAndThePaidSpecialDailyPackGivesItsMaterials()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        GuildManager guild = ManagerBase<GuildManager>.Instance;
        player.AddGems(60, true);
        int gems = player.m_gem;
        // today's pack as the guild's server sends it when the guild loads
        guild.m_guildShopBundleIAPObjectId = "pack1";
        // The pack ends five hours after the server's time, so the shop's timer must start with 04
        // or 05.
        guild.m_guildShopMatBundleIAPEndTime = TimeManager.Instance.ServerUtcTime.AddHours(5);
        // The pack holds one bundle of amount 3, and the test expects that amount added to
        // m_playerMaterials[3].
        guild.m_guildShopMaterialBundleIAPList.Add(new GuildShopMaterialBundleIAP(new Dictionary<string, object> { { "matType", 0 }, { "rarity", 2 }, { "amount", 3 } }));
        ManagerBase<ShopManager>.Instance.UpdateSpecialDailyPack();
        // the guild's shop button
        ManagerBase<StageManagerUI>.Instance.DisplayGuildShopPopUp(GuildShopPopUp.PAGE.Material, StageManagerUI.POP_STYLE.Stack);
        string page = "StageManagerUI/m_guildShopPopUp/m_materialShopPage";

        // The two light seed purchases together must cost 50 gems and bring the light seeds to
        // 500. The purchase popup that shows must hide itself within four seconds.
        Play.Click(page + "/m_lightSeedScrollableArea/Content/m_shopLightSeedItemUISample(Clone)", "OnClickBuy");
        Play.Click(page + "/m_lightSeedScrollableArea/Content/m_shopLightSeedItemUISample(Clone)", "OnClickBuy");
        Assert.Equal(gems - 50, (int)player.m_gem);
        Assert.Equal(500, (int)guild.m_lightSeed);
        Assert.True(Play.Shows("StageManagerUI/m_lightSeedPurchasePopUp"));
        Engine.Run(4f);
        Assert.False(Play.Shows("StageManagerUI/m_lightSeedPurchasePopUp"));

        Assert.Matches("0[45]:[0-9]{2}:[0-9]{2}", ManagerBase<StageManagerUI>.Instance.m_guildShopPopUp.m_materialShopPage.m_shopMatBundleIAPItemUI.m_timeTxt.text);
        int epic = guild.m_playerMaterials[3].m_quantity;
        // Unpaid first, the bundle is refused with the error popup and no materials change. Once
        // paid, it adds 3 and opens the chest reward popup.
        Play.Click(page + "/m_shopMatBundleIAPItemUI", "OnClickBuy");
        Assert.True(Play.Shows("StageManagerUI/m_errorPopUp"));
        Assert.Equal(epic, (int)guild.m_playerMaterials[3].m_quantity);
        Play.Click("StageManagerUI/m_errorPopUp", "OnClickConfirm");

        IAPAgent.Instance.SetPaidForTest("com.evmevan.lightaway.specialdailypack");
        Play.Click(page + "/m_shopMatBundleIAPItemUI", "OnClickBuy");
        Engine.Run(1f);
        Assert.Equal(epic + 3, (int)guild.m_playerMaterials[3].m_quantity);
        Assert.True(Play.Shows("StageManagerUI/m_guildChestRewardUI"));
        Play.NoErrors();
    }

    [Fact]
    public void ARestoreGivesANewInstallTheNonConsumablesBoughtBeforeButNotTheGems()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        Play.Click("StageManagerUI/m_menuUI/TabAutoCreature");
        Play.Click("StageManagerUI/m_menuUI/m_autoCreatureUI", "OnClickUpgradeLanternButton");
        IAPAgent.Instance.SetPaidForTest("com.evmevan.lightaway.lumicrownlantern");
        Play.Click("StageManagerUI/m_lumiLanterPremiumUIPopUp", "OnClickPurchase");
        IAPAgent.Instance.SetPaidForTest("com.evmevan.lightaway.gems1");
        // The gem pack is bought straight through ShopManager, alongside the lantern bought
        // through its popup.
        ManagerBase<ShopManager>.Instance.RequestItemPurchase(ManagerBase<ShopManager>.Instance.FindItem("com.evmevan.lightaway.gems1"), CloudSaveManager.Instance.UserId, null);
        Assert.True(ManagerBase<CreatureManager>.Instance.PurchasedLumiCrownLantern);

        // A second fresh save stands for the new install, where the lantern flag starts false. The
        // restore must set it and show the reward popup while the gem count stays where it was.
        Play.StartPastTheTutorial(Play.NewSave());
        int gems = ManagerBase<PlayerManager>.Instance.m_gem;
        Assert.False(ManagerBase<CreatureManager>.Instance.PurchasedLumiCrownLantern);
        Play.Click("StageManagerUI/m_shopBtnUI");
        Play.Click("StageManagerUI/m_shopUI", "OnClickPremiumTab");
        Play.Click("StageManagerUI/m_shopUI/m_premiumShopUI/m_restorePurchaseItem", "OnClickRestore");
        Engine.Run(2f);

        Assert.True(ManagerBase<CreatureManager>.Instance.PurchasedLumiCrownLantern);
        Assert.True(Play.Shows("StageManagerUI/m_premiumRewardUI"));
        Assert.Equal(gems, (int)ManagerBase<PlayerManager>.Instance.m_gem);
        Play.NoErrors();
    }

    // a player past the new player's tutorial and the story's stage encounters, strong enough to fell an umbra in a few taps
    static void StartAt(int progress)
    {
        // Marks the story encounters done, calls UpgradeCreature with 300 and sets the progress.
        // It then saves and restarts without a server reset so the game loads that state.
        string save = Play.NewSave();
        Play.StartPastTheTutorial(save);
        TutorialManager tutorial = ManagerBase<TutorialManager>.Instance;
        tutorial.m_cottageFound = tutorial.m_unlockFirstChest = tutorial.m_turtieEatenByErebus = tutorial.m_saveTurtie = tutorial.m_introStardustLantern = true;
        ManagerBase<CreatureManager>.Instance.UpgradeCreature(300);
        ManagerBase<PlayerManager>.Instance.m_progress = progress;
        SaveSystem.SaveGame(false);
        Play.Start(save, false);
    }

    static void KillAnUmbra()
    {
        // At most 50 taps, stopping as soon as progress changes, then six seconds of run so
        // whatever follows the kill can appear.
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        int progress = player.m_progress;
        for (int i = 0; i < 50 && player.m_progress == progress; i++)
        {
            Play.Tap(0, 1);
        }
        Engine.Run(6f);
    }
}
