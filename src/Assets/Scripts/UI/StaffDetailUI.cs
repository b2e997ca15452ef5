/*
 * Popup showing one staff's level, damage stats, lightstone set bonuses and upgrade progress.
 * SetStaffDetailUI must supply the staff before Open, which fills every panel from it and
 * subscribes to shop purchases until Close. Levelling up asks StaffManager to upgrade, blocks
 * input and plays an explosion effect toward the icon. When the effect ends, the level-up particle
 * plays and, half a second later, all panels refresh and input is released. A Spirit of the Staff
 * purchase also refreshes the panels, and ClickOnLevelUp is a tutorial step that waits for a tap
 * on the level-up button.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class StaffDetailUI : PopUpBase
{
	[Header("General")]
	public tk2dSprite m_staffIcon;

	public ParticleSystem m_levelUpParticle;

	public ExplosionParticleEffect m_explosionParticleEffect;

	public GameObject m_inputBlocker;

	[Header("Stat Panel")]
	public tk2dTextMesh m_nameText;

	public tk2dTextMesh m_levelText;

	public tk2dTextMesh m_activeDmgTxt;

	public tk2dTextMesh m_passiveDmgTxt;

	public tk2dTextMesh m_anotherStaffBonusText;

	public tk2dTextMesh m_flavorText;

	public tk2dTextMesh m_staffTotalTxt;

	public tk2dBaseSprite m_nodeEquipSprite;

	public tk2dBaseSprite m_bgEquipSprite;

	public Color m_nodeEquipColor;

	public Color m_bgEquipColor;

	public Color m_nodeUnequipColor;

	public Color m_bgUnequipColor;

	[Header("Lightstone Panel")]
	public tk2dTextMesh m_setCountTxt;

	public tk2dTextMesh m_setFlareBonusTxt;

	public tk2dTextMesh m_setBonusTxt;

	public tk2dTextMesh m_setBonusIndicatorLbl;

	public tk2dSprite[] m_lightstones;

	public tk2dTextMesh[] m_lightstoneQuantityTxt;

	[Header("Progress Panel")]
	public GameObject m_progressGroup;

	public IconText m_staffCountTxt;

	public tk2dClippedSprite m_progressFillSprite;

	public GameObject m_maxLevelGroup;

	public StaffLevelUpButton m_levelUpButton;

	[Header("IAP Panel")]
	public OrbPremiumUI m_iapPremiumUI;

	public GameObject m_iapIcon;

	private Staff m_staff;

	public override void Init()
	{
		m_iapPremiumUI.Init();
		m_levelUpButton.Init();
		m_inputBlocker.SetActive(false);
		base.gameObject.SetActive(false);
	}

	public override void Open()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
		ManagerBase<ShopManager>.Instance.OnShopItemPurchased += OnPurchaseIAP;
		base.gameObject.SetActive(true);
		m_inputBlocker.SetActive(false);
		m_staffIcon.SetSprite(m_staff.m_data.m_icon);
		m_nameText.text = m_staff.m_data.Name;
		m_flavorText.text = m_staff.m_data.Story;
		SetLevelText();
		SetStatContent();
		SetButtonContent();
		SetOrbContent();
		m_iapPremiumUI.UpdateUI();
	}

	public override void Focus()
	{
	}

	private void SetLevelText()
	{
		bool isMaxLevel = m_staff.IsMaxLevel;
		if (isMaxLevel)
		{
			m_levelText.text = Language.Get("ui_text_levelmax", "Game");
		}
		else
		{
			m_levelText.text = string.Format(Language.Get("ui_textformat_level", "Game"), m_staff.m_level);
		}
	}

	private void SetStatContent()
	{
		// The format places argument 1, the green colour code, before argument 0, the count, so
		// the number prints in green after "x ".
		m_staffTotalTxt.text = string.Format("x {1}{0}", m_staff.m_staffCount, FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.StatBuffGreen));
		m_activeDmgTxt.text = m_staff.GetDescription(FontColorManager.GetColor(FONT_COLOR_TYPE.StatBuffGreen));
		m_passiveDmgTxt.text = m_staff.GetPassiveFlareDescription(FontColorManager.GetColor(FONT_COLOR_TYPE.StatBuffGreen));
		m_anotherStaffBonusText.text = m_staff.m_staffAbility.GetColoredDescription(FontColorManager.GetColor(FONT_COLOR_TYPE.StatBuffGreen), FontColorManager.GetColor(FONT_COLOR_TYPE.Default));
		// The equip colours mark whether this staff is the one StaffManager has equipped.
		bool flag = ManagerBase<StaffManager>.Instance.m_currEquipStaff == m_staff;
		if (flag)
		{
			DisplayEquipBonusStat(true);
		}
		else
		{
			DisplayEquipBonusStat(false);
		}
	}

	private void DisplayEquipBonusStat(bool isEquip)
	{
		if (isEquip)
		{
			m_nodeEquipSprite.color = m_nodeEquipColor;
			m_bgEquipSprite.color = m_bgEquipColor;
		}
		else
		{
			m_nodeEquipSprite.color = m_nodeUnequipColor;
			m_bgEquipSprite.color = m_bgUnequipColor;
		}
	}

	private void SetOrbContent()
	{
		System.Collections.Generic.List<Orb> orbSlot = m_staff.m_orbSlot;
		int setCount = m_staff.SetCount;
		m_setCountTxt.text = string.Format(Language.Get("ui_popup_staffsetcount", "Game"), setCount.ToString(), FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.Default), FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.StatBuffBlue));
		// The flare text shows the total multiplier for the current level and set count, while the
		// set bonus text shows the multiplier for a single set at the current level.
		int staffTotalSetBonusMultiplier = CalculationSystem.GetStaffTotalSetBonusMultiplier(m_staff.m_level, setCount);
		int staffSetBonusMultiplier = CalculationSystem.GetStaffSetBonusMultiplier(m_staff.m_level, 1);
		m_setFlareBonusTxt.text = string.Format(Language.Get("stat_textformat_staffdmgbonus", "Stats"), staffTotalSetBonusMultiplier, FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.Default), FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.StatBuffGreen));
		m_setBonusTxt.text = string.Format(Language.Get("ui_popup_staffsetbonus", "Game"), staffSetBonusMultiplier, FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.StatBuffToffie), FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.StatSolidYellow));
		// Slots beyond the sprite array are skipped, and the quantity texts are read at the same
		// index as the sprites.
		for (int i = 0; i < orbSlot.Count; i++)
		{
			bool flag = i > m_lightstones.Length - 1;
			if (flag)
			{
				break;
			}
			// An owned orb shows its full icon in white; an empty slot shows the blank icon tinted
			// with the orb's icon colour.
			bool flag2 = orbSlot[i].m_orbCount > 0;
			if (flag2)
			{
				m_lightstones[i].SetSprite(orbSlot[i].m_data.m_icon.SpriteName);
				m_lightstones[i].color = Color.white;
			}
			else
			{
				m_lightstones[i].SetSprite(orbSlot[i].m_data.m_blankIcon.SpriteName);
				m_lightstones[i].color = orbSlot[i].m_data.m_iconColor;
			}
			m_lightstoneQuantityTxt[i].text = orbSlot[i].m_orbCount.ToString();
		}
		// Below max level, the indicator previews the single-set multiplier at the next level.
		bool flag3 = !m_staff.IsMaxLevel;
		if (flag3)
		{
			m_setBonusIndicatorLbl.gameObject.SetActive(true);
			m_setBonusIndicatorLbl.text = string.Format(Language.Get("ui_popup_staffsetbonusindicator", "Game"), CalculationSystem.GetStaffSetBonusMultiplier(m_staff.m_level + 1, 1), FontColorManager.GetColorCodeTK2D(FONT_COLOR_TYPE.StatSolidYellow));
		}
		else
		{
			m_setBonusIndicatorLbl.gameObject.SetActive(false);
		}
		m_iapIcon.SetActive(ManagerBase<StaffManager>.Instance.PurchasePremiumOrbSlot);
	}

	/// <summary>
	/// Exactly one of three things is shown: the max-level group at max level, the level-up button
	/// when the staff is ready to upgrade, and otherwise the progress bar.
	/// </summary>
	private void SetButtonContent()
	{
		bool isMaxLevel = m_staff.IsMaxLevel;
		if (isMaxLevel)
		{
			m_progressGroup.SetActive(false);
			m_maxLevelGroup.SetActive(true);
			m_levelUpButton.SetActive(false);
		}
		else
		{
			bool isReadyToUpgrade = m_staff.IsReadyToUpgrade;
			if (isReadyToUpgrade)
			{
				m_progressGroup.SetActive(false);
				m_maxLevelGroup.SetActive(false);
				m_levelUpButton.SetActive(true);
			}
			else
			{
				m_progressGroup.SetActive(true);
				m_maxLevelGroup.SetActive(false);
				m_levelUpButton.SetActive(false);
				UpdateProgress();
			}
		}
	}

	/// <summary>
	/// Counts are measured from the current level's requirement. For example, a requirement of 10,
	/// a next amount needed of 25 and a staff count of 16 give the text "6/15" and a fill width of
	/// 0.4. When the next amount does not exceed the requirement, the target shows as a dash.
	/// </summary>
	private void UpdateProgress()
	{
		int countReq = StaffSettings.Instance.GetCountReq(m_staff.m_level);
		int num = (int)m_staff.m_nextStaffAmountNeeded - countReq;
		int num2 = (int)m_staff.m_staffCount - countReq;
		if (num <= 0)
		{
			m_staffCountTxt.SetText(num2 + "/-");
		}
		else
		{
			m_staffCountTxt.SetText(num2 + "/" + num);
		}
		float num3 = (float)num2 / (float)num;
		m_progressFillSprite.ClipRect = new Rect(0f, 0f, num3, 1f);
	}

	/// <summary>
	/// Unsubscribing here pairs with the subscription in Open, so a closed popup is not refreshed
	/// on purchases.
	/// </summary>
	public override bool Close()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
		ManagerBase<ShopManager>.Instance.OnShopItemPurchased -= OnPurchaseIAP;
		base.gameObject.SetActive(false);
		return true;
	}

	public void SetStaffDetailUI(Staff staff)
	{
		m_staff = staff;
	}

	public void OnClickClose()
	{
		ManagerBase<StageManagerUI>.Instance.ClosePopUp();
	}

	/// <summary>
	/// The input blocker stays up until AnimateLevelTxt finishes, so the button cannot be clicked
	/// again while the effect plays.
	/// </summary>
	public void OnClickLevelUp()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);
		ManagerBase<StaffManager>.Instance.UpgradeStaff(m_staff);
		m_explosionParticleEffect.Play(m_explosionParticleEffect.transform.position, m_staffIcon.transform, OnEndLevelUpEffect);
		m_inputBlocker.SetActive(true);
	}

	private void OnEndLevelUpEffect()
	{
		m_levelUpParticle.Play();
		StartCoroutine(AnimateLevelTxt());
	}

	/// <summary>
	/// Waits half a second after the particle starts, punches the level text, refreshes every panel
	/// from the upgraded staff and then releases input.
	/// </summary>
	private IEnumerator AnimateLevelTxt()
	{
		yield return new WaitForSeconds(0.5f);
		m_levelText.transform.DOPunchScale(new Vector3(1.05f, 1.05f, 1f), 0.3f);
		SetLevelText();
		SetStatContent();
		SetOrbContent();
		SetButtonContent();
		m_inputBlocker.SetActive(false);
	}

	/// <summary>
	/// Only premium purchases of the Spirit of the Staff refresh the view; every other item is
	/// ignored.
	/// </summary>
	private void OnPurchaseIAP(ShopItem item)
	{
		bool flag = item.itemType != ShopItem.ItemType.PremiumItem;
		if (!flag)
		{
			PremiumShopItem premiumShopItem = item as PremiumShopItem;
			bool flag2 = premiumShopItem.m_premiumType != PremiumShopItem.PREMIUM_TYPE.SpiritOfTheStaff;
			if (!flag2)
			{
				SetStatContent();
				SetOrbContent();
				SetButtonContent();
			}
		}
	}

	/// <summary>
	/// Tutorial step that points at the level-up button, moves it to the highlight position and
	/// waits for a click on it, then puts it back and hides the pointer.
	/// </summary>
	public IEnumerator ClickOnLevelUp()
	{
		TutorialPointer pointer = ManagerBase<TutorialManager>.Instance.GetPointer();
		ButtonBase button = m_levelUpButton;
		pointer.Point(button.transform.position);
		Vector3 oldPos = button.transform.position;
		button.transform.position = ManagerBase<TutorialManager>.Instance.GetPosForHighlight(oldPos);
		yield return new WaitForClick(button.m_tk2dUIItem);
		button.transform.position = oldPos;
		pointer.Deactivate();
	}
}
