/*
 * A popup showing one dress: its name, level, description, spine preview, stats and upgrade costs.
 * SetDress has to be called before Open, because Open and Focus rebuild everything from m_dress
 * through UpdateContent. An upgrade checks materials with GuildManager, crafts the dress,
 * refreshes this popup, stacks a reward popup and saves.
 */
using Spine.Unity;
using UnityEngine;

public class AvatarDetailUI : PopUpBase
{
    public enum DISPLAY_TYPE
    {
        Owned,
    }

    public tk2dTextMesh m_nameTxt;
    public tk2dTextMesh m_levelTxt;
    public tk2dTextMesh m_descTxt;
    public SkeletonAnimation m_bodySpine;
    public SkeletonAnimation m_headSpine;
    public DressStatIconPanelUI m_statIconPanel;
    public tk2dTextMesh[] m_statTxtList;
    public MaterialCostItemUI[] m_materialCostItemUIList;
    public ButtonBase m_upgradeButton;
    public GameObject m_maxLevelGO;

    private Dress m_dress;
    private DISPLAY_TYPE m_displayType;

    public override void Init()
    {
        // The popup starts hidden; Open shows it.
        m_upgradeButton.Init();
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);
        UpdateContent();
    }

    public override void Focus()
    {
        UpdateContent();
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        gameObject.SetActive(false);
        return true;
    }

    public void SetDress(Dress dress, DISPLAY_TYPE type)
    {
        m_dress = dress;
        m_displayType = type;
    }

    private void UpdateContent()
    {
        DressData dressData = m_dress.m_dressData;
        string levelFormat = Language.Get("ui_textformat_level", "Game");

        m_nameTxt.text = dressData.Name;
        m_levelTxt.text = string.Format(levelFormat, m_dress.m_level);
        m_descTxt.text = dressData.Description;

        // Only one rig is shown: head dresses use the head spine, and every other dress type uses
        // the body spine.
        bool isHead = dressData.m_dressType == DressData.DRESS_TYPE.Head;
        m_headSpine.gameObject.SetActive(isHead);
        m_bodySpine.gameObject.SetActive(!isHead);
        ManagerBase<AvatarManager>.Instance.SetSkin(isHead ? m_headSpine : m_bodySpine, dressData, false);

        m_statIconPanel.Init(m_dress, true);
        for (int i = 0; i < m_statTxtList.Length; i++)
        {
            // Stat rows beyond the dress's stat count are hidden. For example, 3 rows and 2 stats
            // hides row index 2.
            m_statTxtList[i].gameObject.SetActive(i < dressData.m_statList.Length);
            if (i >= dressData.m_statList.Length)
            {
                continue;
            }

            // A stat that is still locked shows its unlock level in place of its description. For
            // example, a level 2 dress with unlock level 5 shows the level text for 5.
            if (m_dress.m_level < dressData.m_unlockLevel[i])
            {
                m_statTxtList[i].text = string.Format(levelFormat, dressData.m_unlockLevel[i]);
            }
            else
            {
                m_statTxtList[i].text = m_dress.m_currStatList[i].GetDescription();
            }
        }

        // The upgrade button needs all of these: the Owned display type, an owned dress, and a
        // level below the maximum. The max-level marker depends only on the level.
        bool canUpgrade = m_displayType == DISPLAY_TYPE.Owned && m_dress.m_owned && !m_dress.IsMaxLevel;
        m_upgradeButton.gameObject.SetActive(canUpgrade);
        m_maxLevelGO.SetActive(m_dress.IsMaxLevel);

        MaterialCost[] materialCostList = dressData.m_materialCostList;
        for (int i = 0; i < m_materialCostItemUIList.Length; i++)
        {
            // Cost rows are filled only when an upgrade is offered, with the cost cast to int.
            // Rows past the cost list, or every row when no upgrade is offered, are hidden.
            if (canUpgrade && i < materialCostList.Length)
            {
                m_materialCostItemUIList[i].Init(materialCostList[i].m_materialData, (int)materialCostList[i].m_upgradeCost);
            }
            else
            {
                m_materialCostItemUIList[i].gameObject.SetActive(false);
            }
        }
    }

    public void OnClickUpgrade()
    {
        DressData dressData = m_dress.m_dressData;

        // When materials are short, a popup is stacked, and nothing is spent or saved.
        if (!ManagerBase<GuildManager>.Instance.CheckPurchaseable(dressData, GuildManager.MATERIAL_CONSUME_TYPE.Upgrade))
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);
            ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughMaterialPopUp(dressData, GuildManager.MATERIAL_CONSUME_TYPE.Upgrade, StageManagerUI.POP_STYLE.Stack);
            return;
        }

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_VENDORITEMS);
        ManagerBase<GuildManager>.Instance.CraftDress(dressData, GuildManager.MATERIAL_CONSUME_TYPE.Upgrade);
        ManagerBase<AvatarManager>.Instance.m_checkForUpgradeableDress = true;
        // The popup is redrawn before the reward popup is stacked, so it already shows the new
        // level and costs behind it.
        UpdateContent();

        ManagerBase<StageManagerUI>.Instance.DisplayAvatarRewardUI(dressData.m_id, dressData.m_dressType, AvatarRewardUI.DISPLAY_TYPE.Upgrade, null, StageManagerUI.POP_STYLE.Stack);

        SaveSystem.SaveGame(true);
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }
}
