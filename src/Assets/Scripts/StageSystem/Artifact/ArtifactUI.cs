/*
 * Runs the relic panel: a scrolling list with one row per owned artifact, and a buy button whose
 * cost and enabled state follow the player's relic count. Init must run first. It hooks the
 * artifact manager's slot updates and the player's relic events. After that, each change to the
 * owned artifacts goes through the same steps: a row is spawned or re-initialised, Arrange stacks
 * the rows and resizes the scroll area, and UpdateBuyButton refreshes the cost text, the button
 * and the menu reminder. The tutorial coroutines point at the panel or its buttons and wait for a
 * click.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ArtifactUI : MonoBehaviour
{
    /// <summary>
    /// Set only by Init. OnEnable treats a non-null value as the sign that Init has run, and
    /// UpdateBuyButton calls the menu reminders through it.
    /// </summary>
    private MenuUI m_menuUI;

    [Header("Relic Panel")]
    public GameObject m_relicPanel;
    public CommonButton m_buyButton;
    public tk2dTextMesh m_buyCostTxt;
    public GameObject m_firstTimePrompt;
    public ButtonBase m_constellationButton;

    [Header("Contents")]
    public GameObject m_artifactItemUISample;
    public Transform m_container;
    public tk2dUIScrollableArea m_scrollArea;

    /// <summary>
    /// Rows in spawn order, which is also the order Arrange stacks them from top to bottom.
    /// </summary>
    private List<ArtifactItemUI> m_artifactItemUIList = new List<ArtifactItemUI>();

    public void Init(MenuUI menuUI)
    {
        m_menuUI = menuUI;

        m_buyButton.Init();
        m_constellationButton.Init();
        // Hidden so the template itself never shows up as a row.
        m_artifactItemUISample.SetActive(false);

        ManagerBase<ArtifactManager>.Instance.m_updateArtifactSlots += UpdateArtifactItems;
        ManagerBase<PlayerManager>.Instance.m_relicObtained += UpdateBuyButton;

        UpdateArtifactItems();
        // The first-time prompt shows only while no artifact is owned.
        DisplayFirstTimePrompt(ManagerBase<ArtifactManager>.Instance.ArtifactsCount == 0);
    }

    // the runes are loaded when the managers start: show them whenever the tab opens
    private void OnEnable()
    {
        // OnEnable can fire before Init. Skipping it then keeps it from calling UpdateBuyButton,
        // which needs m_menuUI.
        if (m_menuUI != null)
        {
            UpdateArtifactItems();
            DisplayFirstTimePrompt(ManagerBase<ArtifactManager>.Instance.ArtifactsCount == 0);
        }
    }

    public void OnClickBuyArtifact()
    {
        ArtifactManager artifactManager = ManagerBase<ArtifactManager>.Instance;
        // The price depends on how many artifacts are already owned, so it is read before
        // BuyArtifact changes that count. UpdateBuyButton recomputes it afterwards for the next
        // purchase.
        int cost = CalculationSystem.CalculateBuyArtifactCost(artifactManager.ArtifactsCount);

        // When every artifact is owned or the relics fall short, nothing is spent and only the
        // refusal sound plays.
        if (artifactManager.AllArtifactObtained || cost > ManagerBase<PlayerManager>.Instance.m_relic)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);
            return;
        }

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);
        // The relics are taken off by adding the negative cost, before the artifact is created.
        ManagerBase<PlayerManager>.Instance.AddRelic(-cost, true);

        Artifact artifact = artifactManager.BuyArtifact();
        // Appends a row for the new artifact and restacks, so it appears at the bottom of the
        // list.
        SpawnItemUI(artifact);
        Arrange();
        UpdateBuyButton();
        DisplayFirstTimePrompt(false);

        ManagerBase<StageManagerUI>.Instance.DisplayArtifactDiscoverUI(artifact, StageManagerUI.POP_STYLE.Stack, null);

        SaveSystem.SaveGame();
    }

    public void OnClickConstellation()
    {
        ManagerBase<StageManagerUI>.Instance.DisplayConstellationUI(StageManagerUI.POP_STYLE.Stack);
    }

    public void DisplayFirstTimePrompt(bool flag)
    {
        m_firstTimePrompt.SetActive(flag);
    }

    /// <summary>
    /// Matches rows by reference and destroys the first match. If nothing matches, the list is
    /// still restacked and the buy button refreshed.
    /// </summary>
    public void RemoveArtifact(Artifact artifact)
    {
        for (int i = 0; i < m_artifactItemUIList.Count; i++)
        {
            if (m_artifactItemUIList[i].m_artifactData == artifact)
            {
                Destroy(m_artifactItemUIList[i].gameObject);
                m_artifactItemUIList.RemoveAt(i);
                break;
            }
        }

        Arrange();
        UpdateBuyButton();
    }

    // one row for each owned rune
    private void UpdateArtifactItems()
    {
        List<Artifact> ownedArtifacts = ManagerBase<ArtifactManager>.Instance.m_ownedArtifactsList;
        for (int i = 0; i < ownedArtifacts.Count; i++)
        {
            // A row that already exists is re-initialised in place. Only artifacts without a row
            // get a new one, and this loop never removes rows.
            ArtifactItemUI itemUI = GetItemUI(ownedArtifacts[i]);
            if (itemUI == null)
                SpawnItemUI(ownedArtifacts[i]);
            else
                itemUI.Init(ownedArtifacts[i]);
        }

        Arrange();
        UpdateBuyButton();
    }

    /// <summary>
    /// Linear search by reference equality. Returns null when no row shows this artifact.
    /// </summary>
    private ArtifactItemUI GetItemUI(Artifact artifact)
    {
        for (int i = 0; i < m_artifactItemUIList.Count; i++)
        {
            if (m_artifactItemUIList[i].m_artifactData == artifact)
                return m_artifactItemUIList[i];
        }

        return null;
    }

    private void SpawnItemUI(Artifact artifact)
    {
        // The template is switched on just long enough to clone it, so the copy starts active. It
        // is switched off again at the end.
        m_artifactItemUISample.SetActive(true);
        GameObject itemUIObj = Instantiate(m_artifactItemUISample);
        // Assigning the parent this way keeps the world scale by changing localScale. Resetting
        // localScale to one makes the row take the container's scale instead.
        itemUIObj.transform.parent = m_container;
        itemUIObj.transform.localScale = Vector3.one;

        ArtifactItemUI itemUI = itemUIObj.GetComponent<ArtifactItemUI>();
        itemUI.Init(artifact);

        m_artifactItemUIList.Add(itemUI);
        m_artifactItemUISample.SetActive(false);
    }

    private void Arrange()
    {
        // Rows are placed in world space, going down from the template. Each row's own height is
        // the step: with heights 1.2 and 0.8, the second row sits 1.2 below the template and a
        // third sits 2.0 below.
        Vector3 pos = m_artifactItemUISample.transform.position;
        for (int i = 0; i < m_artifactItemUIList.Count; i++)
        {
            m_artifactItemUIList[i].transform.position = pos;
            pos.y -= m_artifactItemUIList[i].GetHeightBound();
        }

        // With no rows, the scroll content length keeps its old value.
        if (m_artifactItemUIList.Count > 0)
            m_scrollArea.ContentLength = m_scrollArea.MeasureContentLength();
    }

    private void UpdateBuyButton()
    {
        ArtifactManager artifactManager = ManagerBase<ArtifactManager>.Instance;

        // Once all artifacts are owned, the cost text shows the localised max label, the button is
        // disabled and the Mutation reminder is hidden.
        if (artifactManager.AllArtifactObtained)
        {
            m_buyCostTxt.text = Language.Get("ui_text_max", "Game");
            m_buyButton.EnableButton(false);
            m_menuUI.HideReminder(MENU_TYPE.Mutation);
            return;
        }

        int cost = CalculationSystem.CalculateBuyArtifactCost(artifactManager.ArtifactsCount);
        // Example: a cost of 50 against 49 relics disables the button and hides the reminder. At
        // exactly 50 relics the button is enabled and the reminder shows.
        bool canBuy = cost <= ManagerBase<PlayerManager>.Instance.m_relic;
        m_buyCostTxt.text = cost.ToString();
        m_buyButton.EnableButton(canBuy);

        if (canBuy)
            m_menuUI.ShowReminder(MENU_TYPE.Mutation);
        else
            m_menuUI.HideReminder(MENU_TYPE.Mutation);
    }

    #region Tutorial
    /// <summary>
    /// Points an arrow at the relic panel and removes it only after the tutorial pop-up item is
    /// clicked.
    /// </summary>
    public IEnumerator HintAtRelicPanel()
    {
        TutorialPointer pointer = ManagerBase<TutorialManager>.Instance.GetPointer();

        pointer.Point(m_relicPanel.transform.position, true, TutorialPointer.SPRITE_TYPE.Arrow);
        yield return new WaitForClick(ManagerBase<TutorialManager>.Instance.m_tutorialPopUp.m_uiItem);

        pointer.Deactivate();
    }

    public IEnumerator ClickBuyRelicButton()
    {
        // Runs ClickButton as a nested coroutine, so the caller resumes only after the buy button
        // is clicked.
        yield return StartCoroutine(ClickButton(m_buyButton));
    }

    public IEnumerator HintAtConstellation()
    {
        TutorialPointer pointer = ManagerBase<TutorialManager>.Instance.GetPointer();

        pointer.Point(m_constellationButton.transform.position, true, TutorialPointer.SPRITE_TYPE.Arrow);
        yield return new WaitForClick(ManagerBase<TutorialManager>.Instance.m_tutorialPopUp.m_uiItem);

        pointer.Deactivate();
    }

    public IEnumerator ClickButtonForConstellationPopUp()
    {
        yield return StartCoroutine(ClickButton(m_constellationButton));
    }

    /// <summary>
    /// Moves the button to the tutorial highlight position and points a finger at it. It waits for
    /// a click on the button's own item, then puts the button back where it was.
    /// </summary>
    private IEnumerator ClickButton(ButtonBase button)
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
