/*
 * Heads-up display of boss health and fight time during a guild boss fight. Init records a hidden
 * start position 2 units above the scene position and clones m_numBar health segments from a
 * template. SetActive slides the display down, splits the boss's maximum health across the
 * segments and draws current health and the timer. It also starts a coroutine that refreshes the
 * timer while GuildBossManager.m_start is true. UpdateHealthBar fills the segments in list order
 * from the boss's current health and plays a critical-hurt animation when the partly filled
 * segment moves to a lower index. Reset moves the display back up and hides it.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class GuildBossHpUI : MonoBehaviour
{
    public tk2dSlicedSprite m_timerSprite;
    public tk2dTextMesh m_healthAmountTxt;
    public tk2dTextMesh m_healthMaxTxt;
    public tk2dTextMesh m_timerTxt;
    public GameObject m_lightSeedPanelUI;
    
    [Header("New Hp Bar UI")]
    public List<GuildBossHpBarUI> m_guildBossHpBarUIList = new List<GuildBossHpBarUI>();
    public GameObject m_guildBossHpBarUIPrefab;
    public Transform m_hpBarContainer;
    public float m_hpBarSpace = 0.05f;
    public IconText m_petDamageIconTxt;
    
    public int m_numBar;
    
    private Vector3 m_startPos;
    private Vector3 m_displayPos;

    private int m_hpIndexBar;
    private float m_timerMaxSpriteLength = 1f;
    
    public void Init()
    {
        m_startPos = transform.position + Vector3.up * 2f;
        m_displayPos = transform.position;
        
        PopulateHpBar();
        
        gameObject.SetActive(false);
    }

    public void UpdatePetDamageInfo()
    {
        m_petDamageIconTxt.gameObject.SetActive(true);
        var buffLevel = ManagerBase<GuildManager>.Instance.GuildBuffLevel;
        m_petDamageIconTxt.SetText(ManagerBase<GuildManager>.Instance.GetPetBuffDamageTxtFormat());
    }

    private void PopulateHpBar()
    {
        for (int i = 0; i < m_numBar; i++)
        {
            GameObject panel = Instantiate(m_guildBossHpBarUIPrefab, m_hpBarContainer);
            // Segments are spaced along x from the template's position. With a space of 0.05 and 4
            // bars, the offsets are 0, 0.05, 0.10 and 0.15.
            panel.transform.position = m_guildBossHpBarUIPrefab.transform.position + Vector3.right * (i * m_hpBarSpace);

            GuildBossHpBarUI hpBarUI = panel.GetComponent<GuildBossHpBarUI>();
            m_guildBossHpBarUIList.Add(hpBarUI);
        }

        // The timer bar length runs from the first segment's x to the last segment's x, plus the
        // full width of the last segment's fill sprite (twice its extents), converted to pixels.
        // This needs at least one segment, because it reads the first and last list entries.
        var positionDifference = m_guildBossHpBarUIList[m_guildBossHpBarUIList.Count - 1].transform.position.x
                              - m_guildBossHpBarUIList[0].transform.position.x;

        positionDifference += m_guildBossHpBarUIList[m_guildBossHpBarUIList.Count - 1].m_hpFillProgress.m_clippedSprite.GetBounds().extents.x * 2;
        
        m_timerMaxSpriteLength = positionDifference * MainCameraSystem.PixelPerMeter;

        // Clones were made while the template was active, so they stay active after the template
        // itself is hidden.
        m_guildBossHpBarUIPrefab.SetActive(false);
    }

    public void SetActive()
    {
        gameObject.SetActive(true);
        transform.DOMoveY(m_displayPos.y, 1f).SetEase(Ease.OutSine);
        m_lightSeedPanelUI.SetActive(false);
        
        InitHealthBars();
        UpdateHealthBar();
        UpdatePetDamageInfo();
        UpdateTimer();
        StartCoroutine(UpdateTimerRoutine());
    }

    public void SetLightSeedPanelActive()
    {
        m_lightSeedPanelUI.SetActive(true);
    }
    
    public void Reset()
    {
        transform.SetPositionY(m_startPos.y);
        gameObject.SetActive(false);
    }
    
    private void InitHealthBars()
    {
        int healthMax = (int)ManagerBase<GuildManager>.Instance.MyGuildBoss.m_maxHealth;
        // Each segment gets the integer share, and segment 0 also takes the leftover. Example:
        // 1000 over 3 bars gives 333 each, a remainder of 1, and 334 for segment 0, so the shares
        // sum to exactly 1000.
        int remainderAddition = (int)((float)healthMax / (float)m_numBar);
        int remainder = healthMax - m_numBar * remainderAddition;
        
        m_healthMaxTxt.text = healthMax.ToString();

        for (int i = 0; i < m_guildBossHpBarUIList.Count; i++)
        {
            if (i == 0)
            {
                m_guildBossHpBarUIList[i].Init(remainderAddition + remainder);
            }
            else
            {
                m_guildBossHpBarUIList[i].Init(remainderAddition);
            }
        }

        // Resets the tracked partial segment, so the first UpdateHealthBar after setup compares
        // against 0.
        m_hpIndexBar = 0;
    }

    public void UpdateHealthBar()
    {
        int healthAmount = (int)ManagerBase<GuildBossManager>.Instance.m_bossHealth;
        m_healthAmountTxt.text = healthAmount.ToString();
        
        int currHpIndexBar = 0;

        for (int i = 0; i < m_guildBossHpBarUIList.Count; i++)
        {
            // The test is strict, so a segment is filled to its maximum only when the remaining
            // health exceeds it. Example with 334/333/333: at 1000 HP, segments 0 and 1 are full
            // and segment 2 receives exactly 333 as the partial one. At 500 HP, segment 0 is full,
            // segment 1 gets 166, and segment 2 is 0.
            if (healthAmount > m_guildBossHpBarUIList[i].m_maxHp)
            {
                healthAmount = healthAmount - m_guildBossHpBarUIList[i].m_maxHp;
                m_guildBossHpBarUIList[i].UpdateHp(m_guildBossHpBarUIList[i].m_maxHp);
            }
            else if (healthAmount > 0)
            {
                currHpIndexBar = i;
                
                m_guildBossHpBarUIList[i].UpdateHp(healthAmount, true);
                healthAmount = 0;
            }
            else
            {
                m_guildBossHpBarUIList[i].UpdateHp(0);
            }
        }

        // The hurt animation plays only when the previous partial index was above 0. For example,
        // going from index 2 to 1 plays it, but the first update after InitHealthBars, going from
        // 0 to 2, does not.
        if (m_hpIndexBar != currHpIndexBar)
        {
            if (m_hpIndexBar > 0)
            {
                ManagerBase<GuildBossManager>.Instance.m_battleGuildBoss.PlayBossCriticalHurt();
            }
            
            m_hpIndexBar = currHpIndexBar;
        }

        // Health is left over only when the boss's current health exceeds the sum of all segment
        // maxima.
        if (healthAmount > 0)
        {
            Debug.LogWarning("STILL GOT REMAINING HP TO DISPLAY!?");
        }
    }

    public void UpdateTimer()
    {
        // The timer bar width is the manager's time ratio times the pixel length measured in
        // PopulateHpBar.
        m_timerSprite.SetDimensionX(ManagerBase<GuildBossManager>.Instance.BossTimerRatio * m_timerMaxSpriteLength);
        m_timerTxt.text = ManagerBase<GuildBossManager>.Instance.m_bossTime.ToString("0.0");
    }

    IEnumerator UpdateTimerRoutine()
    {
        // The first loop waits frame by frame for the fight to start. The second loop refreshes
        // the timer every frame until m_start turns false, and then the coroutine ends.
        while (true)
        {
            if (ManagerBase<GuildBossManager>.Instance.m_start)
            {
                break;
            }
            yield return null;
        }

        while (ManagerBase<GuildBossManager>.Instance.m_start)
        {
            UpdateTimer();
            yield return null;
        }
    }
}
