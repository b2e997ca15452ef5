/*
 * Checks runes and light stones through the menus: buying, upgrading and extracting a rune, the
 * constellation links from six runes, and light stones from the vendor, the daily loot and a
 * chest. BuyRune and Text are shared helpers. Each reads or clicks scene paths that must exist at
 * that moment.
 */
using UnityEngine;
using Xunit;

public class RuneTests
{
    const string Runes = "StageManagerUI/m_menuUI/m_artifactUI";
    const string Detail = "StageManagerUI/m_artifactDetailUI/";
    const string Constellation = "StageManagerUI/m_constellationUI/";

    /// <summary>
    /// Reads a tk2dTextMesh's text at the path; the object must be found and must carry that
    /// component.
    /// </summary>
    static string Text(string path)
    {
        return Engine.Find(path).GetComponent<tk2dTextMesh>().text;
    }

    /// <summary>
    /// Buys a rune and closes its discovery popup after 1 s, leaving the rune tab ready for the
    /// next buy.
    /// </summary>
    static void BuyRune()
    {
        Play.Click(Runes, "OnClickBuyArtifact");
        Engine.Run(1f);
        Play.Click("StageManagerUI/m_discoverArtifactUI", "OnClickClose");
    }

    [Fact]
    public void ARuneIsBoughtUpgradedAndExtractedForRelicsAndGems()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        ArtifactManager runes = ManagerBase<ArtifactManager>.Instance;
        // One rune costs 10 of the 100 relics, leaving 90.
        player.AddRelic(100, true);
        player.AddGems(100);

        Play.Click("StageManagerUI/m_menuUI/TabArtifact");
        BuyRune();
        Artifact rune = Assert.Single(runes.m_ownedArtifactsList);
        Assert.Equal(90, (int)player.m_relic);
        Play.Click(Runes + "/m_container/m_artifactItemUISample(Clone)", "OnClickItem");
        Assert.Equal("Lv. 1", Text(Detail + "m_levelTxt"));
        Assert.Equal(rune.m_data.Name, Text(Detail + "m_nameTxt"));
        Assert.Contains(rune.GetStats(true)[0].GetAmountString(), Text(Detail + "StatTxt1"));

        // Level 2 adds a second stat line, and the extract price reads 19.
        Play.Click(Detail, "OnClickUpgrade");
        Assert.Equal("Lv. 2", Text(Detail + "m_levelTxt"));
        Assert.Contains(rune.GetStats(true)[0].GetAmountString(), Text(Detail + "StatTxt1"));
        Assert.Contains(rune.GetStats(true)[1].GetAmountString(), Text(Detail + "StatTxt2"));
        Assert.Equal("19", Text(Detail + "m_extractButton/m_priceTxt/text"));

