/*
 * Drives the menu drawer. Tab buttons choose which of five content views shows, and the arrow
 * slides the drawer open or shut. A small panel shows damage, gems or relics, and a bar shows the
 * creature charge. Init must run first: it records the resting positions that Hide and SetActive
 * move relative to, hooks the clicks and the player currency events, and starts closed on
 * Creature. RefreshTabs brings tab highlights, content views and the currency panel in line with
 * m_isOpen and m_selectedTab. The tutorial coroutines lift a button to the highlight spot and wait
 * for its click.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class MenuUI : MonoBehaviour
{
    [Header("Tab Contents")]
    public PlayerCreatureUI m_playerCreatureUI;
    public AutoCreatureUI m_autoCreatureUI;
    public AbilityUI m_abilityUI;
    public ArtifactUI m_artifactUI;
    public StaffUI m_staffUI;

    [Header("Tabs")]
    public List<TabButtonUI> m_tabButtonList = new List<TabButtonUI>();
    public ButtonBase m_arrowButton;
    public Transform m_menuPanel;
    public float m_openHeight = 5f;

    [Header("Panels")]
    public Transform m_panelTransform;
    public MenuPanelUI m_damagePanel;
    public MenuPanelUI m_gemPanel;
    public MenuPanelUI m_relicPanel;
    public float m_panelDisplayTime = 3f;

    [Header("Charge")]
    public ButtonBase m_chargeIcon;
    public tk2dUIProgressBar m_chargeBar;
    public ParticleSystem m_chargeSpark;

    [HideInInspector]
    public bool m_isOpen;
    [HideInInspector]
    public MENU_TYPE m_selectedTab;

    /// <summary>
    /// Recorded in Init; Hide moves relative to it.
    /// </summary>
    private Vector3 m_initialPos;
    /// <summary>
    /// Local y of the drawer when closed; open sits m_openHeight above, e.g. -2 closed and 5 height
    /// give 3.
    /// </summary>
    private float m_closedPanelY;
    /// <summary>
    /// The one pending auto-close of a gem or relic panel, or null.
    /// </summary>
    private Coroutine m_panelRoutine;

    public void Init()
    {
        m_initialPos = transform.position;
        m_closedPanelY = m_menuPanel.localPosition.y;

        m_arrowButton.Init();
        m_arrowButton.m_tk2dUIItem.OnClick += OnClickArrow;
        m_chargeIcon.Init();
        m_chargeIcon.m_tk2dUIItem.OnClick += OnClickChargeIcon;

        for (int i = 0; i < m_tabButtonList.Count; i++)
        {
            TabButtonUI tab = m_tabButtonList[i];
            tab.Init();
            // tab is declared inside the loop body, so each delegate keeps its own button's type.
            tab.m_tk2dUIItem.OnClick += delegate { SelectTab(tab.m_type); };
        }

        m_playerCreatureUI.Init(this);
        m_autoCreatureUI.Init(this);
        m_abilityUI.Init(this);
        m_artifactUI.Init(this);
        m_staffUI.Init(this);

        ManagerBase<PlayerManager>.Instance.m_gemObtained += UpdateGemPanel;
        ManagerBase<PlayerManager>.Instance.m_relicObtained += UpdateRelicPanel;
        // Fills the texts once, before any currency event has fired.
        UpdateGemPanel();
        UpdateRelicPanel();

        m_isOpen = false;
        m_selectedTab = MENU_TYPE.Creature;
        RefreshTabs();
        UpdateChargeBar(false);
    }

    public void AdjustLayout(tk2dUILayout layout)
    {
        StageManagerUI.AdjustLayout(layout);
    }

    public void Hide(bool flag, bool instant = false)
    {
        // Hidden sits 6 units below the Init position; shown returns exactly to it.
        float targetY = flag ? m_initialPos.y - 6f : m_initialPos.y;

        if (instant)
        {
            transform.SetPositionY(targetY);
        }
        else
        {
            transform.DOMoveY(targetY, 0.5f);
        }
    }

    // Opens or closes the menu drawer
    public void SetActive(bool flag)
    {
        m_isOpen = flag;

        // Kills a running slide so a quick second click starts from the current spot instead of
        // two tweens fighting.
        m_menuPanel.DOKill();
        m_menuPanel.DOLocalMoveY(flag ? m_closedPanelY + m_openHeight : m_closedPanelY, 0.3f);

        // DefaultPanel depends on m_isOpen, so the panels follow the drawer state.
        RefreshTabs();
    }

    public void PrestigeReset()
    {
        m_selectedTab = MENU_TYPE.Creature;
        RefreshTabs();
        UpdateChargeBar(false);
    }

    #region Tabs
    public void OnClickArrow()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(m_isOpen ? AudioDefination.MENU_DOWN : AudioDefination.ICON_OPEN);
        SetActive(!m_isOpen);
    }

    public void OnClickCreatureTab()
    {
        SelectTab(MENU_TYPE.Creature);
    }

    public void OnClickAbilityTab()
    {
        SelectTab(MENU_TYPE.Ability);
    }

    public void OnClickMutationTab()
    {
        SelectTab(MENU_TYPE.Mutation);
    }

    public void OnClickStaffTab()
    {
        SelectTab(MENU_TYPE.Staff);
    }

    private void SelectTab(MENU_TYPE type)
    {
        // While open, the selected tab only plays a sound; while closed, even the same tab opens
        // the drawer.
        if (m_isOpen && m_selectedTab == type)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.TAB_SAME);
            return;
        }

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.TAB_CHANGE);
        m_selectedTab = type;

        if (m_isOpen)
        {
            RefreshTabs();
        }
        else
        {
            // SetActive already calls RefreshTabs.
            SetActive(true);
        }
    }

    private void RefreshTabs()
    {
        for (int i = 0; i < m_tabButtonList.Count; i++)
        {
            m_tabButtonList[i].SetTabActive(m_tabButtonList[i].m_type == m_selectedTab);
        }

        m_playerCreatureUI.gameObject.SetActive(m_selectedTab == MENU_TYPE.Creature);
        m_autoCreatureUI.gameObject.SetActive(m_selectedTab == MENU_TYPE.AutoCreature);
        m_abilityUI.gameObject.SetActive(m_selectedTab == MENU_TYPE.Ability);
        // The Mutation tab shows the artifact view.
        m_artifactUI.gameObject.SetActive(m_selectedTab == MENU_TYPE.Mutation);
        m_staffUI.gameObject.SetActive(m_selectedTab == MENU_TYPE.Staff);

        // Replaces any timed gem or relic panel; a pending close routine later shows DefaultPanel
        // again, the same result.
        ShowPanel(DefaultPanel);
    }

    private TabButtonUI GetTabButton(MENU_TYPE type)
    {
        for (int i = 0; i < m_tabButtonList.Count; i++)
        {
            if (m_tabButtonList[i].m_type == type)
            {
                return m_tabButtonList[i];
            }
        }
        // Null when no button has that type; the reminder methods then do nothing.
        return null;
    }

    public void ShowReminder(MENU_TYPE type)
    {
        TabButtonUI tab = GetTabButton(type);
        if (tab != null)
        {
            tab.ShowReminder();
        }
    }

    public void HideReminder(MENU_TYPE type)
    {
        TabButtonUI tab = GetTabButton(type);
        if (tab != null)
        {
            tab.HideReminder();
        }
    }
    #endregion

    #region Panels
    // Closed, the menu shows the damage panel; open, the currency of its tab
    private MenuPanelUI DefaultPanel
    {
        get
        {
            if (!m_isOpen)
            {
                return m_damagePanel;
            }
            // E.g. open on Mutation gives the relic panel; open on any other tab, the gem panel.
            return m_selectedTab == MENU_TYPE.Mutation ? m_relicPanel : m_gemPanel;
        }
    }

    private void ShowPanel(MenuPanelUI panel)
    {
        m_damagePanel.gameObject.SetActive(panel == m_damagePanel);
        m_gemPanel.gameObject.SetActive(panel == m_gemPanel);
        m_relicPanel.gameObject.SetActive(panel == m_relicPanel);
    }

    // Shows the gem or relic panel for a while, for the drops flying to it
    public void OpenPanel(PANEL_TYPE type, bool flag)
    {
        // A new request cancels the pending close, so the new panel gets the full
        // m_panelDisplayTime.
        if (m_panelRoutine != null)
        {
            StopCoroutine(m_panelRoutine);
            m_panelRoutine = null;
        }

        // A coroutine cannot start on an inactive object, so then, or when asked to hide, the
        // default panel shows at once.
        if (!flag || !gameObject.activeInHierarchy)
        {
            ShowPanel(DefaultPanel);
            return;
        }

        ShowPanel(type == PANEL_TYPE.Gem ? m_gemPanel : m_relicPanel);
        m_panelRoutine = StartCoroutine(ClosePanelRoutine());
    }

    private IEnumerator ClosePanelRoutine()
    {
        yield return new WaitForSeconds(m_panelDisplayTime);
        // Cleared first so a later OpenPanel does not stop a finished routine.
        m_panelRoutine = null;
        ShowPanel(DefaultPanel);
    }

    private void UpdateGemPanel()
    {
        m_gemPanel.SetText(ManagerBase<PlayerManager>.Instance.m_displayGem.ToString());
    }

    private void UpdateRelicPanel()
    {
        m_relicPanel.SetText(ManagerBase<PlayerManager>.Instance.m_displayRelic.ToString());
    }
    #endregion

    #region Charge
    public void SetChargeBarState(bool flag)
    {
        m_chargeBar.gameObject.SetActive(flag);
        m_chargeIcon.gameObject.SetActive(flag);
    }

    public void UpdateChargeBar(bool emitSpark)
    {
        CreatureManager creatureManager = ManagerBase<CreatureManager>.Instance;
        int maxCount = creatureManager.m_maxChargeCount;
        // Fill ratio, e.g. 3 of 10 charges gives 0.3; a maximum of 0 gives 0 instead of dividing
        // by zero.
        m_chargeBar.Value = maxCount > 0 ? (float)creatureManager.m_chargeCount / maxCount : 0f;

        if (emitSpark)
        {
            m_chargeSpark.Play();
        }
    }

    public void DepleteChargeBar()
    {
        m_chargeBar.Value = 0f;
    }

    public void OnClickChargeIcon()
    {
        CreatureManager creatureManager = ManagerBase<CreatureManager>.Instance;
        // Not ready: only a cancel sound, no attack.
        if (!creatureManager.m_chargeAttackReady)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.MENU_CANCEL);
            return;
        }

        creatureManager.ChargeAttack();
    }
    #endregion

    #region Tutorial
    public IEnumerator MenuOpenTutorial()
    {
        // Yielding the started coroutine waits until the hinted button is clicked.
        yield return StartCoroutine(HintAtButton(m_arrowButton));
    }

    public IEnumerator TabClickPlayerCreature()
    {
        yield return StartCoroutine(HintAtButton(GetTabButton(MENU_TYPE.Creature)));
    }

    public IEnumerator TabClickAutoCreature()
    {
        yield return StartCoroutine(HintAtButton(GetTabButton(MENU_TYPE.AutoCreature)));
    }

    public IEnumerator TabClickAbility()
    {
        yield return StartCoroutine(HintAtButton(GetTabButton(MENU_TYPE.Ability)));
    }

    public IEnumerator TabClickMutation()
    {
        yield return StartCoroutine(HintAtButton(GetTabButton(MENU_TYPE.Mutation)));
    }

    /// <summary>
    /// Moves the button to the highlight spot and points the finger there. It waits for a click on
    /// that button, then puts the button back and hides the pointer.
    /// </summary>
    private IEnumerator HintAtButton(ButtonBase button)
    {
        TutorialPointer pointer = ManagerBase<TutorialManager>.Instance.GetPointer();

        Vector3 oldPos = button.transform.position;
        button.transform.position = ManagerBase<TutorialManager>.Instance.GetPosForHighlight(oldPos);
        pointer.Point(button.transform.position, true, TutorialPointer.SPRITE_TYPE.Finger, true);

        yield return new WaitForClick(button.m_tk2dUIItem);

        button.transform.position = oldPos;
        pointer.Deactivate();
    }
    #endregion
}
