/*
 * Drives the game through its UI from a fresh save to check dresses: equipping one from the avatar
 * panel, upgrading and crafting guild dresses with materials and light seeds, and the avatar
 * missions that begin at stage 20 and reward a dress. Each test starts the game, grants resources
 * through the managers directly, clicks UI paths, advances simulated time with Engine.Run so timed
 * steps finish, then asserts on manager state and shown text and ends with Play.NoErrors.
 * StartAtStage20 saves and restarts twice so the mission manager reads the new progress on load.
 */
using UnityEngine;
using Xunit;

public class AvatarTests
{
    /// <summary>
    /// Path of the dress item cloned into the guild shop's dress page; the tests click methods on
    /// it by name.
    /// </summary>
    const string ShopDress = "StageManagerUI/m_guildShopPopUp/m_dressShopPage/m_dressContainer/m_shopDressItemUISample(Clone)";
    const string Missions = "StageManagerUI/m_avatarMissionPopUp";

    [Fact]
    public void TheDressingRoomOpensFromTheAvatarButtonAndThePauseMenuAndChangesTheDress()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        AvatarManager avatars = ManagerBase<AvatarManager>.Instance;
        Spine.Skeleton player = ManagerBase<PlayerManager>.Instance.m_player.m_skeletonAnimation.Skeleton;
        // Gives the player head dress 2 before the dressing room opens, so the head gear tab has a
        // dress to list and equip.
        avatars.GetNewDress(2, DressData.DRESS_TYPE.Head);

        // The pause menu route is checked first: settings, then its dressing panel button, which
        // must show the avatar panel; both popups are closed before the avatar button route is
        // tried.
        Play.Click("StageManagerUI/m_settingsBtnUI");
        Play.Click("StageManagerUI/m_pauseMenuUIPopUp", "OpenDressingPanel");
        Assert.True(Play.Shows("StageManagerUI/m_avatarUI"));
        Play.Click("StageManagerUI/m_avatarUI", "OnClickClose");
        Play.Click("StageManagerUI/m_pauseMenuUIPopUp", "OnClickClose");

        Play.Click("StageManagerUI/m_avatarButtonUI");
        Play.Click("StageManagerUI/m_avatarUI", "OnClickHeadGearTab");
        Assert.Equal(avatars.GetDress(2, DressData.DRESS_TYPE.Head).m_dressData.Name, Engine.Find("StageManagerUI/m_avatarUI/m_avatarItemSample(Clone)/m_avatarName").GetComponent<tk2dTextMesh>().text);
        // The skin is taken before the click so that the later NotSame shows that equipping
        // replaced the skeleton's skin object.
        Spine.Skin skin = player.Skin;
        Play.Click("StageManagerUI/m_avatarUI/m_avatarItemSample(Clone)");