        // After the two extract clicks the rune is gone, relics are back to 100 and gems are 100 -
        // 19 = 81; the detail panel and the list item close.
        Play.Click(Detail, "OnClickExtract");
        Play.Click(Detail, "OnClickExtract");
        Assert.Empty(runes.m_ownedArtifactsList);
        Assert.Equal(100, (int)player.m_relic);
        Assert.Equal(81, (int)player.m_gem);
        Assert.False(Play.Shows(Detail));
        Assert.False(Play.Shows(Runes + "/m_container/m_artifactItemUISample(Clone)"));
        Play.NoErrors();
    }

    [Fact]
    public void TheConstellationShowsTheLinksOfTheRunesOwned()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        GlobalStatsManager stats = ManagerBase<GlobalStatsManager>.Instance;
        // 400 relics pay for the six buys; the constellation then reports four active links, each
        // of the two stats raised by 10, shown as "+ 10%".
        ManagerBase<PlayerManager>.Instance.AddRelic(400, true);
        Play.Click("StageManagerUI/m_menuUI/TabArtifact");
        for (int i = 0; i < 6; i++)
        {
            BuyRune();
        }

        Play.Click(Runes, "OnClickConstellation");
        Assert.Equal(4, ManagerBase<ArtifactManager>.Instance.m_activeLinks.Count);
        Assert.Equal(10, stats.m_constellationCriticalDamageIncrease);
        Assert.Equal(10, stats.m_constellationRelicGainIncrease);
        Assert.Equal("+ 10%", Text(Constellation + "allCritFlareValueText"));
        Assert.Equal("+ 10%", Text(Constellation + "allGoldValueText"));
        Assert.Equal(Color.white, Engine.Find(Constellation + "Line12/slicedSprite").GetComponent<tk2dSlicedSprite>().color);

        // Opening Rune1's details shows the info overlay with its title.
        Play.Click(Constellation + "Rune1", "OpenDetailInfo");
        Assert.True(Play.Shows(Constellation + "infoOverlay"));
        Assert.Equal("Rune of Might", Text(Constellation + "titleText"));
        Play.NoErrors();
    }

    [Fact]
    public void LightStonesFromTheVendorTheDailyLootAndAChestAreDiscoveredAndListed()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        OrbManager orbs = ManagerBase<OrbManager>.Instance;
        ManagerBase<PlayerManager>.Instance.AddGems(100, true);
        // The first vendor item that is a light stone offer.
        VendorItemOrb offer = (VendorItemOrb)ManagerBase<VendorManager>.Instance.m_vendorList.Find(item => item is VendorItemOrb);

        ManagerBase<StageManagerUI>.Instance.DisplayOrbPopUp(offer, StageManagerUI.POP_STYLE.Stack);
        Play.Click("StageManagerUI/m_orbPopUp", "OnClickPurchase");
        Engine.Run(1.5f);
        Assert.Equal(offer.Name, Text("StageManagerUI/m_discoverOrbUI/m_orbName"));
        Assert.Equal("x1", Text("StageManagerUI/m_discoverOrbUI/m_orbCountTxt"));
        Play.Click("StageManagerUI/m_discoverOrbUI", "OnClickClose");

        // The reward is granted directly; the stone is found by the name the discovery popup shows
        // and must then be owned.
        ManagerBase<DailyLootManager>.Instance.GetReward(new DailyLoot(1, DailyLoot.ITEM_TYPE.Orb));
        Engine.Run(1.5f);
        Orb daily = orbs.m_allOrbs.Find(orb => orb.m_data.Name == Text("StageManagerUI/m_discoverOrbUI/m_orbName"));
        Play.Click("StageManagerUI/m_discoverOrbUI", "OnClickClose");
        Assert.Contains(daily, orbs.m_ownedOrbList);

        // Every stone the chest yields must be among the owned ones.
        ChestPurchaseResult chest = ManagerBase<ChestManager>.Instance.PurchaseChest(ManagerBase<ShopManager>.Instance.m_chestItems[0]);
        Assert.NotEmpty(chest.m_orbList);
        Assert.All(chest.m_orbList, orb => Assert.Contains(orb, orbs.m_ownedOrbList));

        Play.Click("StageManagerUI/m_menuUI/TabStaff");
        Play.Click("StageManagerUI/m_menuUI/m_staffUI", "OnClickOrbDetail");
        // The detail list holds one item for every stone in m_allOrbs, owned or not; the first
        // item shows the first stone's name and count.
        Assert.Equal(orbs.m_allOrbs.Count, Engine.Find("StageManagerUI/m_orbDetailUI/m_container").transform.childCount);
        Play.Click("StageManagerUI/m_orbDetailUI/m_container/m_orbItemUISample(Clone)", "OnClickItem");
        Assert.Equal(orbs.m_allOrbs[0].m_data.Name, Text("StageManagerUI/m_orbDetailUI/m_nameTxt"));
        Assert.Equal("x" + orbs.m_allOrbs[0].m_orbCount, Text("StageManagerUI/m_orbDetailUI/m_quantityTxt"));
        Assert.NotEqual("", Text("StageManagerUI/m_orbDetailUI/StatTxt1"));
        Play.NoErrors();
    }
}
