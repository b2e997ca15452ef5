/*
 * Drives the guild entry button. SetActive shows or hides it, can hold back the sprite until a
 * glow particle stops emitting, and refreshes the reminder icons. OnClick runs a fixed chain of
 * checks (prestige, feature availability, penalty, membership, guild activity) and opens the
 * matching guild screen or popup. While a penalty holds, a polling coroutine re-runs
 * UpdateGuildButton once the penalty clears.
 */
using UnityEngine;
using System.Collections;

public class GuildButtonUI : ButtonBase
{
    public tk2dBaseSprite     m_buttonSprite;
    public ParticleSystem     m_glowParticle;
    public ReminderUIScript   m_reminderIcon;
    public TimerReminderUIScript m_timerReminderIcon;
    public bool m_isShowing;

    /// <summary>
    /// Set by ShowWithGlow and read only when SetActive(true) runs, so it must be set before that
    /// call.
    /// </summary>
    private bool m_showWithGlow;
    /// <summary>
    /// Non-null while the penalty poller runs, so repeated UpdateGuildButton calls start only one
    /// poller.
    /// </summary>
    private Coroutine m_checkPenaltyRoutine;
    private Coroutine m_checkNotJoinGuildRoutine;

    public override void Init()
    {
        base.Init();

        // Both reminders start hidden, and UpdateGuildButton turns on the right one later.
        m_reminderIcon.DeactivateReminder();
        m_timerReminderIcon.DeactivateReminder();
    }

    public void ShowWithGlow(bool flag)
    {
        m_showWithGlow = flag;
    }

    public void SetActive(bool flag)
    {
        // The object is activated before any coroutine starts, because Unity cannot start a
        // coroutine on an inactive GameObject.
        gameObject.SetActive(flag);
        m_isShowing = flag;

        if (flag)
        {
            if (m_showWithGlow)
            {
                // The sprite is hidden so the glow plays alone, and PlayGlowParticle shows it
                // again afterward.
                m_buttonSprite.gameObject.SetActive(false);
                StartCoroutine(PlayGlowParticle());
            }
            else
            {
                m_buttonSprite.gameObject.SetActive(true);
            }

            UpdateGuildButton();
        }
    }

    public void OnClick()
    {
        // A prestige level below 1 shows the unlock page before any check that depends on the
        // network or an account.
        if (ManagerBase<PlayerManager>.Instance.m_prestigeLevel < 1)
        {
            ManagerBase<StageManagerUI>.Instance.DisplayGuildMainUI(GuildMainUI.PAGE_TYPE.UnlockPage, null, StageManagerUI.POP_STYLE.Stack);
            return;
        }
        if (!ManagerBase<GuildManager>.Instance.IsGuildFeatureEnable)
        {
            // The order of these checks picks the reason shown: no network first, then no login,
            // else a generic not-loaded message.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                ManagerBase<StageManagerUI>.Instance.DisplayNoInternetPopUp(StageManagerUI.POP_STYLE.Stack);
            }
            else if (!MonoSingleton<CloudSaveManager>.Instance.IsUserLoggedIn)
            {
                ManagerBase<StageManagerUI>.Instance.DisplayAccSyncNeededPopUp(StageManagerUI.POP_STYLE.Stack);
            }
            else
            {
                ManagerBase<StageManagerUI>.Instance.DisplayGuildNotifyPopUp(Language.Get("guilderr_notloaded", "Guild"), null, StageManagerUI.POP_STYLE.Stack);
            }

            return;
        }

        if (ManagerBase<GuildManager>.Instance.IsPenalized)
        {
            ManagerBase<StageManagerUI>.Instance.DisplayGuildPenaltyPopUp(StageManagerUI.POP_STYLE.Stack);
            return;
        }

        if (ManagerBase<GuildManager>.Instance.MyGuild == null)
        {
            ManagerBase<StageManagerUI>.Instance.DisplayGuildSearchUI(true, StageManagerUI.POP_STYLE.Stack);
        }
        else if (ManagerBase<GuildManager>.Instance.IsGuildActive)
        {
            ManagerBase<StageManagerUI>.Instance.DisplayGuildMainUI(GuildMainUI.PAGE_TYPE.MainPage, ManagerBase<GuildManager>.Instance.MyGuild, StageManagerUI.POP_STYLE.Stack);
        }
        else
        {
            ManagerBase<StageManagerUI>.Instance.DisplayGuildMainUI(GuildMainUI.PAGE_TYPE.MainPage, ManagerBase<GuildManager>.Instance.MyGuild, StageManagerUI.POP_STYLE.Stack);
            ManagerBase<StageManagerUI>.Instance.DisplayGuildEditPopUp(StageManagerUI.POP_STYLE.Stack);
        }
    }

    public void ReloadGuild()
    {
        ManagerBase<GuildManager>.Instance.LoadGuild();
    }

    public void UpdateGuildButton()
    {
        // A penalty takes precedence: the timer reminder replaces the normal reminder.
        if (ManagerBase<GuildManager>.Instance.IsPenalized)
        {
            m_reminderIcon.DeactivateReminder();
            m_timerReminderIcon.ActivateReminder();
            if (m_checkPenaltyRoutine == null)
            {
                m_checkPenaltyRoutine = StartCoroutine(CheckPenaltyStatusRoutine());
            }
        }
        else
        {
            m_timerReminderIcon.DeactivateReminder();

            // The normal reminder shows only for players who are not in a guild.
            if (!ManagerBase<GuildManager>.Instance.IsInGuild)
            {
                m_reminderIcon.ActivateReminder();
            }
            else
            {
                m_reminderIcon.DeactivateReminder();
            }
        }
    }

    private IEnumerator CheckPenaltyStatusRoutine()
    {
        while (true)
        {
            if (!ManagerBase<GuildManager>.Instance.IsPenalized)
                break;
            // Checks once a second; when the penalty clears, the loop exits and the button is
            // refreshed.
            yield return new WaitForSeconds(1);
        }

        UpdateGuildButton();
        // Cleared last, so a later penalty can start a new poller.
        m_checkPenaltyRoutine = null;
    }

    private IEnumerator PlayGlowParticle()
    {
        m_glowParticle.Play();
        while (true)
        {
            // Checked every frame; the sprite comes back only after the particle system stops
            // emitting.
            if (!m_glowParticle.isEmitting)
                break;
            yield return null;
        }
        m_buttonSprite.gameObject.SetActive(true);
    }
}
