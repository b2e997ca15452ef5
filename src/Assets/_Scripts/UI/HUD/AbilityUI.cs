/*
 * Builds one list row per main power-up and keeps the rows and the menu's Ability reminder
 * current. Init lays out the panel and creates the rows, then subscribes to gold, creature-slot,
 * talent and prestige events. Each handler refreshes the rows it affects, and the gold and slot
 * handlers also re-run the reminder check. The tutorial coroutines scroll to a row, point at one
 * of its buttons and move it for highlighting, wait for a click, then put the button back.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AbilityUI : MonoBehaviour {
	public enum TAB_TYPE{
		Ability,
		Perk,
	}

	public Color m_nameFrameEnableColor;
	public Color m_levelFrameEnableColor;
	public Color m_nameFrameDisableColor;
	public Color m_levelFrameDisableColor;

	private MenuUI m_menuUI;
	public tk2dUIScrollableArea m_abilityScrollableArea;
	public Transform m_abilityContainer;
	public AbilityItemUI m_abilityItemUISample;
	public tk2dUILayout m_abilityLayout;

	public float m_yGap;
	
	private List<AbilityItemUI> m_abilityItemUIList = new List<AbilityItemUI>();
	
	public void Init(MenuUI menuUI){
		m_menuUI = menuUI;
		m_menuUI.AdjustLayout(m_abilityLayout);
		PopulateAbilities();

		ManagerBase<PlayerManager>.Instance.m_goldObtained += UpdateOnGoldObtained;
		ManagerBase<CreatureManager>.Instance.m_updateCreatureSlots += UpdateOnCreatureSlot;
		ManagerBase<AbilityManager>.Instance.m_powerUpTalentLearned += UpdateOnTalentUpgrade;
		ManagerBase<PrestigeManager>.Instance.m_prestigeComplete += UpdateOnPrestige;

		// Runs last, after the rows exist and the events are hooked up, so the check sees every
		// row.
		CheckForReminder();
	}
	
	void PopulateAbilities(){
		PowerUp[] powerUps = ManagerBase<AbilityManager>.Instance.m_mainPowerUps;
		
		// The sample row in the scene becomes row 0 itself, and only rows 1 to n-1 are clones, so
		// powerUps needs at least one entry.
		AbilityItemUI itemUI = m_abilityItemUISample;
		itemUI.Init(powerUps[0], this);
		m_abilityItemUIList.Add(itemUI);
		
		for(int i = 1; i < powerUps.Length; i++){
			PowerUp powerUp = powerUps[i];
			GameObject itemUIGo = (GameObject)GameObject.Instantiate(m_abilityItemUISample.gameObject);
			itemUIGo.transform.parent = m_abilityContainer;
			itemUIGo.transform.localScale = Vector3.one;
			// Each clone is placed m_yGap below the one before it. For example, the row added at
			// list index 3 sits 3 × m_yGap below the sample, measured in world space.
			itemUIGo.transform.position = m_abilityItemUISample.transform.position + Vector3.down * (m_yGap * m_abilityItemUIList.Count);
			
			AbilityItemUI goItemUI = itemUIGo.GetComponent<AbilityItemUI>() as AbilityItemUI;
			goItemUI.Init(powerUp, this);
			m_abilityItemUIList.Add(goItemUI);
		}

		// Content length is measured again only when clones were added; with a single row the area
		// keeps its existing length.
		if(m_abilityItemUIList.Count > 1) {
			m_abilityScrollableArea.ContentLength = m_abilityScrollableArea.MeasureContentLength();
		}
	}

	void UpdateOnGoldObtained() {
		for(int i=0; i< m_abilityItemUIList.Count; i++) {
			// Locked rows are skipped; only unlocked rows check again whether the new gold makes
			// them purchasable.
			if( m_abilityItemUIList[i].m_uiState == ITEM_UI_STATE.LOCKED) {
				continue;
			}
			m_abilityItemUIList[i].UpdateButtonPurchasable();
		}

		CheckForReminder();
	}

	void UpdateOnCreatureSlot() {
		for(int i = 0 ; i < m_abilityItemUIList.Count ; i++) {
			// The reverse of the gold handler: only locked rows check whether the new creature
			// slots make them unlockable.
			if(m_abilityItemUIList[i].m_uiState != ITEM_UI_STATE.LOCKED) {
				continue;
			}
			m_abilityItemUIList[i].UpdateLockButtonUnlockable();
		}

		CheckForReminder();
	}

	void UpdateOnTalentUpgrade(PowerUp powerUp) {
		for(int i = 0 ; i < m_abilityItemUIList.Count ; i++) {
			// Matches by reference; only the first matching row updates its icon.
			if(m_abilityItemUIList[i].m_powerUp == powerUp) {
				m_abilityItemUIList[i].UpdateAbilityIcon();
				break;
			}
		}
	}

	void UpdateOnPrestige(PRESTIGE_TYPE type) {
		// Other prestige types leave the rows unchanged.
		if(type == PRESTIGE_TYPE.Player) {
			for(int i = 0 ; i < m_abilityItemUIList.Count; i++) {
				m_abilityItemUIList[i].UpdateOnPrestige();
			}	
		}
	}

	public void CheckForReminder() {
		bool foundUpgradableAbility = false;

		BigNumber gold = ManagerBase<PlayerManager>.Instance.m_displayGold;

		for(int i = 0; i < m_abilityItemUIList.Count; i++) {
			PowerUp powerUp = m_abilityItemUIList[i].m_powerUp;
			// A power-up qualifies only if it is still unlearned (level 0 or below), the creature
			// level meets its unlock requirement, and the displayed gold covers the cost of its
			// next level. The first match shows the reminder and stops the search.
			if(powerUp.m_level <= 0 
			   && ManagerBase<CreatureManager>.Instance.GetCreatureLevel() >= powerUp.m_powerUpSettings.m_unlockRequirement 
			   && gold >= CalculationSystem.CalculatePowerUpUpgradeCost(powerUp.AbilityType, powerUp.m_level + 1)) {
				m_menuUI.ShowReminder(MENU_TYPE.Ability);
				foundUpgradableAbility = true;
				break;
			}
		}
		if(! foundUpgradableAbility) {
			m_menuUI.HideReminder(MENU_TYPE.Ability);		
		}
	}

	public IEnumerator ClickFirstUpgradeButton() {
		m_abilityScrollableArea.ScrollTo(m_abilityItemUIList[0].transform , default(float));
		
		TutorialPointer pointer = ManagerBase<TutorialManager>.Instance.GetPointer() ;
		
		// Snapping the container to its origin and turning off swiping keeps the button still
		// under the pointer.
		m_abilityScrollableArea.contentContainer.transform.localPosition = Vector3.zero;
		m_abilityScrollableArea.allowSwipeScrolling = false;
		CommonButton button = m_abilityItemUIList[0].m_unlockButton;
		pointer.Point(button.transform.position, false, true);
		// The original position is kept so the button can be put back after the click.
		Vector3 oldPos = button.transform.position;
		button.transform.position = ManagerBase<TutorialManager>.Instance.GetPosForHighlight(oldPos);

		yield return new WaitForClick(button.m_tk2dUIItem);
		m_abilityScrollableArea.allowSwipeScrolling = true;
		
		button.transform.position = oldPos;
		pointer.Deactivate();		
	}

	public IEnumerator ClickStarDustRain() {
		yield return null;
	}

	public IEnumerator PromptTalentButton(PowerUp powerUp) {
		AbilityItemUI itemUI = null;
		for(int i = 0; i < m_abilityItemUIList.Count; i++) {
			if(m_abilityItemUIList[i].m_powerUp == powerUp) {
				itemUI = m_abilityItemUIList[i];
				break;
			}
		}

		ButtonBase button = itemUI.m_talentButton;
		m_abilityScrollableArea.ScrollTo(itemUI.transform , default(float));
		TutorialPointer pointer = ManagerBase<TutorialManager>.Instance.GetPointer() ;
		
		// Unlike the first-button prompt, the pointer's second argument is true and swipe
		// scrolling stays enabled.
		pointer.Point(button.transform.position, true, true);
		Vector3 oldPos = button.transform.position;
		button.transform.position = ManagerBase<TutorialManager>.Instance.GetPosForHighlight(oldPos);
		yield return new WaitForClick(button.m_tk2dUIItem);
		
		button.transform.position = oldPos;
		pointer.Deactivate();	
	}
}
