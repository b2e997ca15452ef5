/*
 * Tests the shop popup: tab switching, paid gem packs, gem-bought chests and the free daily chest,
 * each from a save past the tutorial with the UI driven by paths under Shop. Real-money items
 * succeed only after IAPAgent.SetPaidForTest marks their product as paid, while gem items depend
 * on the PlayerManager gem count. Results are read from the managers and, for persistence, again
 * after restarting from the same save. OwnedOrbs and OwnedStaffs sum the counts over every orb and
 * staff, so chest rewards can be compared as totals taken before and after a purchase.
 */
using System;
using Parse;
using UnityEngine;
using Xunit;

public class ShopTests
{
    /// <summary>
    /// Root path of the shop popup; every path in this class is built on it.
    /// </summary>
    const string Shop = "StageManagerUI/m_shopUI";

    [Fact]
    public void TheShopButtonOpensTheShopAndItsTabsSwitch()
    {
        Play.StartPastTheTutorial(Play.NewSave());

        Play.Click("StageManagerUI/m_shopBtnUI");
        // Opening the shop lands on the chest tab, where the chest, vendor and perk sections show
        // together and the gem section stays hidden.
        Assert.True(Play.Shows(Shop + "/m_chestShopUI"));
        Assert.True(Play.Shows(Shop + "/m_vendorShopUI"));
        Assert.True(Play.Shows(Shop + "/m_perkShopUI"));
        Assert.False(Play.Shows(Shop + "/m_gemShopUI"));

        Play.Click(Shop, "OnClickGemTab");
        // The path names a runtime clone of the sample row, so it is only found once the gem tab
        // has filled its container.
        Assert.True(Play.Shows(Shop + "/m_gemShopUI/m_contentContainer/m_gemShopItemUISample(Clone)"));
        Assert.False(Play.Shows(Shop + "/m_chestShopUI"));
        Assert.False(Play.Shows(Shop + "/m_perkShopUI"));

        Play.Click(Shop, "OnClickPremiumTab");
        Assert.True(Play.Shows(Shop + "/m_premiumShopUI"));
        Assert.False(Play.Shows(Shop + "/m_gemShopUI"));

        Play.Click(Shop, "OnClickChestTab");
        Assert.True(Play.Shows(Shop + "/m_chestShopUI/m_chestContainer/m_chestShopItemUISample(Clone)"));
        Assert.True(Play.Shows(Shop + "/m_vendorShopUI"));
        Assert.False(Play.Shows(Shop + "/m_premiumShopUI"));
        Play.NoErrors();
    }

    [Fact]
    public void GemsAreRefusedUnpaidAndAddedAndSavedWhenPaid()
    {
        string save = Play.NewSave();
        Play.StartPastTheTutorial(save);
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        int gems = player.m_gem;
        string gemItem = Shop + "/m_gemShopUI/m_contentContainer/m_gemShopItemUISample(Clone)";
        Play.Click("StageManagerUI/m_shopBtnUI");
        Play.Click(Shop, "OnClickGemTab");

        // With no paid flag the purchase fails: the error popup shows and the gems stay unchanged;
        // the popup is closed so the next click reaches the shop again.
        Play.Click(gemItem, "OnClickPurchase");
        Assert.True(Play.Shows("StageManagerUI/m_errorPopUp"));
        Assert.Equal(gems, (int)player.m_gem);
        Play.Click("StageManagerUI/m_errorPopUp", "OnClickConfirm");

        // Marks this product as paid, so the same click now succeeds and adds 180 gems.
        IAPAgent.Instance.SetPaidForTest("com.evmevan.lightaway.gems1");
        Play.Click(gemItem, "OnClickPurchase");
        Assert.Equal(gems + 180, (int)player.m_gem);
        Assert.True(Play.Shows("StageManagerUI/m_gemPurchasePopUp"));
        Play.NoErrors();

        // Restarting from the same save and finding the 180 gems proves the purchase was saved.
        Play.Start(save, false);
        Assert.Equal(gems + 180, (int)ManagerBase<PlayerManager>.Instance.m_gem);
    }

    [Fact]
    public void AGoldChestBoughtWithGemsGivesOrbsAndStaffsAndTooFewGemsOpenTheGemOffer()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        string chestItem = Shop + "/m_chestShopUI/m_chestContainer/m_chestShopItemUISample(Clone)";
        Play.Click("StageManagerUI/m_shopBtnUI");

        // too few gems: the gem offer opens
        player.AddGems(499 - player.m_gem, true);
        Play.Click(chestItem, "OnClickPurchase");
        Assert.True(Play.Shows("StageManagerUI/m_chestPopUp"));
        // The chest popup opens even with too few gems; the shortfall only shows on confirm, and
        // the chest popup must stay open behind the gem offer, since it is confirmed again below.
        Play.Click("StageManagerUI/m_chestPopUp", "OnConfirmPurchase");
        Assert.True(Play.Shows("StageManagerUI/m_notEnoughGemPopUp"));
        Play.Click("StageManagerUI/m_notEnoughGemPopUp", "OnClickClose");

