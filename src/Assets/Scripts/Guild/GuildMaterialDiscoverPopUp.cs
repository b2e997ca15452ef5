/*
 * Presents purchased guild materials as a group of animated icons over a fading overlay.
 * SetVariables must supply the array before Open, which starts a coroutine that fades the overlay,
 * lays out and animates one icon per entry, and only allows closing after half a second. Icon
 * objects are kept in m_guildMatItemUIList and reused across openings. The list grows by cloning a
 * hidden sample, and on close every icon is hidden for the next use.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class GuildMaterialDiscoverPopUp : PopUpBase
{
    #region Variables
    #region General
    [Header("General")]
    public tk2dSlicedSprite m_overlay;
    #endregion

    #region Material Icon Properties
    [Header("Material Icon Properties")]
    private GuildPurchasedMaterial[] m_purchasedMaterial;

    public GameObject m_materialIconSample;
    public Transform m_container;
    #endregion

    /// <summary>
    /// Holds back OnClickClose until the intro coroutine has waited its half second.
    /// </summary>
    private bool m_canClose;
    private MaterialData m_data;
    public List<GuildMaterialItemUI> m_guildMatItemUIList = new List<GuildMaterialItemUI>();
    #endregion

    public override void Init()
    {
        m_canClose = false;
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);
        StartCoroutine(DiscoverMaterialAnimation());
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

    /// <summary>
    /// Must be called before Open, because PopulateItemUI reads this array's length.
    /// </summary>
    public void SetVariables(GuildPurchasedMaterial[] purchasedMaterial)
    {
        m_purchasedMaterial = purchasedMaterial;
    }

    public void OnClickClose()
    {
        // Taps during the intro are ignored.
        if (!m_canClose) return;

        // Hiding every icon keeps extras from a larger earlier batch out of view when a smaller
        // batch is shown next.
        Reset();

        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    IEnumerator DiscoverMaterialAnimation()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PREMIUM_IAP_GET);
        m_canClose = false;

        // Alpha is set to 0 before the fade, so each opening starts from a transparent overlay.
        m_overlay.SetAlpha(0);
        m_overlay.DoTweenFade(0.85f, 0.2f);

        PopulateItemUI();

        yield return new WaitForSeconds(0.5f);
        {
            m_canClose = true;
        }
    }

    private void Reset()
    {
        for (int i = 0; i < m_guildMatItemUIList.Count; ++i)
        {
            m_guildMatItemUIList[i].gameObject.SetActive(false);
        }
    }

    private void PopulateItemUI()
    {
        float iconSpacing = 2f;
        Vector3 containerStartPos = Vector3.zero;

        // Four items form a 2 by 2 grid and other counts use rows of three. Worked offsets: 2
        // items give x = -1, 1; 4 items give (-1, 1), (1, 1), (-1, -1), (1, -1); 3 items give x =
        // -2, 0, 2; 5 or more items start at (-2, 1).
        if (m_purchasedMaterial.Length == 4 || m_purchasedMaterial.Length == 2)
        {
            containerStartPos.x -= iconSpacing * 0.5f;
            if (m_purchasedMaterial.Length > 2)
            {
                containerStartPos.y += iconSpacing * 0.5f;
            }
        }
        else
        {
            if (m_purchasedMaterial.Length > 1)
            {
                containerStartPos.x -= iconSpacing;
            }
            if (m_purchasedMaterial.Length > 3)
            {
                containerStartPos.y += iconSpacing * 0.5f;
            }
        }

        int x = 0;
        int y = 0;

        for (int i = 0; i < m_purchasedMaterial.Length; ++i)
        {
            // Only the container's z is kept; x and y are replaced by the computed offsets.
            Vector3 pos = m_container.position;

            // More purchases than pooled icons, so one new icon is cloned for this index.
            if (i > m_guildMatItemUIList.Count - 1)
            {
                SpawnMaterialIcon();
            }

            m_guildMatItemUIList[i].gameObject.SetActive(true);
            m_guildMatItemUIList[i].Init(m_purchasedMaterial[i].m_data, m_purchasedMaterial[i].m_amount);
            pos.x = containerStartPos.x + (iconSpacing * x);
            pos.y = containerStartPos.y - (iconSpacing * y);
            x++;
            // Wraps to a new row after two columns for four items, otherwise after three.
            if (m_purchasedMaterial.Length == 4)
            {
                if (x == 2)
                {
                    y++;
                    x = 0;
                }
            }
            else
            {
                if (x == 3)
                {
                    y++;
                    x = 0;
                }
            }

            // The icon is given its target position here and runs its own animation.
            m_guildMatItemUIList[i].PlayAnim(pos);
        }
    }

    //Need to spawn more if needed
    private void SpawnMaterialIcon()
    {
        // The sample is activated so the clone starts active, then hidden again so the template
        // itself never shows.
        m_materialIconSample.SetActive(true);
        GameObject newMaterialIcon = Instantiate(m_materialIconSample, m_container) as GameObject;
        GuildMaterialItemUI materialItemUI = newMaterialIcon.GetComponent<GuildMaterialItemUI>();
        m_guildMatItemUIList.Add(materialItemUI);
        m_materialIconSample.SetActive(false);
    }

}
