/*
 * Shows a grid of daily loot bottles. Init builds the grid once: the sample object becomes the
 * first cell, clones fill the rest, and each cell is wired to OnClickLoot with its index. Open
 * subscribes to DailyLootManager's UI event, paints each bottle open or closed, and starts a
 * once-a-second countdown. The manager's state decides what can be used: the ad button in AdClaim,
 * the chest button in ChestClaim, and bottles only in NormalClaim. Claiming marks the loot in the
 * manager, repaints the bottles and then grants the reward.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DailyLootRewardUI : PopUpBase
{
    public GameObject m_lootItemSample;
    /// <summary>
    /// Cells per row; further rows are laid out downward.
    /// </summary>
    public int m_column = 6;
    public float m_xGap = 1f;
    public float m_yGap = 1f;
    public tk2dTextMesh m_timerTxt;
    public ButtonBase m_adButton;
    public ButtonBase m_chestButton;

    private List<tk2dSprite> m_lootSpriteList = new List<tk2dSprite>();

    public override void Init()
    {
        m_adButton.Init();
        m_chestButton.Init();
        PopulateLootItem();
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);

        ManagerBase<DailyLootManager>.Instance.m_onUpdateUI += UpdateContent;
        InitLootContent();
        StartCoroutine(UpdateTime());
    }

    public override void Focus()
    {
    }

    public override bool Close()
    {
        ManagerBase<DailyLootManager>.Instance.m_onUpdateUI -= UpdateContent;
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        gameObject.SetActive(false);
        return true;
    }

    private void PopulateLootItem()
    {
        for (int i = 0; i < DailyLootManager.TOTAL_LOOT_DISPLAY; i++)
        {
            // Cell 0 is the sample itself; only the later cells are clones.
            GameObject lootItem = m_lootItemSample;
            if (i > 0)
            {
                lootItem = Instantiate(m_lootItemSample, m_lootItemSample.transform.parent);
                // Cell i goes to column i % m_column and row i / m_column, counted from the
                // sample. For example, with 6 columns, cell 8 sits 2 gaps right and 1 gap down.
                lootItem.transform.position = m_lootItemSample.transform.position + (Vector3.right * m_xGap * (i % m_column)) + (Vector3.down * m_yGap * (i / m_column));
            }

            // A per-iteration copy, so each delegate captures its own index instead of the loop
            // variable's final value.
            int index = i;
            lootItem.GetComponent<tk2dUIItem>().OnClick += delegate { OnClickLoot(index); };
            m_lootSpriteList.Add(lootItem.GetComponent<tk2dSprite>());
        }
    }

    public void InitLootContent()
    {
        DailyLootManager manager = ManagerBase<DailyLootManager>.Instance;

        // Stops at the shorter of the two lists; any extra cells keep their previous sprite.
        for (int i = 0; i < m_lootSpriteList.Count && i < manager.m_lootList.Count; i++)
        {
            tk2dSpriteData spriteData = manager.m_lootList[i].m_claimed ? manager.m_bottleOpenSpriteData : manager.m_bottleCloseSpriteData;
            m_lootSpriteList[i].SetSprite(spriteData);
        }

        // This also refreshes the buttons, so InitLootContent serves as the full redraw after
        // every claim.
        UpdateContent();
    }

    private void UpdateContent()
    {
        DailyLootManager.STATE state = ManagerBase<DailyLootManager>.Instance.m_currState;

        // In the other states, such as NormalClaim and NoClaim, both buttons are hidden.
        m_adButton.gameObject.SetActive(state == DailyLootManager.STATE.AdClaim);
        m_chestButton.gameObject.SetActive(state == DailyLootManager.STATE.ChestClaim);
    }

    private IEnumerator UpdateTime()
    {
        while (true)
        {
            DailyLootManager manager = ManagerBase<DailyLootManager>.Instance;

            // The countdown runs only while online and waiting, in AdClaim or NoClaim; in any
            // other case the text is cleared.
            if (manager.IsOnline && (manager.m_currState == DailyLootManager.STATE.AdClaim || manager.m_currState == DailyLootManager.STATE.NoClaim))
            {
                System.TimeSpan dt = manager.GetTimeLeft();
                // A deadline that has already passed shows 00:00:00 instead of negative parts.
                if (dt < System.TimeSpan.Zero)
                {
                    dt = System.TimeSpan.Zero;
                }
                // For example, 1 h 5 min 9 s left shows "01:05:09".
                m_timerTxt.text = string.Format("{0}:{1}:{2}", dt.Hours.ToString("00"), dt.Minutes.ToString("00"), dt.Seconds.ToString("00"));
            }
            else
            {
                m_timerTxt.text = string.Empty;
            }

            yield return new WaitForSeconds(1.0f);
        }
    }

    private void OnClickLoot(int index)
    {
        DailyLootManager manager = ManagerBase<DailyLootManager>.Instance;
        DailyLoot loot = manager.m_lootList[index];

        // An already-open bottle, or any state other than NormalClaim, only plays the cancel
        // sound.
        if (loot.m_claimed || manager.m_currState != DailyLootManager.STATE.NormalClaim)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.MENU_CANCEL);
            return;
        }

        ClaimLoot(loot);
    }

    private void ClaimLoot(DailyLoot loot)
    {
        // The manager marks the loot first so the repaint that follows shows the bottle open; the
        // reward is granted last.
        ManagerBase<DailyLootManager>.Instance.ClaimLoot(loot);
        InitLootContent();
        ManagerBase<DailyLootManager>.Instance.GetReward(loot);
    }

    public void OnClickWatchAd()
    {
        if (ManagerBase<DailyLootManager>.Instance.m_currState != DailyLootManager.STATE.AdClaim)
        {
            return;
        }

        // The ad claims the manager's m_freeDailyLoot, not a tapped bottle. An unsuccessful ad, or
        // no free loot, claims nothing.
        ManagerBase<AdManager>.Instance.ShowVideoAds(VideoAdsLocation.DAILY_LOOT, delegate (bool success)
        {
            DailyLoot loot = ManagerBase<DailyLootManager>.Instance.m_freeDailyLoot;
            if (success && loot != null)
            {
                ClaimLoot(loot);
            }
        });
    }

    public void OnClickChest()
    {
        // Taps outside ChestClaim do nothing.
        if (ManagerBase<DailyLootManager>.Instance.m_currState == DailyLootManager.STATE.ChestClaim)
        {
            ManagerBase<DailyLootManager>.Instance.ClaimChest();
        }
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }
}