        // One more gem makes 500; the owned totals are read before confirming so the rewards can
        // be counted as differences.
        player.AddGems(1, true);
        int ownedOrbs = OwnedOrbs();
        int ownedStaffs = OwnedStaffs();
        Play.Click("StageManagerUI/m_chestPopUp", "OnConfirmPurchase");
        // Six seconds of engine time let the opening finish so the discover popup is shown.
        Engine.Run(6f);
        Assert.Equal(0, (int)player.m_gem);
        ChestDiscoverUI discover = ManagerBase<StageManagerUI>.Instance.m_chestDiscoverPopUp;
        Assert.True(discover.gameObject.activeInHierarchy);
        int orbs = 0, staffs = 0;
        foreach (OrbPurchaseItemUI orb in discover.orbFrame.GetComponentsInChildren<OrbPurchaseItemUI>())
        {
            // Each amount text is parsed from its second character on, so it must be one prefix
            // character followed by digits; any other format makes int.Parse throw.
            orbs += int.Parse(orb.m_amountTxt.text.Substring(1));
        }
        foreach (StaffPurchaseItemUI staff in discover.staffFrame.GetComponentsInChildren<StaffPurchaseItemUI>())
        {
            staffs += int.Parse(staff.m_amountTxt.text.Substring(1));
        }
        // The gold chest shows 5 orbs and 3 staffs in total, and the owned totals rise by the same
        // amounts, so the rewards are both displayed and granted.
        Assert.Equal(5, orbs);
        Assert.Equal(3, staffs);
        Assert.Equal(ownedOrbs + 5, OwnedOrbs());
        Assert.Equal(ownedStaffs + 3, OwnedStaffs());
        Play.Click("StageManagerUI/m_chestDiscoverPopUp", "OnClickClose");
        Assert.False(Play.Shows("StageManagerUI/m_chestDiscoverPopUp"));
        Play.NoErrors();
    }

    [Fact]
    public void TheFreeDailyChestIsClaimedThenItsTimerRunsAndAnAdShortensIt()
    {
        string save = Play.NewSave();
        Play.StartPastTheTutorial(save);
        ChestPopUp chestPopUp = ManagerBase<StageManagerUI>.Instance.m_chestPopUp;
        Play.Click("StageManagerUI/m_shopBtnUI");

        Play.Click(Shop + "/m_chestShopUI/m_chestDailyShopItem", "OnClickPurchase");
        Assert.True(Play.Shows("StageManagerUI/m_chestPopUp/m_claimButton"));
        int ownedOrbs = OwnedOrbs();
        Play.Click("StageManagerUI/m_chestPopUp", "OnConfirmPurchase");
        Engine.Run(6f);
        Assert.True(Play.Shows("StageManagerUI/m_chestDiscoverPopUp"));
        Assert.Equal(ownedOrbs + 1, OwnedOrbs());
        Play.Click("StageManagerUI/m_chestDiscoverPopUp", "OnClickClose");
        // Only the first seven characters are compared: a fresh eight-hour cooldown that has run
        // for less than ten seconds reads 07:59:5x.
        Assert.Equal("07:59:5", ManagerBase<StageManagerUI>.Instance.m_shopUI.m_chestShopUI.m_chestDailyShopItem.m_cooldownTxt.text.Substring(0, 7));

        Play.Click(Shop + "/m_chestShopUI/m_chestDailyShopItem", "OnClickPurchase");
        Assert.True(Play.Shows("StageManagerUI/m_chestPopUp/m_adsButton"));
        // The ad takes an hour off, so the time button reads 06:59:5x.
        Play.Click("StageManagerUI/m_chestPopUp", "OnClickAdButton");
        Assert.Equal("06:59:5", chestPopUp.m_timeButton.m_texts[0].text.Substring(0, 7));
        SaveSystem.SaveGame(false);

        // seven hours later the chest is ready again
        ParseServer.ClockOffset = TimeSpan.FromHours(7) + TimeSpan.FromMinutes(1);
        Play.Start(save, false);
        Assert.True(ManagerBase<ChestManager>.Instance.IsReadyToClaim());
        Play.Click("StageManagerUI/m_shopBtnUI");
        Play.Click(Shop + "/m_chestShopUI/m_chestDailyShopItem", "OnClickPurchase");
        Assert.True(Play.Shows("StageManagerUI/m_chestPopUp/m_claimButton"));
        Play.NoErrors();
    }

    /// <summary>
    /// Sums the counts over every orb in OrbManager, giving 0 for an empty list.
    /// </summary>
    static int OwnedOrbs()
    {
        int count = 0;
        foreach (Orb orb in ManagerBase<OrbManager>.Instance.m_allOrbs)
        {
            count += orb.m_orbCount;
        }
        return count;
    }

    /// <summary>
    /// Same sum over every staff in StaffManager.
    /// </summary>
    static int OwnedStaffs()
    {
        int count = 0;
        foreach (Staff staff in ManagerBase<StaffManager>.Instance.m_allStaffs)
        {
            count += staff.m_staffCount;
        }
        return count;
    }
}
