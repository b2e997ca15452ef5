/*
 * Shows the details popup for one player creature: its name tinted by creature type, its icon, its
 * final combat stats, its learned auras and a purchase offer for the premium item that unlocks
 * evolved icons. SetPlayerFairyDetailUI must store the creature before Open runs, because Open
 * builds the whole display from it. Init runs first and once: it fills the offer texts, creates
 * the 15 aura icons and hides the popup. Tapping an aura icon calls back into OpenAuraStatPopUp,
 * which shows a small stat bubble that hides itself after three seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerFairyDetailUI : PopUpBase
{
    [Header("Fairy Info")]
    public tk2dTextMesh m_fairyName;
    public tk2dSprite m_fairyIcon;
    /// <summary>
    /// Indexed by creature type: entry 0 for TypeA, 1 for TypeB and 2 for TypeC, so the array needs
    /// at least three colors.
    /// </summary>
    public Color[] m_fairyNameColors;

    [Header("Fairy Details")]
    public tk2dTextMesh m_damageText;
    public tk2dTextMesh m_chargeTxt;
    public tk2dTextMesh m_critChanceTxt;
    public tk2dTextMesh m_dodgeText;
    public tk2dTextMesh m_critDmgText;
    public tk2dTextMesh m_descriptionText;
    /// <summary>
    /// Holds the 15 icons that PopulateAuraIcons creates in Init; SetAuraDetails fills them from
    /// the front and leaves the rest in their reset state.
    /// </summary>
    private List<PlayerFairyAuraIcon> m_auraIconList = new List<PlayerFairyAuraIcon>();
    [Header("Aura Icon Stuff")]
    public GameObject m_auraIconSample;
    public GameObject m_auraIconContainer;


    /// <summary>
    /// Stored by SetPlayerFairyDetailUI, then read by RefreshFairyDetails and SetAuraDetails on
    /// each Open.
    /// </summary>
    private PlayerCreatureItemUI m_creatureItemUI;

    [Header("IAP Stuff")]
    public GameObject m_emptyButton;
    public GameObject m_purchaseButton;
    public tk2dTextMesh m_priceText;
    public tk2dTextMesh m_purchasedText;
    public tk2dTextMesh m_iapNameTxt;
    public tk2dTextMesh m_iapDescText;

    [Header("Aura pop up desc stuff")]
    public GameObject m_auraPopUp;
    public tk2dTextMesh m_statName1;
    public tk2dTextMesh m_statValue1;
    public tk2dSprite m_statIcon1;
    public tk2dTextMesh m_statName2;
    public tk2dTextMesh m_statValue2;
    public tk2dSprite m_statIcon2;

    [Header("Misc Stuff")]
    public DimLockUI m_dimLock;


    /// <summary>
    /// Store product key used only to look up the localized price; the name and description come
    /// from the premium item lookup instead.
    /// </summary>
    const string m_iapIndentifier = "com.evmevan.lightaway.keepersofthelight";

    public override void Init()
    {
        this.gameObject.SetActive(false);
        UpdateIAPContents();
        UpdateIAPButtonUI();
        // The icons are built once here, and every later Open only resets and refills them.
        PopulateAuraIcons();

        m_dimLock.SetStage(5);

    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        this.gameObject.SetActive(true);
        m_auraPopUp.SetActive(false);
        // Reads the creature stored by SetPlayerFairyDetailUI, so that call has to come first or
        // the member access fails.
        RefreshFairyDetails(m_creatureItemUI);
        // Re-checked on every open, so the buttons follow the current purchase flag.
        UpdateIAPButtonUI();

        // The dim lock stays on until the tutorial has reached EndOfPrefixTutorial.
        if(ManagerBase<TutorialManager>.Instance.m_currStep == TutorialManager.TUTORIAL_PREFIX_STEP.EndOfPrefixTutorial)
        {
            m_dimLock.SetActive(false);
        }
        else
        {
            m_dimLock.SetActive(true);
        }
    }

    public override void Focus()
    {
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        this.gameObject.SetActive(false);
        return true;
    }

    //Close button
    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    public void SetPlayerFairyDetailUI(PlayerCreatureItemUI creature)
    {
        m_creatureItemUI = creature;
    }

    void RefreshFairyDetails(PlayerCreatureItemUI creature)
    {
        Color fairyColor = Color.white;
        // Any creature type other than A, B or C keeps the default white name color.
        switch (creature.m_slot.BaseSettings.m_type)
        {
            case CREATURE_TYPE.TypeA:
                fairyColor = m_fairyNameColors[0];
                break;
            case CREATURE_TYPE.TypeB:
                fairyColor = m_fairyNameColors[1];
                break;
            case CREATURE_TYPE.TypeC:
                fairyColor = m_fairyNameColors[2];
                break;
        }

        // Once the premium item is owned, every creature shows its evolved icon instead of the
        // base one.
        if(ManagerBase<CreatureManager>.Instance.PurchasedKeepersOfTheLight)
        {
            m_fairyIcon.SetSprite(creature.m_slot.BaseSettings.m_evolvedIconSprite.SpriteName);
        }
        else
        {
            m_fairyIcon.SetSprite(creature.m_slot.BaseSettings.m_iconSprite.SpriteName);    
        }
        m_fairyName.text = creature.m_slot.BaseSettings.Name;
        m_fairyName.color = fairyColor;

        m_damageText.text = CalculationSystem.ValueToString(creature.m_slot.m_finalDamage);
        m_critChanceTxt.text = creature.m_slot.m_finalCriticalChance + "%";
        m_critDmgText.text = "x"+creature.m_slot.FinalCriticalDamageMultiplier;
        m_dodgeText.text = creature.m_slot.m_finalDodgeChance + "%";
        m_chargeTxt.text = "x" + creature.m_slot.m_finalChargeDamage;
        m_descriptionText.text = creature.m_slot.BaseSettings.Description;

        // SetAuraDetails reads m_creatureItemUI rather than the creature parameter; Open passes
        // that same field, so both refer to the same creature.
        SetAuraDetails();

    }

    void PopulateAuraIcons()
    {
        // The sample is switched on while cloning so the copies start active, then hidden again so
        // only the copies are visible.
        m_auraIconSample.SetActive(true);

        for (int i = 0; i < 3; i ++)
        {
            for (int j = 0; j < 5; j++)
            {
                GameObject auraIcon = GameObject.Instantiate(m_auraIconSample.gameObject) as GameObject;
                auraIcon.transform.parent = m_auraIconContainer.transform;

                // Lays the icons out as 3 rows of 5, one world unit apart. For example, row i=1,
                // column j=2 lands at the sample position plus (2, -1, 0).
                auraIcon.transform.position = m_auraIconSample.transform.position + Vector3.right * 1f * j +  Vector3.down * 1f * i;
                PlayerFairyAuraIcon icon = auraIcon.GetComponent<PlayerFairyAuraIcon>();
                m_auraIconList.Add(icon);
            }
        }
        m_auraIconSample.SetActive(false);
        
    }

    void ResetAuraDetails()
    {
        for (int i = 0; i < m_auraIconList.Count; i++)
        {
            m_auraIconList[i].Reset();
        }
    }

    void SetAuraDetails()
    {
        // Resetting first clears icons that were filled for a creature shown earlier, since the
        // new creature may have fewer auras.
        ResetAuraDetails();
        // These three lists are read in parallel: entry i of each describes the i-th learned aura.
        // The loop assumes the tier and type lists are at least as long as the level list.
        List<int> m_skillLevelReqList = ManagerBase<CreatureManager>.Instance.m_randomSkillLearned;
        List<int> m_skillTierReqList = ManagerBase<CreatureManager>.Instance.m_randomSkillTierLearned;
        List<int> m_skillCreatureTypeList = ManagerBase<CreatureManager>.Instance.m_creatureTypeIdSkillLearned;

        int selectedCreatureTypeId = (int)m_creatureItemUI.m_slot.BaseSettings.m_type;
        int iconListId = 0;
        for (int i = 0; i < m_skillLevelReqList.Count; i++)
        {
            // Stops once all 15 icons are filled, so further matching auras are not shown.
            if(iconListId > m_auraIconList.Count - 1)
            {
                break;
            }
            
            // The random skill id is 1-based from the list position. For example, with type list
            // [0, 1, 0] and selected type 0, icon 0 gets id 1 and icon 1 gets id 3.
            int randomSkillId = i + 1;

            if(m_skillCreatureTypeList[i] == selectedCreatureTypeId)
            {
                m_auraIconList[iconListId].SetData(m_skillLevelReqList[i], m_skillTierReqList[i], randomSkillId, this);
                iconListId++;
            }



        }
    }

    public void OnClickPurchaseKeepersOfTheLight()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_PREMIUM_ITEM);
        PremiumShopItem item = ManagerBase<ShopManager>.Instance.GetPremiumShopItem(PremiumShopItem.PREMIUM_TYPE.KeepersOfTheLight);
        ManagerBase<ShopManager>.Instance.RequestItemPurchase(item, MonoSingleton<CloudSaveManager>.Instance.UserId, delegate (string[] receiptValidationData) {
            ManagerBase<AnalyticsManager>.Instance.SendBusinessAnalytics(item, receiptValidationData, ShopCartType.PremiumItemPurchase);
            // Only the buttons are refreshed after purchase; the evolved icon shows up on the next
            // Open.
            UpdateIAPButtonUI();
        });

    }

    void UpdateIAPContents()
    {
        PremiumShopItem item = ManagerBase<ShopManager>.Instance.GetPremiumShopItem(PremiumShopItem.PREMIUM_TYPE.KeepersOfTheLight);

        m_iapNameTxt.text = item.Name;
        m_iapDescText.text = item.Description;
    }

    void UpdateIAPButtonUI()
    {
        if(ManagerBase<CreatureManager>.Instance.PurchasedKeepersOfTheLight)
        {
            m_emptyButton.gameObject.SetActive(true);
            this.m_purchaseButton.gameObject.SetActive(false);
        }
        else
        {
            m_emptyButton.gameObject.SetActive(false);
            this.m_purchaseButton.gameObject.SetActive(true);
            // The store price is looked up only while the item is unowned.
            m_priceText.text = ManagerBase<ShopManager>.Instance.FindItem(m_iapIndentifier).FormattedPrice;
        }
    }

    public void OpenAuraStatPopUp(int skillLevel, int randomSkillId, int tierLvl, Vector3 displayPosition)
    {
        m_auraPopUp.SetActive(true);
        // The popup keeps its own z, so only x and y follow the tapped icon.
        displayPosition.z = m_auraPopUp.transform.position.z;
        m_auraPopUp.transform.position = displayPosition;

        PlayerSkillData skill = CreatureSettings.Instance.GetPlayerSkillData(skillLevel);
        PlayerRandomSkillData rndSkill = CreatureSettings.Instance.GetPlayerRandomSkillData(randomSkillId);


        m_statIcon1.SetSprite(Stat.GetIconType(skill.m_bonusStat.type));
        m_statName1.text = Stat.GetShortDescriptionFormat(skill.m_bonusStat.type);
        m_statValue1.text = skill.m_bonusStat.GetAmountString();


        m_statIcon2.SetSprite(Stat.GetIconType(rndSkill.m_bonusStatType));
        m_statName2.text = Stat.GetShortDescriptionFormat(rndSkill.m_bonusStatType);
        // tierLvl is 1-based: tier 1 reads m_tierValues[0].
        Stat rndStat = new Stat(rndSkill.m_bonusStatType, rndSkill.m_tierValues[tierLvl - 1]);
        m_statValue2.text = rndStat.GetAmountString();

        // Cancels a pending close from an earlier tap, so each new popup stays up for the full
        // three seconds. It also stops any other coroutine running on this component.
        StopAllCoroutines();
        StartCoroutine(CloseAuraStatPopUp());
    }

    IEnumerator CloseAuraStatPopUp()
    {
        yield return new WaitForSeconds(3f);
        m_auraPopUp.SetActive(false);
    }


}
