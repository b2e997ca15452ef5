/*
 * Checks three boosts: an ad-watched gold boost that must raise a kill's gold, an unpaid Ancient
 * Fey purchase that must be refused, and a paid Keepers of the Light purchase that must evolve
 * every fairy.
 */
using UnityEngine;
using Xunit;

public class PremiumTests
{
    [Fact]
    public void AnAdWatchedForTheGoldBoostRaisesTheGoldOfAKill()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        PlayerManager player = ManagerBase<PlayerManager>.Instance;
        Enemy umbra = ManagerBase<MonsterManager>.Instance.CurrentMonster;
        // The umbra's gold before the boost is the baseline that the boosted kill must beat.
        BigNumber unboosted = umbra.m_currGold;

        Play.Click("StageManagerUI/m_monsterGoldBoostBtnUI");
        Play.Click("StageManagerUI/m_adsBonusUI", "OnClickWatchAd");

        Assert.False(Play.Shows("StageManagerUI/m_adsBonusUI"));
        Assert.True(ManagerBase<AbilityManager>.Instance.m_monsterGoldBoostPowerUp.IsActivate);
        Assert.True(Play.Shows("StageManagerUI/m_monsterGoldBoostBtnUI/m_timerText"));
        BigNumber gold = player.m_gold;
        // No tap limit here: the loop ends only when this umbra's HP reaches zero.
        while (umbra.m_currHp > 0)
        {
            Play.Tap(0, 1);
        }
        Engine.Run(3f);
        Assert.True((BigNumber)player.m_gold - gold > unboosted);
        Play.NoErrors();
    }

    [Fact]
    public void AnUnpaidPurchaseOfTheAncientFeyIsRefused()
    {
        string save = Play.NewSave();
        Play.StartPastTheTutorial(save);
        // Progress 60 is saved and loaded. Then up to 500 taps push the stage to 7, where the
        // offer button is clicked.
        ManagerBase<PlayerManager>.Instance.m_progress = 60;
        SaveSystem.SaveGame(false);
        Play.Start(save, false);
        for (int i = 0; i < 500 && ManagerBase<PlayerManager>.Instance.Stage < 7; i++)
        {
            Play.Tap(0, 1);
        }
        Engine.Run(6f);

        Play.Click("StageManagerUI/m_ancientFeyOfferButtonUI");
        Play.Click("StageManagerUI/m_ancientFeyOfferUIPopUp", "OnClickPurchase");

        Assert.True(Play.Shows("StageManagerUI/m_errorPopUp"));
        Assert.False(ManagerBase<AbilityManager>.Instance.OwnsAncientFey);
        Assert.True(Play.Shows("StageManagerUI/m_ancientFeyOfferButtonUI"));
        Play.NoErrors();
    }

    [Fact]
    public void PaidKeepersOfTheLightEvolveTheFairies()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        PlayerCreatureSlot fairies = ManagerBase<CreatureManager>.Instance.m_creatureSlotDatas[0];
        BigNumber damage = fairies.m_finalDamage;

        Play.Click("StageManagerUI/m_menuUI/m_playerCreatureUI/m_keeperOfLightUI", "OnClickPurchase");
        IAPAgent.Instance.SetPaidForTest("com.evmevan.lightaway.keepersofthelight");
        Play.Click("StageManagerUI/m_keeperOfLightUIPopup", "OnClickPurchase");
        Engine.Run(3f);
        Play.Click("StageManagerUI/m_premiumRewardUI", "OnClickClose");
        Play.Click("StageManagerUI/m_keeperOfLightUIPopup", "OnClickClose");
        Engine.Run(5f);

        // After payment, every fairy must show its evolved sprite, and slot 0's damage must be
        // exactly 1.5 times the value read before the purchase.
        foreach (PlayerFairy fairy in ManagerBase<PlayerManager>.Instance.m_playerFairyList)
        {
            Assert.Equal(fairy.m_fairyEvolvedSprite, fairy.m_fairySprite.CurrentSprite.name);
        }
        Assert.Equal(damage * 1.5f, fairies.m_finalDamage);
        Play.NoErrors();
    }
}
