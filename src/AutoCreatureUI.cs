/*
 * Builds a scrollable column of rows, one per auto-creature slot in CreatureManager, and keeps it
 * current through gold, slot-update and prestige events. Rows are revealed step by step. Row 0 is
 * always kept, and a later hidden row appears once gold covers an upgrade cost of the slot before
 * it. A soft prestige hides every row but the first. m_curShownTabCount counts the shown rows,
 * decides when the scroll length is measured again, and bounds the reminder check. Init must run
 * first, because it creates the rows that every other method indexes. It also sets the lantern
 * visuals depending on whether the crown lantern was bought.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AutoCreatureUI : MonoBehaviour
{
	private MenuUI m_menuUI;

	[Header("Sprite Data")]
	public tk2dSpriteData m_normalLumiSprite;

	public tk2dSpriteData m_upgradedLumiSprite;

	[Space]
	public tk2dSprite m_lumiIconSprite;

	public Color m_nameFrameEnableColor;

	public Color m_levelFrameEnableColor;

	public Color m_nameFrameDisableColor;

	public Color m_levelFrameDisableColor;

	public Color m_defaultTotalTxtColor;

	public Color m_upgradedTotalTxtColor;

	public Color m_defaultLanternColor;

	public Color m_upgradedLanternColor;

	public GameObject m_defaultLanternBg;

	public GameObject m_upgradedLanternBg;

	public tk2dUIScrollableArea m_scrollableArea;

	public Transform m_contentContainer;

	public AutoCreatureItemUI m_autoCreatureItemUISample;

	public tk2dUILayout m_mainLayout;

	public float m_yGap;

	public tk2dTextMesh m_unlockReqLbl;

	public tk2dTextMesh m_lanternNameTxt;

	public IconText m_totalDPSTxt;

	public tk2dTextMesh m_totalTxt;

	private int m_curShownTabCount;

	[Header("Evolved Button")]
	public ButtonBase m_upgradeLanternButton;

	public GameObject m_completedUpgradeLanterButton;

	private List<AutoCreatureItemUI> m_autoCreatureItemUIList = new List<AutoCreatureItemUI>();

	public void Init(MenuUI menuUI)
	{
		m_menuUI = menuUI;
		m_menuUI.AdjustLayout(m_mainLayout);
		m_lanternNameTxt.text = Language.Get("autocreature_lantern_name", "AutoCreatures");
		PopulateAutoCreatures();
		UpdateMainContent();
		UpdateOnGoldObtained();
		CheckForReminder();
		// A bought lantern gets the upgraded look. Otherwise the upgrade button is readied and the
		// default background and colours are applied.
		if (ManagerBase<CreatureManager>.Instance.PurchasedLumiCrownLantern)
		{
			ShowUpgradedLumiIcon();
		}
		else
		{
			m_upgradeLanternButton.Init();
			((Component)m_upgradeLanternButton).gameObject.SetActive(true);
			m_completedUpgradeLanterButton.SetActive(false);
			m_defaultLanternBg.SetActive(true);
			m_upgradedLanternBg.SetActive(false);
			m_totalTxt.color = m_defaultTotalTxtColor;
			m_lanternNameTxt.color = m_defaultLanternColor;
		}
		RegisterEvents();
	}

	/// <summary>
	/// The row container is visible only while the queen is unlocked. Otherwise the unlock
	/// requirement label is shown in its place.
	/// </summary>
	public void CheckLockState()
	{
		if (ManagerBase<PlayerManager>.Instance.m_queenHive.m_queenUnlocked)
		{
			((Component)m_contentContainer).gameObject.SetActive(true);
			((Component)m_unlockReqLbl).gameObject.SetActive(false);
		}
		else
		{
			((Component)m_contentContainer).gameObject.SetActive(false);
			((Component)m_unlockReqLbl).gameObject.SetActive(true);
		}
		CheckForReminder();
	}

	public void UnlockQueen()
	{
		((Component)m_contentContainer).gameObject.SetActive(true);
		((Component)m_unlockReqLbl).gameObject.SetActive(false);
	}

	private void RegisterEvents()
	{
		// Each subscription here is removed one for one by UnregisterEvents.
		ManagerBase<PlayerManager>.Instance.m_goldObtained += UpdateOnGoldObtained;
		ManagerBase<CreatureManager>.Instance.m_updateAutoCreatureSlots += UpdateMainContent;
		ManagerBase<PrestigeManager>.Instance.m_prestigeComplete += UpdateOnPrestige;
	}

	private void UnregisterEvents()
	{
		ManagerBase<PlayerManager>.Instance.m_goldObtained -= UpdateOnGoldObtained;
		ManagerBase<CreatureManager>.Instance.m_updateAutoCreatureSlots -= UpdateMainContent;
		ManagerBase<PrestigeManager>.Instance.m_prestigeComplete -= UpdateOnPrestige;
	}

	/// <summary>
	/// Finds the highest slot index with a level above zero and shows every row up to one past it.
	/// For example, with levels [3,1,0,0,0] the index found is 1, so rows 0 to 2 are active, rows 3
	/// and 4 are hidden, and m_curShownTabCount ends at 3. If no slot has a level, only row 0 is
	/// shown.
	/// </summary>
	private void PopulateAutoCreatures()
	{
		List<AutoCreatureSlot> autoCreatureSlots = ManagerBase<CreatureManager>.Instance.m_autoCreatureSlots;
		m_curShownTabCount = 1;
		int num = -1;
		for (int num2 = autoCreatureSlots.Count - 1; num2 >= 0; num2--)
		{
			if (autoCreatureSlots[num2].m_level > 0)
			{
				num = num2;
				break;
			}
		}
		for (int i = 0; i < autoCreatureSlots.Count; i++)
		{
			GameObject obj = Object.Instantiate(((Component)m_autoCreatureItemUISample).gameObject);
			obj.transform.parent = m_contentContainer;
			obj.transform.localScale = Vector3.one;
			// Each clone is placed m_yGap lower per index, starting from the sample's position.
			// The sample itself is hidden afterwards.
			obj.transform.position = ((Component)m_autoCreatureItemUISample).transform.position + Vector3.down * (m_yGap * (float)i);
			AutoCreatureItemUI component = obj.GetComponent<AutoCreatureItemUI>();
			component.Init(autoCreatureSlots[i], this);
			m_autoCreatureItemUIList.Add(component);
			if (i == 0)
			{
				continue;
			}
			if (num < 0)
			{
				obj.SetActive(false);
			}
			else if (i > num + 1)
			{
				obj.SetActive(false);
			}
			else
			{
				obj.SetActive(true);
				m_curShownTabCount++;
			}
		}
		// The content length is measured only when the container is active and there is more than
		// one row.
		if (((Component)m_contentContainer).gameObject.activeSelf && m_autoCreatureItemUIList.Count > 1)
		{
			m_scrollableArea.ContentLength = m_scrollableArea.MeasureContentLength();
		}
		((Component)m_autoCreatureItemUISample).gameObject.SetActive(false);
	}

	private void UpdateMainContent()
	{
		string text = string.Format(Language.Get("ui_textformat_fps", "Stats"), CalculationSystem.ValueToString(ManagerBase<CreatureManager>.Instance.m_totalAutoCreatureDPS));
		m_totalDPSTxt.SetText(text, true, false);
		// Hidden rows are skipped, so they refresh only once they are revealed.
		for (int i = 0; i < m_autoCreatureItemUIList.Count; i++)
		{
			if (((Component)m_autoCreatureItemUIList[i]).gameObject.activeSelf)
			{
				m_autoCreatureItemUIList[i].UpdateMainContent();
				m_autoCreatureItemUIList[i].UpdateButton();
			}
		}
	}

	/// <summary>
	/// Walks the rows in order. Active rows refresh their purchasable state and are counted. A
	/// hidden row is revealed when the displayed gold covers the cost CalculationSystem returns for
	/// the previous slot with argument 0. The walk continues after a reveal, so several rows can
	/// appear in one call. It stops at the first hidden row that is still unaffordable. A hidden
	/// row 0 is skipped and not counted.
	/// </summary>
	private void UpdateOnGoldObtained()
	{
		List<AutoCreatureSlot> autoCreatureSlots = ManagerBase<CreatureManager>.Instance.m_autoCreatureSlots;
		BigNumber displayGold = ManagerBase<PlayerManager>.Instance.m_displayGold;
		int num = 0;
		for (int i = 0; i < m_autoCreatureItemUIList.Count; i++)
		{
			if (((Component)m_autoCreatureItemUIList[i]).gameObject.activeSelf)
			{
				m_autoCreatureItemUIList[i].UpdatePurchaseable();
				num++;
				continue;
			}
			if (i == 0)
			{
				continue;
			}
			BigNumber bigNumber = CalculationSystem.CalculateAutoCreatureUpgradeCost(autoCreatureSlots[i - 1], 0);
			if (displayGold >= bigNumber)
			{
				num++;
				((Component)m_autoCreatureItemUIList[i]).gameObject.SetActive(true);
				m_autoCreatureItemUIList[i].UpdateButton();
				continue;
			}
			break;
		}
		// The scroll length is measured again only when the shown-row count changed since the last
		// measure.
		if (((Component)m_contentContainer).gameObject.activeSelf && m_autoCreatureItemUIList.Count > 1 && m_curShownTabCount != num)
		{
			m_curShownTabCount = num;
			m_scrollableArea.ContentLength = m_scrollableArea.MeasureContentLength();
		}
		CheckForReminder();
	}

	/// <summary>
	/// Only a soft prestige resets the list. Each row resets itself, and all rows but the first are
	/// hidden.
	/// </summary>
	private void UpdateOnPrestige(PRESTIGE_TYPE type)
	{
		if (type == PRESTIGE_TYPE.Soft)
		{
			for (int i = 0; i < m_autoCreatureItemUIList.Count; i++)
			{
				m_autoCreatureItemUIList[i].UpdateOnPrestige();
				if (i != 0)
				{
					((Component)m_autoCreatureItemUIList[i]).gameObject.SetActive(false);
				}
			}
			UpdateMainContent();
			// With the count at zero, the CheckForReminder call below checks no rows and hides the
			// reminder until a later gold update recounts the rows.
			m_curShownTabCount = 0;
			if (((Component)m_contentContainer).gameObject.activeSelf && m_autoCreatureItemUIList.Count > 1)
			{
				m_scrollableArea.ContentLength = m_scrollableArea.MeasureContentLength();
			}
			// Returns the scroll view to the top after the list shrinks.
			m_scrollableArea.contentContainer.transform.localPosition = Vector3.zero;
			CheckForReminder();
		}
	}

	public void ClickQueenyProfile()
	{
		ManagerBase<StageManagerUI>.Instance.DisplayQueenyDetailUI(StageManagerUI.POP_STYLE.Stack);
	}

	public void DeactivateReminderForPrestige()
	{
		m_menuUI.HideReminder(MENU_TYPE.AutoCreature);
	}

	/// <summary>
	/// Shows the menu reminder if any shown row has a slot still at level 0 whose base cost the
	/// displayed gold covers. Otherwise it hides the reminder. m_curShownTabCount must not exceed
	/// the list size.
	/// </summary>
	public void CheckForReminder()
	{
		BigNumber displayGold = ManagerBase<PlayerManager>.Instance.m_displayGold;
		for (int i = 0; i < m_curShownTabCount; i++)
		{
			BigNumber bigNumber = m_autoCreatureItemUIList[i].m_slot.m_baseSetting.m_baseCost;
			if (displayGold >= bigNumber && m_autoCreatureItemUIList[i].m_slot.m_level == 0)
			{
				m_menuUI.ShowReminder(MENU_TYPE.AutoCreature);
				return;
			}
		}
		m_menuUI.HideReminder(MENU_TYPE.AutoCreature);
	}

	/// <summary>
	/// Swaps in the upgraded icon, background, colours and lantern name, and hides both lantern
	/// buttons.
	/// </summary>
	public void ShowUpgradedLumiIcon()
	{
		((Component)m_upgradeLanternButton).gameObject.SetActive(false);
		m_lumiIconSprite.SetSprite(m_upgradedLumiSprite);
		m_completedUpgradeLanterButton.gameObject.SetActive(false);
		m_defaultLanternBg.SetActive(false);
		m_upgradedLanternBg.SetActive(true);
		m_totalTxt.color = m_upgradedTotalTxtColor;
		m_lanternNameTxt.color = m_upgradedLanternColor;
		m_lanternNameTxt.text = Language.Get("lumicrownlantern_name", "Shop");
	}

	public void OnClickUpgradeLanternButton()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_PREMIUM_ITEM, 0);
		ManagerBase<StageManagerUI>.Instance.DisplayLumiLanternPremiumPopUp(StageManagerUI.POP_STYLE.Stack);
	}

	/// <summary>
	/// Tutorial step that points at the first row's upgrade button and scrolls the view to the top.
	/// It moves the button container to a highlight position and blocks swiping until that button
	/// is clicked. Afterwards it restores the container's old position and hides the pointer.
	/// </summary>
	public IEnumerator ClickPurchaseFirstSpirit()
	{
		TutorialPointer pointer = ManagerBase<TutorialManager>.Instance.GetPointer();
		ButtonBase button = m_autoCreatureItemUIList[0].m_upgradeButtonUI.m_mainBtn;
		pointer.Point(((Component)button).transform.position, false, true);
		m_scrollableArea.contentContainer.transform.localPosition = Vector3.zero;
		Vector3 oldPos = m_autoCreatureItemUIList[0].m_buttonContainer.transform.position;
		m_autoCreatureItemUIList[0].m_buttonContainer.transform.position = ManagerBase<TutorialManager>.Instance.GetPosForHighlight(oldPos);
		m_scrollableArea.allowSwipeScrolling = false;
		yield return new WaitForClick(button.m_tk2dUIItem);
		m_scrollableArea.allowSwipeScrolling = true;
		m_autoCreatureItemUIList[0].m_buttonContainer.transform.position = oldPos;
		pointer.Deactivate();
	}

	/// <summary>
	/// Unlike the purchase step, this waits for a click on the tutorial popup rather than on the
	/// button.
	/// </summary>
	public IEnumerator HintLevelUpFirstSpirit()
	{
		TutorialPointer pointer = ManagerBase<TutorialManager>.Instance.GetPointer();
		ButtonBase button = m_autoCreatureItemUIList[0].m_upgradeButtonUI.m_mainBtn;
		pointer.Point(((Component)button).transform.position, true, TutorialPointer.SPRITE_TYPE.Arrow, true);
		m_scrollableArea.contentContainer.transform.localPosition = Vector3.zero;
		yield return new WaitForClick(ManagerBase<TutorialManager>.Instance.m_tutorialPopUp.m_uiItem);
		pointer.Deactivate();
	}
}