        Assert.Equal(2, avatars.GetEquipDress(DressData.DRESS_TYPE.Head).m_dressData.m_id);
        // Equipping a head dress leaves the body dress at id 1.
        Assert.Equal(1, avatars.GetEquipDress(DressData.DRESS_TYPE.Body).m_dressData.m_id);
        Assert.NotSame(skin, player.Skin);
        Play.NoErrors();
    }

    [Fact]
    public void AnOwnedGuildDressIsUpgradedFromItsDetailWithMaterials()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        GuildManager guild = ManagerBase<GuildManager>.Instance;
        Dress hood = ManagerBase<AvatarManager>.Instance.GetNewDress(3, DressData.DRESS_TYPE.Head);
        GlobalStatsManager stats = ManagerBase<GlobalStatsManager>.Instance;
        int damage = stats.m_allCreatureDamageIncrease;
        // Five, two and one of materials 1 to 3; the upgrade is expected to use all five of
        // material 1, as the last assert checks.
        guild.AddMaterial(1, 5);
        guild.AddMaterial(2, 2);
        guild.AddMaterial(3, 1);
        ManagerBase<StageManagerUI>.Instance.DisplayGuildShopPopUp(GuildShopPopUp.PAGE.Dress, StageManagerUI.POP_STYLE.Stack);

        Play.Click(ShopDress, "OnClickUpgrade");
        // Level 1 shows Damage +15% and level 2 shows +30%, so the upgrade adds 15 to the global
        // creature damage increase, as asserted below.
        Assert.Equal("Lv. 1", ManagerBase<StageManagerUI>.Instance.m_avatarDetailUI.m_levelTxt.text);
        Assert.Equal("Damage +15%", ManagerBase<StageManagerUI>.Instance.m_avatarDetailUI.m_statTxtList[0].text);
        Play.Click("StageManagerUI/m_avatarDetailUI", "OnClickUpgrade");
        // Simulated time lets the upgrade's timed steps run before the reward popup is checked.
        Engine.Run(1.5f);

        Assert.True(Play.Shows("StageManagerUI/m_avatarRewardUI"));
        Assert.Equal(2, (int)hood.m_level);
        Assert.Equal("Lv. 2", ManagerBase<StageManagerUI>.Instance.m_avatarDetailUI.m_levelTxt.text);
        Assert.Equal("Damage +30%", ManagerBase<StageManagerUI>.Instance.m_avatarDetailUI.m_statTxtList[0].text);
        Assert.Equal(damage + 15, stats.m_allCreatureDamageIncrease);
        Assert.Equal(0, (int)guild.GetMaterial(1).m_quantity);
        Play.NoErrors();
    }

    [Fact]
    public void AGuildDressIsCraftedWithMaterialsAndLightSeedsAndTheMissingOnesAreListed()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        GuildManager guild = ManagerBase<GuildManager>.Instance;
        ManagerBase<StageManagerUI>.Instance.DisplayGuildShopPopUp(GuildShopPopUp.PAGE.Dress, StageManagerUI.POP_STYLE.Stack);
        // With no materials the craft button is hidden, and Buy opens the missing-materials popup
        // instead.
        Assert.False(Play.Shows(ShopDress + "/m_craftButton"));

        Play.Click(ShopDress, "OnClickBuy");
        Assert.True(Play.Shows("StageManagerUI/m_notEnoughMaterialPopUp"));
        NotEnoughMaterialItemUI[] missing = ManagerBase<StageManagerUI>.Instance.m_notEnoughMaterialPopUp.m_itemUIList;
        // Each entry reads owned/needed for materials 1, 2 and 3, so the craft needs 10, 3 and 1
        // of them.
        Assert.Equal(new[] { "0/10", "0/3", "0/1" }, System.Array.ConvertAll(missing, item => item.m_displayTxt.text));
        Play.Click("StageManagerUI/m_notEnoughMaterialPopUp", "OnClickClose");

        guild.AddMaterial(1, 10);
        guild.AddMaterial(2, 3);
        guild.AddMaterial(3, 1);
        // 1200 light seeds are added and 200 remain after the craft, so it costs 1000.
        guild.AddLightSeed(1200, true);
        // The dress tab is clicked again after the materials arrive and before the craft button is
        // used.
        Play.Click("StageManagerUI/m_guildShopPopUp", "OnClickDressTab");
        Play.Click(ShopDress, "OnClickCraft");
        Play.Click(ShopDress, "OnClickCraft");
        Engine.Run(1f);

        Assert.True(ManagerBase<AvatarManager>.Instance.IsOwnedDress(3, DressData.DRESS_TYPE.Head));
        Assert.True(Play.Shows("StageManagerUI/m_avatarRewardUI"));
        Assert.Equal(200, (int)guild.m_lightSeed);
        Assert.Equal(0, (int)guild.GetMaterial(2).m_quantity);
        Play.NoErrors();
    }

    [Fact]
    public void TheDressOfAClaimedMissionShowsInTheRewardPopupAndIsOwned()
    {
        AvatarMissionManager missions = StartAtStage20();
        // Each objective is reported with its own required amount, which meets all of them.
        foreach (DressMission.Mission mission in missions.m_currMission.m_missionList)
        {
            missions.CheckProgress(mission.m_data.m_type, mission.m_data.m_amount);
        }
        Play.Click("StageManagerUI/m_avatarMissionButtonUI");
        Engine.Run(1.5f);
        // Showing the completed mission does not give the dress yet; it is owned only after the
        // claim.
        Assert.False(ManagerBase<AvatarManager>.Instance.IsOwnedDress(2, DressData.DRESS_TYPE.Head));

        Play.Click(Missions + "/m_rewardPanel", "OnClickClaim");
        Engine.Run(1f);
        Assert.True(Play.Shows("StageManagerUI/m_avatarRewardUI"));
        Assert.Equal(ManagerBase<AvatarManager>.Instance.GetDress(2, DressData.DRESS_TYPE.Head).m_dressData.Name, ManagerBase<StageManagerUI>.Instance.m_avatarRewardUI.m_itemName.text);
        Play.Click("StageManagerUI/m_avatarRewardUI", "OnClickClose");

        Assert.False(Play.Shows("StageManagerUI/m_avatarRewardUI"));
        Assert.True(ManagerBase<AvatarManager>.Instance.IsOwnedDress(2, DressData.DRESS_TYPE.Head));
        Play.NoErrors();
    }

    [Fact]
    public void AvatarMissionsStartAtTheirStageProgressFromPlayAndAreCompletedForGems()
    {
        AvatarMissionManager missions = StartAtStage20();
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        Assert.Equal(1, missions.CurrentMissionId);
        Assert.True(Play.Shows("StageManagerUI/m_avatarMissionButtonUI"));
        Play.Click(Missions, "OnClickClose");

        // ten fairy levels bought: the LevelUpGirl objective is met, and its gems come when the popup shows it
        player.AddGold((BigNumber)1e15, true);
        Play.Click("StageManagerUI/m_menuUI/TabCreature");
        Engine.Run(1.5f);
        Play.Click("StageManagerUI/m_menuUI/m_playerCreatureUI/m_upgradeButtonUI/m_subMenuBtn");
        Play.Click("StageManagerUI/m_menuUI/m_playerCreatureUI/m_upgradeButtonUI/m_subMenu/m_subBtn1");
        Assert.True(missions.m_currMission.m_missionList[1].IsCompleted);
        int gems = player.m_gem;
        Play.Click("StageManagerUI/m_avatarMissionButtonUI");
        Engine.Run(1.5f);
        // Five gems from that objective are credited once the popup opens.
        Assert.Equal(gems + 5, (int)player.m_gem);

        // the rest completed at once for gems: the dress is given, the next mission waits, the player asks to be told
        player.AddGems(300, true);
        // Complete Now is clicked twice; with 300 gems added, the balance ends at its earlier
        // value plus five, so completing the rest costs exactly 300.
        Play.Click(Missions + "/m_rewardPanel", "OnClickCompleteNow");
        Play.Click(Missions + "/m_rewardPanel", "OnClickCompleteNow");
        Engine.Run(1f);
        Assert.Equal(gems + 5, (int)player.m_gem);
        Assert.True(ManagerBase<AvatarManager>.Instance.IsOwnedDress(2, DressData.DRESS_TYPE.Head));
        Play.Click("StageManagerUI/m_avatarRewardUI", "OnClickClose");
        Assert.True(Play.Shows(Missions + "/m_waitPanel"));
        Play.Click(Missions + "/m_waitPanel", "OnClickNotify");
        // The second scheduled notification carries the mission key and the next mission's time.
        Assert.Equal(AvatarMissionManager.NOTIFICATION_KEY, PluginAgent.Instance.Notifications[1].m_key);
        Assert.Equal(missions.m_nextMissionDateTime, PluginAgent.Instance.Notifications[1].m_date);
        Play.NoErrors();
    }

    // a player at stage 19 has no avatar mission; at stage 20 the first one starts with the game and its popup opens
    static AvatarMissionManager StartAtStage20()
    {
        string save = Play.NewSave();
        Play.StartPastTheTutorial(save);
        // Progress 190 maps to level 19, so the first restart has no mission (id 0, button
        // hidden); each progress change is saved before Play.Start so it is read on load.
        Assert.Equal(19, CalculationSystem.GetLevelFromProgress(190));
        ManagerBase<PlayerManager>.Instance.m_progress = 190;
        SaveSystem.SaveGame(false);
        Play.Start(save, false);
        Assert.Equal(0, ManagerBase<AvatarMissionManager>.Instance.CurrentMissionId);
        Assert.False(Play.Shows("StageManagerUI/m_avatarMissionButtonUI"));
        ManagerBase<PlayerManager>.Instance.m_progress = 191;
        SaveSystem.SaveGame(false);
        Play.Start(save, false);
        Assert.True(Play.Shows(Missions));
        return ManagerBase<AvatarMissionManager>.Instance;
    }
}
