/*
 * Pop-up that hosts the main pause menu and routes its buttons. Some buttons open sub-panels from
 * m_panelList; others open separate pop-ups or external pages. m_curPanel holds at most one open
 * sub-panel. OpenPanel sets it and moves the main panel aside, and ShowPausePanel, called back
 * from the sub-panel's ClosePanel, clears it and restores the main panel. Close uses that state to
 * close a sub-panel before the pop-up itself. The mail reminder follows GiftManager load events,
 * and the free-gem text follows the follow-us panel's reward state.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class PauseMenuUI : PopUpBase
{
    public GameObject m_googleButton;
    private PauseMenuPanelUI m_curPanel;

    public List<PauseMenuPanelUI> m_panelList = new List<PauseMenuPanelUI>();

    public Transform m_mainPanel;
    public tk2dSlicedSprite m_overlay;
    public tk2dSlicedSprite m_menuBgSprite;

    public tk2dTextMesh m_freeGoldText;

    [Header("Reminders")]
    public ReminderUIScript m_questReminder;
    public ReminderUIScript m_mailReminder;

    [Header("Unlockables")]
    public CommonButton m_dailyLootButton;
    public CommonButton m_questButton;

    [Space]
    public List<ButtonBase> m_buttonList = new List<ButtonBase>();

    public override void Init()
    {
        gameObject.SetActive(false);

        // Panels are initialised before RefreshFreeGemText, which queries the follow-us panel.
        // Most panels also hide themselves in Init; the quest panel stays active.
        for (int i = 0; i < m_panelList.Count; i++)
        {
            m_panelList[i].Init(this);
        }

        for (int i = 0; i < m_buttonList.Count; i++)
        {
            m_buttonList[i].Init();
        }

        m_questReminder.gameObject.SetActive(false);
        m_mailReminder.DeactivateReminder();

        RefreshFreeGemText();
        SettingButtonSetup();

        // Subscriptions are removed in OnDestroy. The direct call below covers gifts that were
        // already loaded before subscribing.
        GiftManager.OnLoadUserGift += CheckIsGiftAvailable;
        GiftManager.OnLoadGlobalGift += CheckIsGiftAvailable;

        CheckIsGiftAvailable();
    }

    private void OnDestroy()
    {
        GiftManager.OnLoadUserGift -= CheckIsGiftAvailable;
        GiftManager.OnLoadGlobalGift -= CheckIsGiftAvailable;
    }

    private void SettingButtonSetup()
    {
        m_googleButton.SetActive(true);
        // ShowPausePanel derives the main panel's Y position from this height.
        m_menuBgSprite.SetDimensionY(777);
    }

    private void CheckUnlock()
    {
        m_dailyLootButton.EnableButton(ManagerBase<DailyLootManager>.Instance.UnlockSettingsMenuBtn);
        m_questButton.EnableButton(ManagerBase<TutorialManager>.Instance.UnlockQuestInSettingMenu);
    }

    /// <summary>
    /// Only turns the reminder on; DeactivateMailReminder is the only path that turns it off.
    /// </summary>
    private void CheckIsGiftAvailable()
    {
        if (ManagerBase<GiftManager>.Instance.GiftAvailable)
        {
            ActivateMailReminder();
        }
    }

    
    /// <summary>
    /// CheckUnlock runs here and in Focus so that the daily loot and quest buttons match the
    /// managers' current unlock flags each time the menu shows.
    /// </summary>
    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);
        m_mainPanel.gameObject.SetActive(true);
        CheckUnlock();
        RefreshFreeGemText();
    }

    public override void Focus()
    {
        CheckUnlock();
        RefreshFreeGemText();
    }

    /// <summary>
    /// Returning false keeps the pop-up open: the first close request only closes the open
    /// sub-panel, and a second one closes the menu.
    /// </summary>
    public override bool Close()
    {
        if (m_curPanel != null)
        {
            m_curPanel.ClosePanel();
            return false;
        }
        else
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
            gameObject.SetActive(false);
            return true;
        }
    }

    public void ActivateQuestReminder()
    {
        m_questReminder.ActivateReminder();
        // Also lights the reminder on the stage UI's settings button, so the alert shows while the
        // menu is closed.
        ManagerBase<StageManagerUI>.Instance.m_settingsBtnUI.ActivateReminder();
    }

    public void ActivateMailReminder()
    {
        m_mailReminder.ActivateReminder();
        ManagerBase<StageManagerUI>.Instance.m_settingsBtnUI.ActivateReminder();
    }

    public void DeactivateMailReminder()
    {
        m_mailReminder.DeactivateReminder();
        ManagerBase<StageManagerUI>.Instance.m_settingsBtnUI.DeactivateReminder();
    }

    public void OpenAchievementPanel()
    {
        OpenPanel(PausePanelType.ACHIEVEMENTS);
    }

    public void OpenMailPanel()
    {
        OpenPanel(PausePanelType.MAIL);
    }

    public void OpenStatisticPanel()
    {
        OpenPanel(PausePanelType.STATISTICS);
    }

    public void OpenTalePanel()
    {
        OpenPanel(PausePanelType.TALES);
    }

    public void OpenQuestPanel()
    {
        // While quests are locked, the click only plays the cancel sound and opens nothing.
        if (!ManagerBase<TutorialManager>.Instance.UnlockQuestInSettingMenu)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.MENU_CANCEL);
            return;
        }

        if(m_questReminder.state == ReminderUIScript.ReminderState.ACTIVE)
        {
            m_questReminder.DeactivateReminder();
        }
        OpenPanel(PausePanelType.QUEST);
    }

    public void OpenSettingsPanel()
    {
        OpenPanel(PausePanelType.SETTINGS);
    }

    public void OpenHelpPanel()
    {
        OpenPanel(PausePanelType.HELP);
    }

    public void OpenCreditsPanel()
    {
        OpenPanel(PausePanelType.CREDITS);
    }
  
    public void OpenFeedbackPanel()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.app");
    }

    public void OpenFollowUsPanel()
    {
        OpenPanel(PausePanelType.FOLLOW_US);
    }

    public void OpenMoreGamesPanel()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        ManagerBase<AdManager>.Instance.ShowMoreGames(null);
    }

    public void OpenLanguagesPanel()
    {
        OpenPanel(PausePanelType.LANGUAGES);
    }

	public void OpenGooglePlayPanel()
	{
        if (GameAgent.Instance.isLogined())
            GameAgent.Instance.showAchievementUI();
        else
            GameAgent.Instance.connect(null);
	}

    public void OpenTokenHuntLeaderboard()
    {
        // The blocker is shown before the request and removed in the callback whether it succeeds
        // or fails. The callback then shows either the previous leaderboard or an error pop-up,
        // stacked.
        ManagerBase<StageManagerUI>.Instance.DisplayRequestBlockerUI(true, "Loading");
        ManagerBase<LiveOpsTokenHunt>.Instance.GetPrevTokenHuntRanking((bool success) =>
        {
            ManagerBase<StageManagerUI>.Instance.DisplayRequestBlockerUI(false, "Loading");

            if (success)
            {
                ManagerBase<StageManagerUI>.Instance.DisplayTokenHuntPrevLeaderboardPopUp(StageManagerUI.POP_STYLE.Stack);
            }
            else
            {
                ManagerBase<StageManagerUI>.Instance.DisplayLiveOpsErrorPopUp(LiveOpsTokenHunt.ERROR_TYPE.GetRankingFail, StageManagerUI.POP_STYLE.Stack);
            }
        });
    }

    public void OpenDressingPanel()
    {
        if (!ManagerBase<AvatarManager>.Instance.UnlockAvatarRoom)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.MENU_CANCEL);
            return;
        }

        ManagerBase<StageManagerUI>.Instance.DisplayAvatarPopUp(StageManagerUI.POP_STYLE.Stack);
    }

    public void OpenDailyLootRewardPanel()
    {
        if (!ManagerBase<DailyLootManager>.Instance.UnlockSettingsMenuBtn)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.MENU_CANCEL);
            return;
        }

        ManagerBase<StageManagerUI>.Instance.DisplayDailyLootRewardUI(StageManagerUI.POP_STYLE.Stack);
    }

    private void OpenPausePanel()
    {
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    private void ClosePausePanel()
    {
    }

    public void ShowPausePanel()
    {
        ManagerBase<AdManager>.Instance.SpawnCrossPromoOrInterstitial(CrossPromoLocation.PAUSE_MENU, AdsLocation.PAUSE_MENU);
        RefreshFreeGemText();
        // Places the main panel at half the background height divided by 100; with the 777 set in
        // SettingButtonSetup, that is 777 × 0.5 / 100 = 3.885.
        m_mainPanel.SetLocalPositionY((m_menuBgSprite.dimensions.y * 0.5f) / 100f);

        // Clearing this allows OpenPanel to open another sub-panel and lets Close close the whole
        // pop-up.
        m_curPanel = null;
    }

    private void HidePausePanel()
    {
        // Moves the main panel to Y −11 while a sub-panel is shown; ShowPausePanel moves it back.
        m_mainPanel.transform.SetLocalPositionY(-11);
    }

    /// <summary>
    /// The alpha rises from 0 to 0.5 over about 0.3 seconds, since lerp grows by deltaTime / 0.3
    /// each frame (about 18 frames at 60 fps). The final assignment sets exactly 0.5 after the last
    /// step overshoots 1.
    /// </summary>
    IEnumerator FadeOverlayIn()
    {
        float lerp = 0f;
        while (lerp < 1f)
        {
            yield return null;
            lerp += Time.deltaTime / 0.3f;
            m_overlay.SetAlpha(Mathf.Lerp(0f, 0.5f, lerp));
        }
        m_overlay.SetAlpha(0.5f);
    }

    IEnumerator FadeOverlayOut()
    {
        float lerp = 0f;
        while (lerp < 1f)
        {
            yield return null;
            lerp += Time.deltaTime / 0.3f;
            m_overlay.SetAlpha(Mathf.Lerp(0.5f, 0f, lerp));
        }
        m_overlay.SetAlpha(0f);
    }

    public void OpenPanel(PausePanelType pType)
    {
        // Requests are ignored while a sub-panel is open. If no panel matches the type, nothing
        // happens and m_curPanel stays null.
        if (m_curPanel != null)
            return;

        for (int i = 0; i < m_panelList.Count; i++)
        {
            if (m_panelList[i].panelType == pType)
            {
                // m_curPanel is set before the panel's OpenPanel runs and before the main panel
                // moves, and the first match in list order wins.
                m_curPanel = m_panelList[i];
                m_panelList[i].OpenPanel();
                HidePausePanel();
                break;
            }
        }
    }

    /// <summary>
    /// Returns the first panel with the given type, or logs a warning and returns null.
    /// </summary>
    public PauseMenuPanelUI GetPauseMenuPanel(PausePanelType type)
    {
        for (int i = 0; i < m_panelList.Count; i++)
        {
            if (m_panelList[i].panelType == type)
                return m_panelList[i];
        }

        Debug.LogWarning("Missing panel type");
        return null;
    }

    private void RefreshFreeGemText()
    {
        // The cast assumes the FOLLOW_US entry in m_panelList is a PauseFollowUsUIPanel.
        PauseFollowUsUIPanel followPanel = (PauseFollowUsUIPanel)GetPauseMenuPanel(PausePanelType.FOLLOW_US);

        if (followPanel.IsFreeGemAvailable())
        {
            m_freeGoldText.gameObject.SetActive(true);
        }
        else
        {
            m_freeGoldText.gameObject.SetActive(false);
        }
    }
}
