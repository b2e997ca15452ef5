/*
 * Checks the mail panel and the daily monster. The mail test places one gift for all players in a
 * server.json inside the save folder and one gift for this user on ParseServer, then claims both
 * from the pause menu. The daily test saves progress one short of the goal and plays the summon
 * and the ad-doubled reward.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Parse;
using UnityEngine;
using Xunit;

public class MailTests
{
    [Fact]
    public void TheMailListsTheServersGiftsAndClaimingGivesThemOnce()
    {
        string save = Play.NewSave();
        // the gift for all comes in the server's data file
        Directory.CreateDirectory(save);
        // The message and giftData fields hold JSON as strings, so they are escaped inside the
        // serialized object.
        File.WriteAllText(Path.Combine(save, "server.json"), JsonConvert.SerializeObject(new { GlobalGift = new[] { new { message = "{\"m_title\":\"Welcome\",\"m_desc\":\"For all\"}", giftData = "[{\"m_type\":6,\"m_amount\":30},{\"m_type\":4,\"m_amount\":1}]" } } }));
        Play.StartPastTheTutorial(save);
        // The user's gift is added after StartPastTheTutorial, whose first start resets the
        // server. The start below passes false, so the gift survives and is fetched.
        ParseServer.Add("UserGift", new Dictionary<string, object> { { "user", MonoSingleton<CloudSaveManager>.Instance.UserId }, { "message", "{\"m_title\":\"Sorry\",\"m_desc\":\"For the wait\"}" }, { "giftData", "[{\"m_type\":1,\"m_amount\":50}]" } });
        Play.Start(save, false);
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        int gems = player.m_gem;

        Play.Click("StageManagerUI/m_settingsBtnUI");
        Play.Click("StageManagerUI/m_pauseMenuUIPopUp", "OpenMailPanel");
        MailRewardUI[] mails = ManagerBase<StageManagerUI>.Instance.m_pauseMenuUIPopUp.GetComponentsInChildren<MailRewardUI>();
        // The user's gift must be listed before the gift for all.
        Assert.Equal(2, mails.Length);
        Assert.Equal("Sorry", Title(mails[0]));
        Assert.Equal("Welcome", Title(mails[1]));

        // Each claim is sent to its row as the claim button would send it, and opens the discover
        // popup. That popup is closed before the next claim.
        mails[0].SendMessage("OnClaimClick");
        Engine.Run(4f);
        Assert.True(Play.Shows("StageManagerUI/m_mailDiscoverUI"));
        Play.Click("StageManagerUI/m_mailDiscoverUI", "OnClickClose");
        mails[1].SendMessage("OnClaimClick");
        Engine.Run(4f);
        Play.Click("StageManagerUI/m_mailDiscoverUI", "OnClickClose");

        // Together the two claims must add 50 gems, 30 light seeds and exactly one orb.
        Assert.Equal(gems + 50, (int)player.m_gem);
        Assert.Equal(30, (int)ManagerBase<GuildManager>.Instance.m_lightSeed);
        Assert.Single(ManagerBase<OrbManager>.Instance.m_ownedOrbList);
        Assert.Equal("Claimed", mails[1].GetComponentsInChildren<CommonButton>()[0].m_texts[0].text);

        // claimed on the server, which keeps it: the next start (a new process) lists no mail
        Play.Start(save);
        Play.Click("StageManagerUI/m_settingsBtnUI");
        Play.Click("StageManagerUI/m_pauseMenuUIPopUp", "OpenMailPanel");
        Assert.True(Play.Shows("StageManagerUI/m_pauseMenuUIPopUp/MailPanel/m_noMailTxt"));
        Play.NoErrors();
    }

    [Fact]
    public void TheDailyMonsterIsSummonedAtTheDailyGoalAndItsRewardDoubledByAnAd()
    {
        string save = Play.NewSave();
        Play.StartPastTheTutorial(save);
        ManagerBase<PlayerManager>.Instance.m_prestigeLevel = 1;
        // Progress is saved one short of the daily goal, so the single kill after the restart
        // reaches it.
        ManagerBase<DailyMonsterManager>.Instance.curProgress = ManagerBase<DailyMonsterManager>.Instance.GetDailyGoal() - 1;
        SaveSystem.SaveGame(false);
        Play.Start(save, false);
        DailyMonsterManager daily = ManagerBase<DailyMonsterManager>.Instance;
        PlayerManager player = ManagerBase<PlayerManager>.Instance;

        KillTheMonster();
        Play.Click("StageManagerUI/m_dailyMonsterButtonUI");
        Assert.Equal("100/100", ManagerBase<StageManagerUI>.Instance.m_dailyMonsterUI.m_progressTxt.text);
        Assert.True(Play.Shows("StageManagerUI/m_dailyMonsterUI/m_summonButton"));
        Play.Click("StageManagerUI/m_dailyMonsterUI", "OnClickSummon");
        Engine.Run(5f);
        Assert.True(daily.summonedDailyMonster);
        KillTheMonster();
        Assert.True(Play.Shows("StageManagerUI/m_dailyRewardUI/m_watchAdButton"));

        int gems = player.m_gem;
        Play.Click("StageManagerUI/m_dailyRewardUI", "WatchAdsForExtraRewards");
        Engine.Run(2f);
        // The ad doubles the first reward: with a reward amount of 10, the gems rise by 20.
        Assert.Equal(gems + 2 * daily.GetDailyReward(0).rewardAmount, (int)player.m_gem);
        Assert.Equal(1, daily.GetRewardProgress());
        Assert.False(daily.isDailyMonsterActive);
        Play.NoErrors();
    }

    /// <summary>
    /// The monster is read once, so only that one is tapped down. The loop stops at 500 taps or at
    /// zero HP, whichever comes first, then runs three seconds for the kill's effects.
    /// </summary>
    static void KillTheMonster()
    {
        Enemy monster = ManagerBase<MonsterManager>.Instance.CurrentMonster;
        for (int i = 0; i < 500 && monster.m_currHp > 0; i++)
        {
            Play.Tap(0, 1);
        }
        Engine.Run(3f);
    }

    static string Title(MailRewardUI mail)
    {
        // If no child text is named m_title, Array.Find returns null and reading .text throws,
        // which fails the test.
        return System.Array.Find(mail.GetComponentsInChildren<tk2dTextMesh>(), text => text.name == "m_title").text;
    }
}
