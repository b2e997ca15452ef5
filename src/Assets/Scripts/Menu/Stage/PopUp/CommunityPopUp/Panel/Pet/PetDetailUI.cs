/*
 * SetSlot has to be called before Open, because Open and Focus redraw everything from m_slot
 * through PopulateInfo. Equipping and upgrading each change PetManager state, save the game at
 * once, and redraw. An upgrade checks light seeds against UpgradeCost, deducts them, levels the
 * slot up and sends a resource sink analytic event.
 */
using UnityEngine;

// A pet skin's details: its stat and damage, equip it, level it up with light seeds.
public class PetDetailUI : PopUpBase
{
    public Spine.Unity.SkeletonAnimation m_petSpine;
    public tk2dTextMesh m_nameTxt;
    public tk2dTextMesh m_levelTxt;
    public tk2dSprite m_statIcon;
    public tk2dTextMesh m_statTxt;
    public tk2dTextMesh m_damageTxt;
    public tk2dTextMesh m_upgradeCostTxt;
    public ButtonBase m_upgradeButton;
    public ButtonBase m_equipButton;
    public GameObject m_equippedGO;

    private PetSkinSlot m_slot;

    public override void Init()
    {
        m_upgradeButton.Init();
        m_equipButton.Init();
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        gameObject.SetActive(true);
        PopulateInfo();
    }

    public override void Focus()
    {
        PopulateInfo();
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        gameObject.SetActive(false);
        return true;
    }

    public void SetSlot(PetSkinSlot slot)
    {
        m_slot = slot;
    }

    private void PopulateInfo()
    {
        m_petSpine.Skeleton.SetSkin(m_slot.m_petData.SkinName);
        // The slots are reset to the setup pose after the skin change, so the new skin's
        // attachments show instead of ones left over from the last skin.
        m_petSpine.Skeleton.SetSlotsToSetupPose();

        m_nameTxt.text = m_slot.m_petData.Name;
        m_levelTxt.text = string.Format(Language.Get("ui_textformat_level", "Game"), m_slot.m_level);

        m_statIcon.SetSprite(Stat.GetIconType(m_slot.m_stat.type));
        m_statTxt.text = m_slot.m_stat.GetDescription(FontColorManager.GetColor(FONT_COLOR_TYPE.StatBuffGreen), FontColorManager.GetColor(FONT_COLOR_TYPE.Default));
        // The arguments are used out of order: the label ({1}) comes first, then the colour code
        // ({2}), then "+" and the damage ({0}). A damage of 25 reads as the label followed by a
        // coloured "+25".
        m_damageTxt.text = string.Format("{1} {2}+{0}", m_slot.GetDamage, Language.Get("stat_pet_damage_shortdesc", "Stats"),
            FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.StatBuffGreen));
        m_upgradeCostTxt.text = m_slot.UpgradeCost.ToString();

        bool equip = ManagerBase<PetManager>.Instance.IsEquip(m_slot);
        // While this skin is equipped, the equip button is replaced by the equipped marker.
        m_equipButton.gameObject.SetActive(!equip);
        m_equippedGO.SetActive(equip);
    }

    public void OnClickEquip()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PLAYER_LEARNAURA);
        ManagerBase<PetManager>.Instance.EquipSkin(m_slot);
        SaveSystem.SaveGame(true);
        PopulateInfo();
    }

    public void OnClickUpgrade()
    {
        // The cost is read once and used for the check, the deduction and the analytic event, so
        // all three agree even though the upgrade changes UpgradeCost.
        int cost = m_slot.UpgradeCost;
        // When seeds are short, a popup is stacked, and nothing is spent or saved.
        if (ManagerBase<GuildManager>.Instance.m_lightSeed < cost)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);
            ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughLightSeedPopUp(StageManagerUI.POP_STYLE.Stack);
            return;
        }

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);
        // A negative amount deducts the cost.
        ManagerBase<GuildManager>.Instance.AddLightSeed(-cost, true);
        ManagerBase<PetManager>.Instance.UpgradePet(m_slot);
        ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic(ResourceFlowType.Sink, ResourceCurrency.LightSeed, cost, "Guild", "UpgradeTurtieSkin");

        SaveSystem.SaveGame(true);
        PopulateInfo();
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }
}
