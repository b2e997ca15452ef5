/*
 * Runs the host's text commands through Program.Command one at a time, in order, against a fresh
 * game. Each test checks what the commands do to the scene, the managers and the log. A path may
 * pick a copy with #index, and a second word names a method to call. Other commands press keys,
 * wait, pause the app, switch the network, and clear, type into or drag controls.
 */
using System;
using UnityEngine;
using Xunit;

// The host's commands, as a player types them.
public class HostTests
{
    const string Lumi = "StageManagerUI/m_menuUI/m_autoCreatureUI/m_contentContainer/m_autoCreatureItemUISample(Clone)";
    const string Settings = "StageManagerUI/m_pauseMenuUIPopUp/SettingsPanel";

    static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Command(command);
        }
    }

    [Fact]
    public void TheSecondCopyIsPressedByItsIndexAndOnlyWhenShown()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        CreatureManager creatures = ManagerBase<CreatureManager>.Instance;
        // Enough gold that the upgrade can be paid.
        ManagerBase<PlayerManager>.Instance.AddGold((BigNumber)1e12, true);
        Run("click " + Lumi + "#2/m_upgradeButtonUI/m_mainBtn", "click " + Lumi + "#2 DisplayDetailInfo");
        // Before the creature tab opens, the second copy is hidden. Each click is logged as not
        // shown and does nothing, so the detail view stays closed.
        Assert.Contains("not shown: " + Lumi + "#2" + Environment.NewLine, Play.Log.ToString());
        Assert.False(Play.Shows("StageManagerUI/m_autoCreatureDetailUI"));

        Run("click StageManagerUI/m_menuUI/TabAutoCreature", "wait 1", "screen", "click " + Lumi + "#2/m_upgradeButtonUI/m_mainBtn");
        // After the tab opens and a second passes, screen logs the shown controls, listing #2's
        // upgrade button.
        Assert.Contains(Lumi + "#2/m_upgradeButtonUI/m_mainBtn (button)", Play.Log.ToString());
        Assert.Equal(0, (int)creatures.m_autoCreatureSlots[0].m_level);
        // #2 counts from one: it upgrades slot index 1 and leaves index 0 at level 0.
        Assert.Equal(1, (int)creatures.m_autoCreatureSlots[1].m_level);
        Play.NoErrors();
    }

    [Fact]
    public void TheBackKeyClosesTheMenu()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        Run("click StageManagerUI/m_settingsBtnUI", "key Escape", "wait 0.1");
        Assert.False(Play.Shows("StageManagerUI/m_pauseMenuUIPopUp"));
        Play.NoErrors();
    }

    [Fact]
    public void PauseSendsTheAppToTheBackgroundWhileItsTimePasses()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        int resumed = 0;
        TimeManager.Instance.OnApplicationResume += () => resumed++;
        DateTime before = TimeManager.Instance.ServerUtcTime;
        int frame = Time.frameCount;

        Run("pause 600");
        Assert.Equal(1, resumed);
        Assert.Equal(frame + 1, Time.frameCount);
        // pause 600 resumes the app once, runs exactly one frame, and moves server time ahead 600
        // seconds, allowing one more.
        Assert.InRange((TimeManager.Instance.ServerUtcTime - before).TotalSeconds, 600, 601);

        // a mistyped number is told, and the host reads on
        Run("pause 1O");
        // The letter O in place of a zero is logged, and NoErrors still passes.
        Assert.Contains("not a number: 1O", Play.Log.ToString());
        Play.NoErrors();
    }

    [Fact]
    public void WithTheNetworkOffNoAdIsReady()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        try
        {
            ManagerBase<PlayerManager>.Instance.m_uncollectedOfflineGold = (BigNumber)100;
            // Uncollected gold of 100 gives the return gold button something to offer.
            ManagerBase<StageManagerUI>.Instance.DisplayReturnGoldButton(true);
            Run("click StageManagerUI/m_returnGoldBtnUI", "network off", "click StageManagerUI/m_returnGoldUI OnClickWatchAd");
            Assert.Equal(NetworkReachability.NotReachable, Application.internetReachability);
            Assert.DoesNotContain("[Ads]", Play.Log.ToString());

            Run("network on", "click StageManagerUI/m_returnGoldUI OnClickWatchAd");
            Assert.Contains("[Ads] rewarded_RETURN_IDLE_GOLD", Play.Log.ToString());
        }
        finally
        {
            // Clears GAME_OFFLINE, the offline switch the guild tests use, even when an assertion
            // throws.
            Environment.SetEnvironmentVariable("GAME_OFFLINE", null);
        }
        Play.NoErrors();
    }

    [Fact]
    public void TheDeleteKeyEmptiesTheRenameField()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        Run("click StageManagerUI/m_settingsBtnUI", "click StageManagerUI/m_pauseMenuUIPopUp OpenSettingsPanel", "click " + Settings + " RenamePlayer",
            "clear " + Settings + "/nameInputUI/m_inputField", "click " + Settings + "/nameInputUI OnClickConfirm", "screen");
        Assert.True(Play.Shows(Settings + "/nameInputUI"));
        // An empty name is not accepted: the rename field stays open, and screen logs it empty.
        Assert.Contains(Settings + "/nameInputUI/m_inputField: []", Play.Log.ToString());
        Run("type " + Settings + "/nameInputUI/m_inputField Mira", "click " + Settings + "/nameInputUI OnClickConfirm");
        Assert.Equal("Mira", ManagerBase<PlayerManager>.Instance.m_name);
        Play.NoErrors();
    }

    [Fact]
    public void DraggingTheVolumeSliderSetsTheVolume()
    {
        Play.StartPastTheTutorial(Play.NewSave());
        Run("click StageManagerUI/m_settingsBtnUI", "click StageManagerUI/m_pauseMenuUIPopUp OpenSettingsPanel", "drag " + Settings + "/m_bgmVolumeSlider 0.25");
        // The dragged position becomes the master background music volume unchanged.
        Assert.Equal(0.25f, ManagerBase<AudioManager>.Instance.m_masterBgmVolume);
        Play.NoErrors();
    }
}
