/*
 * Each test starts a save past the tutorial, acts through menu and popup paths, and checks
 * StaffManager, VendorManager, OrbManager, PetManager, GuildManager and GlobalStatsManager. A
 * restart rebuilds the singletons, so references such as staffs and stats are fetched again after
 * starting from the same save. Paid items go through IAPAgent.SetPaidForTest, while gem and
 * light-seed costs are checked as exact differences from a known balance.
 */
using UnityEngine;
using Xunit;

// Staffs, the vendor and pets.
public class StaffTests
{
    const string StaffMenu = "StageManagerUI/m_menuUI/m_staffUI";

    [Fact]
    public void AStaffIsEquippedLevelledUpWithCopiesAndChosenFromTheQuickSlot()
    {
        string save = Play.NewSave();
        Play.StartPastTheTutorial(save);
        StaffManager staffs = ManagerBase<StaffManager>.Instance;
        GlobalStatsManager stats = ManagerBase<GlobalStatsManager>.Instance;
        // GetSpecificStaff is given the data of staff 3 and returns the staff instance that quick
        // slot 3 is expected to equip.
        Staff supercharge = staffs.GetSpecificStaff(staffs.GetStaff(3).m_data);
        Play.Click("StageManagerUI/m_menuUI/TabStaff");

        Play.Click("StageManagerUI/m_staffQuickSlotUI/StaffSlot3", "OnClick");
        Assert.Same(supercharge, staffs.m_currEquipStaff);
        // Equipping this staff adds 10 to charge damage.
        Assert.Equal(10, stats.m_allCreatureChargeDamageIncrease);

        // a restart equips the staff the save holds, with its ability
        SaveSystem.SaveGame(false);
        Play.Start(save, false);
        staffs = ManagerBase<StaffManager>.Instance;
        stats = ManagerBase<GlobalStatsManager>.Instance;
        // The equipped staff is read again from the reloaded manager, and the test expects its
        // bonus reapplied at start-up.
        supercharge = staffs.m_currEquipStaff;
        Assert.Equal(10, stats.m_allCreatureChargeDamageIncrease);
        Play.Click("StageManagerUI/m_menuUI/TabStaff");

        // The return value is dropped; the test expects this call and the main upgrade to bring
        // the staff to level 2 and its bonus from 10 to 20.
        staffs.GetSpecificStaff(supercharge.m_data);
        Play.Click(StaffMenu, "OnClickMainUpgrade");
        Assert.Equal(2, (int)supercharge.m_level);
        Assert.Equal(20, stats.m_allCreatureChargeDamageIncrease);

        // The first staff row equips staff 1, and the charge damage bonus drops to 0.
        Play.Click(StaffMenu + "/m_staffContent/m_staffItemUISample(Clone)", "OnClick");
        Assert.Same(staffs.GetStaff(1), staffs.m_currEquipStaff);
        Assert.Equal(0, stats.m_allCreatureChargeDamageIncrease);

        Play.Click(StaffMenu, "OnClickPurchaseStaff");
        Play.Click("StageManagerUI/m_spiritOfStaffUIPopup", "OnClickPurchase");
        // Without the paid flag the purchase fails with the error popup and the premium slot stays
        // unbought.
        Assert.True(Play.Shows("StageManagerUI/m_errorPopUp"));
        Assert.False(staffs.PurchasePremiumOrbSlot);
        IAPAgent.Instance.SetPaidForTest("com.evmevan.lightaway.spiritofthestaff");
        Play.Click("StageManagerUI/m_spiritOfStaffUIPopup", "OnClickPurchase");
        Engine.Run(3f);
        Assert.True(staffs.PurchasePremiumOrbSlot);
        Assert.True(Play.Shows(StaffMenu + "/m_staffContent/m_staffItemUISample(Clone)/m_iapBuffIcon"));
        Play.NoErrors();
    }

    const string Vendor = "StageManagerUI/m_shopUI/m_vendorShopUI";

    [Fact]
    public void TheVendorRefreshesItsOffersForGemsOrAnAdAndSellsThemForGems()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        VendorManager vendor = ManagerBase<VendorManager>.Instance;
        player.AddGems(1000, true);
        Play.Click("StageManagerUI/m_shopBtnUI");
        // Opening the shop must leave the vendor with exactly 3 offers.
        Assert.Equal(3, vendor.m_vendorList.Count);

        VendorItem old = vendor.m_vendorList.Find(item => item is VendorItemOrb);
        // A gem refresh costs 50 and must replace the orb offer with one of a different id.
        Play.Click(Vendor + "/m_refreshButton");
        Play.Click("StageManagerUI/m_refreshPromptPopUp", "OnClickPurchase");
        Assert.Equal(1000 - 50, (int)player.m_gem);
        Assert.DoesNotContain(vendor.m_vendorList, item => item is VendorItemOrb && item.Id == old.Id);

        // Ad refreshes repeat, up to 40 times, until both a staff and an orb are offered; ads cost
        // no gems, so the balance stays 950; if both never appear, FindIndex below gives -1 and
        // indexing throws.
        for (int i = 0; i < 40 && !(vendor.m_vendorList.Exists(item => item is VendorItemStaff) && vendor.m_vendorList.Exists(item => item is VendorItemOrb)); i++)
        {
            Play.Click(Vendor + "/m_refreshButton");
            Play.Click("StageManagerUI/m_refreshPromptPopUp", "OnClickWatchAds");
        }
        Assert.Equal(1000 - 50, (int)player.m_gem);

