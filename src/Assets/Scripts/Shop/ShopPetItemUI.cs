/*
 * Shows a pet skin offer that is bought with light seeds, or upgraded once it is owned. Init
 * stores the slot and sets the skin, name, price, stat icon and button visibility. UpdateInfo
 * clears the confirmation, writes the stat and damage texts, and sets the visibility again. Buying
 * takes two taps. The second tap spends seeds, obtains the skin from PetManager and opens a
 * discover popup. That popup receives OnPurchaseComplete, which refreshes the page and then this
 * row.
 */
using UnityEngine;
using Spine.Unity;


public class ShopPetItemUI : MonoBehaviour
{
    public PetShopPage m_petShopPage;
    public SkeletonAnimation m_skeleton;
    public tk2dTextMesh m_nameTxt;
    public tk2dSprite m_statIcon;
    public IconText m_priceIconTxt;
    public ButtonBase m_upgradeButton;
    public CommonButton m_buyButton;
    public ButtonBase m_notEnoughBuyButton;
    public tk2dTextMesh m_levelTxt;

    [Header("Stat")]
    public IconText m_statTxt;
    public tk2dTextMesh m_turtieDmgStatTxt;

    PetSkinSlot m_slot;

    bool m_waitingForConfirmation;
    /// <summary>
    /// Unlike the other shop rows, this setter only toggles the buy button's enabled state and
    /// leaves its label unchanged.
    /// </summary>
    bool WaitingForConfirmation
    {
        get { return m_waitingForConfirmation; }
        set
        {
            m_waitingForConfirmation = value;
            m_buyButton.EnableButton(!m_waitingForConfirmation);
        }
    }

    public void Init(PetSkinSlot slot)
    {
        m_slot = slot;

        m_buyButton.Init();
        m_notEnoughBuyButton.Init();
        m_upgradeButton.Init();

        PopulateInfo();
    }

    void PopulateInfo()
    {
        m_skeleton.Skeleton.SetSkin(m_slot.m_petData.SkinName);

        m_nameTxt.text = m_slot.m_petData.Name;
        m_priceIconTxt.SetText(m_slot.m_petData.m_cost.ToString());
        m_statIcon.SetSprite(Stat.GetIconType(m_slot.m_petData.m_stat.type));

        // Visibility rules: an owned pet shows the upgrade button and the level; an unowned pet
        // shows its price and either the buy button or the not-enough button, depending on the
        // light seed balance, with an equal balance counting as enough.
        bool owned = m_slot.m_owned;
        bool enoughLightSeed = ManagerBase<GuildManager>.Instance.m_lightSeed >= m_slot.m_petData.m_cost;

        m_upgradeButton.gameObject.SetActive(owned);

        m_priceIconTxt.gameObject.SetActive(!owned);

        m_buyButton.gameObject.SetActive(!owned && enoughLightSeed);
        m_notEnoughBuyButton.gameObject.SetActive(!owned && !enoughLightSeed);

        m_levelTxt.gameObject.SetActive(owned);
        if (owned)
            m_levelTxt.text = string.Format(Language.Get("ui_textformat_level", "Game"), m_slot.m_level);
    }

    public void UpdateInfo()
    {
        WaitingForConfirmation = false;

        bool owned = m_slot.m_owned;
        bool enoughLightSeed = ManagerBase<GuildManager>.Instance.m_lightSeed >= m_slot.m_petData.m_cost;

        // An owned pet's stat text comes from the slot's own stat, while an unowned pet shows the
        // stat from its pet data; both use the buff green color plus the default color.
        if (m_slot.m_owned)
        {
            m_statTxt.SetText(m_slot.m_stat.GetDescription(FontColorManager.GetColor(FONT_COLOR_TYPE.StatBuffGreen), FontColorManager.GetColor(FONT_COLOR_TYPE.Default)));
        }
        else
        {
            m_statTxt.SetText(m_slot.m_petData.m_stat.GetDescription(FontColorManager.GetColor(FONT_COLOR_TYPE.StatBuffGreen), FontColorManager.GetColor(FONT_COLOR_TYPE.Default)));
        }

        // The placeholders are reordered, so the text reads label, color code, "+", damage: the
        // label is {1}, the color code is {2} and the damage is {0}.
        string val = "{1} {2}+{0}";
        m_turtieDmgStatTxt.text = string.Format(val, m_slot.GetDamage, Language.Get("stat_pet_damage_shortdesc", "Stats"), FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.StatBuffGreen));

        m_upgradeButton.gameObject.SetActive(owned);

        m_priceIconTxt.gameObject.SetActive(!owned);

        m_buyButton.gameObject.SetActive(!owned && enoughLightSeed);
        m_notEnoughBuyButton.gameObject.SetActive(!owned && !enoughLightSeed);

        m_levelTxt.gameObject.SetActive(owned);
        if (owned)
            m_levelTxt.text = string.Format(Language.Get("ui_textformat_level", "Game"), m_slot.m_level);
    }

    public void OnClickBuy()
    {
        if (!WaitingForConfirmation)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);
            WaitingForConfirmation = true;
            return;
        }

        // If the seeds fall short on the second tap, nothing happens and the confirmation stays
        // armed.
        if (ManagerBase<GuildManager>.Instance.m_lightSeed >= m_slot.m_petData.m_cost)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_VENDORITEMS);

            // The skin is obtained and the discover popup is opened before the seeds are deducted;
            // OnPurchaseComplete is handed to the popup as its callback.
            PetSkinSlot newSkin = ManagerBase<PetManager>.Instance.GetNewSkin(m_slot.m_petData);
            ManagerBase<StageManagerUI>.Instance.DisplayPetDiscoverUI(newSkin, OnPurchaseComplete, StageManagerUI.POP_STYLE.Stack);

            ManagerBase<GuildManager>.Instance.AddLightSeed(-m_slot.m_petData.m_cost, true);
            ManagerBase<GuildManager>.Instance.DecreaseUpdateTime(50f);

            ManagerBase<AnalyticsManager>.Instance.SendResourceAnalytic(ResourceFlowType.Sink, ResourceCurrency.LightSeed, m_slot.m_petData.m_cost, "Guild", "BuyTurtieSkin");

            SaveSystem.SaveGame(true);
        }
    }

    public void OnClickNotEnoughLightSeed()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);
        ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughLightSeedPopUp(StageManagerUI.POP_STYLE.Stack);
    }

    public void OnClickUpgrade()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayPetDetailUI(m_slot, StageManagerUI.POP_STYLE.Stack);
    }

    /// <summary>
    /// The shop page is repopulated first and this row's info is updated second.
    /// </summary>
    void OnPurchaseComplete()
    {
        m_petShopPage.PopulateInfo();
        UpdateInfo();
    }
}
