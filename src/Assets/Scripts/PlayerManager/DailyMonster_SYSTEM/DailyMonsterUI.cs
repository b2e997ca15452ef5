/*
 * A daily monster popup with a row of reward icons built once in Init, a progress count, a summon
 * button and a countdown. Open refreshes the panel and starts a coroutine that rewrites the timer
 * every second; deactivating the GameObject in Close stops that coroutine. Focus does nothing, so
 * state changes made while another popup is stacked on top show only after RefreshPanelUI or a
 * reopen. A summon closes the popup first and then asks the manager to summon.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DailyMonsterUI : PopUpBase
{
    public ButtonBase m_summonButton;
    public tk2dTextMesh m_progressTxt;
    public tk2dTextMesh m_timerTxt;
    public DailyRewardItemUI m_rewardItemSample;
    public float m_rewardItemGap = 1f;

    private List<DailyRewardItemUI> m_rewardItemList = new List<DailyRewardItemUI>();

    public override void Init()
    {
        m_summonButton.Init();
        PopulateRewardItem();
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);
        RefreshPanelUI();
        StartCoroutine(UpdateTime());
    }

    public override void Focus()
    {
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        gameObject.SetActive(false);
        return true;
    }

    private void PopulateRewardItem()
    {
        DailyMonsterManager manager = ManagerBase<DailyMonsterManager>.Instance;

        // One icon per reward index, laid out in a row with the sample as the first. For example,
        // with a gap of 1, index 2 sits 2 units to the right of the sample.
        for (int i = 0; i < manager.GetDailyResetCounter(); i++)
        {
            DailyRewardItemUI itemUI = m_rewardItemSample;
            if (i > 0)
            {
                GameObject newItem = Instantiate(m_rewardItemSample.gameObject, m_rewardItemSample.transform.parent);
                newItem.transform.position = m_rewardItemSample.transform.position + Vector3.right * m_rewardItemGap * i;
                itemUI = newItem.GetComponent<DailyRewardItemUI>();
            }

            DailyMonsterReward reward = manager.GetDailyReward(i);
            itemUI.SetData(GetRewardSprite(reward.rewardType), reward.rewardAmount);
            m_rewardItemList.Add(itemUI);
        }
    }

    private tk2dSpriteData GetRewardSprite(DailyMonsterRewardType type)
    {
        DailyMonsterSettings settings = ManagerBase<DailyMonsterManager>.Instance.dailyMonsterSettings;

        if (type == DailyMonsterRewardType.CHEST)
        {
            return settings.chestSpriteIcon;
        }
        else if (type == DailyMonsterRewardType.DIAMONDS)
        {
            return settings.diamondSpriteIcon;
        }

        // ENERGY, ORB and any other kind share the lightstone icon.
        return settings.lightstoneSpriteIcon;
    }

    public void RefreshPanelUI()
    {
        DailyMonsterManager manager = ManagerBase<DailyMonsterManager>.Instance;

        // Progress is clamped to the goal. For example, 7 against a goal of 5 reads "5/5".
        m_progressTxt.text = string.Format("{0}/{1}", Mathf.Min(manager.curProgress, manager.GetDailyGoal()), manager.GetDailyGoal());
        // The summon button shows only once the goal is reached and while no summon has happened
        // yet.
        m_summonButton.gameObject.SetActive(manager.IsDailyMonsterReached() && !manager.summonedDailyMonster);

        // The first GetRewardProgress icons are dimmed to 0.4 alpha. This method never brightens
        // an icon, so ResetBoard has to restore them.
        for (int i = 0; i < m_rewardItemList.Count && i < manager.GetRewardProgress(); i++)
        {
            m_rewardItemList[i].m_spriteIcon.SetAlpha(0.4f);
        }
    }

    public void ResetBoard()
    {
        for (int i = 0; i < m_rewardItemList.Count; i++)
        {
            m_rewardItemList[i].m_spriteIcon.SetAlpha(1f);
        }
    }

    private IEnumerator UpdateTime()
    {
        while (true)
        {
            DailyMonsterManager manager = ManagerBase<DailyMonsterManager>.Instance;

            // The timer is blank while the monster is active or while server time isn't synced.
            if (manager.isDailyMonsterActive || !MonoSingleton<TimeManager>.Instance.IsServerTimeSync)
            {
                m_timerTxt.text = string.Empty;
            }
            else
            {
                System.TimeSpan dt = manager.nextDailyMonsterTime - MonoSingleton<TimeManager>.Instance.GetLocalTimeZone();
                if (dt < System.TimeSpan.Zero)
                {
                    // Negative spans are clamped, so the timer holds at 00:00:00 once the target
                    // time has passed.
                    dt = System.TimeSpan.Zero;
                }
                // Each part is zero-padded to two digits. For example, 3 h 5 m 9 s reads
                // "03:05:09".
                m_timerTxt.text = string.Format("{0}:{1}:{2}", dt.Hours.ToString("00"), dt.Minutes.ToString("00"), dt.Seconds.ToString("00"));
            }

            yield return new WaitForSeconds(1.0f);
        }
    }

    public void OnClickSummon()
    {
        DailyMonsterManager manager = ManagerBase<DailyMonsterManager>.Instance;

        // The same rule as the summon button's visibility, checked again on the click itself.
        if (!manager.IsDailyMonsterReached() || manager.summonedDailyMonster)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.MENU_CANCEL);
            return;
        }

        // The popup is closed before the summon starts.
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
        manager.SummonDailyMonster();
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    /// <summary>
    /// A tutorial step that moves the summon button to a highlight position, points at it, waits
    /// for a click, and then puts the button and pointer back.
    /// </summary>
    public IEnumerator TutClickOnSummon()
    {
        TutorialPointer pointer = ManagerBase<TutorialManager>.Instance.GetPointer();

        Vector3 oldPos = m_summonButton.transform.position;
        m_summonButton.transform.position = ManagerBase<TutorialManager>.Instance.GetPosForHighlight(oldPos);
        pointer.Point(m_summonButton.transform.position, false, true);

        yield return new WaitForClick(m_summonButton.m_tk2dUIItem);

        m_summonButton.transform.position = oldPos;
        pointer.Deactivate();
    }
}