        int orb = vendor.m_vendorList.FindIndex(item => item is VendorItemOrb);
        Orb stone = ManagerBase<OrbManager>.Instance.GetOrb(vendor.m_vendorList[orb].Id);
        int stones = stone.m_orbCount;
        // Item buttons are numbered from 1, so the list index is raised by one.
        Play.Click(Vendor + "/ItemButton" + (orb + 1));
        Engine.Run(1f);
        Play.Click("StageManagerUI/m_orbPopUp", "OnClickPurchase");
        Assert.Equal(stones + 1, (int)stone.m_orbCount);
        Assert.True(Play.Shows("StageManagerUI/m_discoverOrbUI"));
        Engine.Run(1f);
        Play.Click("StageManagerUI/m_discoverOrbUI", "OnClickClose");

        int staff = vendor.m_vendorList.FindIndex(item => item is VendorItemStaff);
        Staff wand = ManagerBase<StaffManager>.Instance.GetStaff(vendor.m_vendorList[staff].Id);
        int copies = wand.m_staffCount;
        Play.Click(Vendor + "/ItemButton" + (staff + 1));
        Engine.Run(1f);
        Play.Click("StageManagerUI/m_staffPopUp", "OnClickPurchase");
        Assert.Equal(copies + 1, (int)wand.m_staffCount);
        Assert.True(Play.Shows("StageManagerUI/m_staffRewardUI"));
        // The orb cost 50 and the staff 300, so 1000 - 50 - 50 - 300 = 600 gems remain.
        Assert.Equal(1000 - 50 - 50 - 300, (int)player.m_gem);
        Play.NoErrors();
    }

    const string PetItem = "StageManagerUI/m_guildShopPopUp/m_petShopPage/m_petContainer/m_shopPetItemUISample(Clone)";

    [Fact]
    public void APetSkinIsBoughtWithLightSeedsEquippedAndUpgradedAndThePetGathersTapperFairyCharges()
    {
        string save = Play.NewSave();
        Play.StartPastTheTutorial(save);
        // The flag is saved before the restart, so the reloaded game starts with it set.
        ManagerBase<PetManager>.Instance.m_introToGetTapperFairy = true;
        SaveSystem.SaveGame(false);
        Play.Start(save, false);
        PetManager pets = ManagerBase<PetManager>.Instance;
        GuildManager guild = ManagerBase<GuildManager>.Instance;
        guild.AddLightSeed(1000, true);
        Assert.True(pets.m_playerPet.gameObject.activeInHierarchy);

        ManagerBase<StageManagerUI>.Instance.DisplayGuildShopPopUp(GuildShopPopUp.PAGE.Pet, StageManagerUI.POP_STYLE.Stack);
        // The test expects two OnClickBuy clicks to buy skin slot 2 for 300 light seeds.
        Play.Click(PetItem, "OnClickBuy");
        Play.Click(PetItem, "OnClickBuy");
        PetSkinSlot skin = pets.GetPetSkinSlot(2);
        Assert.True(skin.m_owned);
        Assert.Equal(1000 - 300, (int)guild.m_lightSeed);
        Assert.True(Play.Shows("StageManagerUI/m_petDiscoverUI"));
        Engine.Run(2f);
        Play.Click("StageManagerUI/m_petDiscoverUI", "OnClickClose");

        // Read before the upgrade, since the check subtracts the price paid at the old level.
        int cost = skin.UpgradeCost;
        Play.Click(PetItem, "OnClickUpgrade");
        Play.Click("StageManagerUI/m_petDetailUI", "OnClickUpgrade");
        Assert.Equal(2, (int)skin.m_level);
        Assert.Equal(1000 - 300 - cost, (int)guild.m_lightSeed);
        Play.Click("StageManagerUI/m_petDetailUI", "OnClickEquip");
        Assert.Same(skin, pets.m_currEquipSkin);
        // Equipping applies the skin's name to the pet's skeleton.
        Assert.Equal(skin.m_petData.SkinName, pets.m_playerPet.m_skeletonAnimation.Skeleton.Skin.Name);
        // the detail closes on the shop, whose row shows the new level
        Play.Click("StageManagerUI/m_petDetailUI", "OnClickClose");
        Assert.Equal("Lv. 2", Engine.Find(PetItem).GetComponent<ShopPetItemUI>().m_levelTxt.text);

        PerkItemChargeable tapperFairy = ManagerBase<AbilityManager>.Instance.m_tapperFairyPerk;
        int charge = tapperFairy.m_currCharge;
        // Waiting one charge duration plus a second must add exactly one tapper fairy charge.
        Engine.Run(pets.m_playerPet.m_chargeDuration + 1f);
        Assert.Equal(charge + 1, tapperFairy.m_currCharge);
        // The summon coroutine creates a PetSoul clone at once, and it must be gone after 3.5
        // seconds.
        pets.StartCoroutine(pets.PetSummonTapperFairyButton());
        Assert.NotNull(GameObject.Find("PetSoul(Clone)"));
        Engine.Run(3.5f);
        Assert.Null(GameObject.Find("PetSoul(Clone)"));
        Play.NoErrors();
    }
}
