/*
 * The popup for finding or creating a guild. Open refreshes the gem display and subscribes to gem
 * updates, which Close removes before resetting the manager's search pagination. If
 * SetForceSearch(true) was called beforehand, Open also runs one empty-text search. Results arrive
 * through a callback, are read from GuildManager's m_searchedGuild and are shown in a growing pool
 * of tiles cloned from a hidden sample, three per row. The awaken button works in two steps: the
 * first press shows the cost prompt and the second press checks gems and creates the guild.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GuildSearchUI : PopUpBase {
    public GameObject m_guildCreatePrompt;
    public IconText m_guildCreateCostIconTxt;

    public InputField m_guildSearchField;
    public ButtonBase m_beforeAwakenButton;
    public ButtonBase m_awakenButton;
    public ButtonBase m_searchButton;
    public ButtonBase m_refreshButton;

    public tk2dUIScrollableArea m_scrollableArea;
    public GameObject m_guildSearchItemUISample;
    public Transform m_guildSearchContainer;
    public float m_xGap = 2.0f;
    public float m_yGap = 2.0f;
    /// <summary>
    /// A reusable pool of result tiles. Tiles are only added, never removed, so surplus tiles are
    /// hidden rather than destroyed.
    /// </summary>
    private List<GuildSearchItemUI> m_guildSearchItemUIList = new List<GuildSearchItemUI>();

    public IconText m_gemTxt;
    /// <summary>
    /// Guards against starting a second punch tween while one is still running.
    /// </summary>
    private bool m_isGemObtainTxtAnimating = false;
    /// <summary>
    /// A one-shot request, used by the next Open and then cleared.
    /// </summary>
    private bool m_forceSearch = false;

    public override void Init() {
        m_beforeAwakenButton.Init();
        m_awakenButton.Init();
        m_searchButton.Init();
        m_refreshButton.Init();
        m_guildCreatePrompt.SetActive(false);
        m_guildSearchItemUISample.SetActive(false);
        m_guildSearchField.onValidateInput += OnValidateInput;
        m_guildCreateCostIconTxt.SetText(ManagerBase<GuildManager>.Instance.m_guildCreateCost.ToString(), true);
        gameObject.SetActive(false);
    }

    public override void Open() {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);
        UpdateGemAvailable(false);
        ManagerBase<PlayerManager>.Instance.m_gemObtained += UpdateGemUsed;
        if (m_forceSearch) {
            ManagerBase<GuildManager>.Instance.SearchGuild(string.Empty, () => {
                DisplayGuildSearchResult();
            });
            // Cleared as soon as the request is sent; the results still arrive later through the
            // callback.
            m_forceSearch = false;
        }
    }

    public override void Focus() {
    }

    public override bool Close() {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        // Pairs with the subscription in Open so that repeated open and close cycles do not stack
        // handlers.
        ManagerBase<PlayerManager>.Instance.m_gemObtained -= UpdateGemUsed;
        ManagerBase<GuildManager>.Instance.ResetPagination();
        gameObject.SetActive(false);
        return true;
    }

    private char OnValidateInput(string text, int charIndex, char addedChar) {
        if (!ManagerBase<GuildManager>.Instance.CheckChatLetterValidation(addedChar)) {
            // Unity's InputField drops a character when onValidateInput returns '\0', so
            // characters the manager rejects never reach the field.
            addedChar = '\0';
        }
        return addedChar;
    }

    public void SetForceSearch(bool flag) {
        m_forceSearch = flag;
    }

    private void UpdateGemUsed() {
        UpdateGemAvailable(true);
    }

    private void UpdateGemAvailable(bool animate = false) {
        // Only the pulse is skipped while a tween is running; the gem text is refreshed on every
        // call.
        if (animate && !m_isGemObtainTxtAnimating) {
            m_gemTxt.transform.DOPunchScale(new Vector3(0.3f, 0.3f, 1.0f), 0.3f).OnComplete(() => {
                m_isGemObtainTxtAnimating = false;
            });
            m_isGemObtainTxtAnimating = true;
        }
        m_gemTxt.SetText(ManagerBase<PlayerManager>.Instance.m_displayGem.ToString(), true);
    }

    public void OnClickAwakenButton() {
        // The first press only reveals the cost prompt; a second press, with the prompt open,
        // attempts the purchase.
        if (!m_guildCreatePrompt.activeSelf) {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
            m_guildCreatePrompt.SetActive(true);
            return;
        }

        // Shortfall example: a cost of 500 with 320 gems gives leftGemAmount 180 for the
        // not-enough-gems popup.
        if (ManagerBase<PlayerManager>.Instance.m_gem < ManagerBase<GuildManager>.Instance.m_guildCreateCost) {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.STORE_CANTBUY);
            int leftGemAmount = ManagerBase<GuildManager>.Instance.m_guildCreateCost - ManagerBase<PlayerManager>.Instance.m_gem;
            ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(leftGemAmount, StageManagerUI.POP_STYLE.Stack);
            return;
        }

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_VENDORITEMS);
        ManagerBase<GuildManager>.Instance.CreateGuild();
        m_guildCreatePrompt.SetActive(false);
    }

    private void DisplayGuildSearchResult() {
        List<SearchGuild> searchGuildList = ManagerBase<GuildManager>.Instance.m_searchedGuild;
        // Every tile is hidden first, so tiles past the new result count stay hidden.
        for (int i = 0; i < m_guildSearchItemUIList.Count; i++) {
            m_guildSearchItemUIList[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < searchGuildList.Count; i++) {
            // A true result means no pooled tile exists at this index yet. For example, with 5
            // tiles and 7 results, indices 5 and 6 are cloned and 0 to 4 are reused.
            if (i > (m_guildSearchItemUIList.Count - 1)) {
                CreateItemUI(searchGuildList[i]);
            } else {
                m_guildSearchItemUIList[i].gameObject.SetActive(true);
                m_guildSearchItemUIList[i].Init(searchGuildList[i]);
            }
        }
        ArrangeItemUI();
    }

    private void CreateItemUI(SearchGuild searchData) {
        // The sample is enabled briefly so that the clone starts active, then hidden again below.
        m_guildSearchItemUISample.SetActive(true);
        GameObject searchItemObj = Instantiate(m_guildSearchItemUISample);
        searchItemObj.transform.parent = m_guildSearchContainer;
        GuildSearchItemUI searchItemUI = searchItemObj.GetComponent<GuildSearchItemUI>();
        searchItemUI.Init(searchData);
        m_guildSearchItemUIList.Add(searchItemUI);
        m_guildSearchItemUISample.SetActive(false);
    }

    private void ArrangeItemUI() {
        int xIdx = 0;
        int yIdx = 0;
        for (int i = 0; i < m_guildSearchItemUIList.Count; i++) {
            // Three columns. For example, tile 4 gets xIdx 1 and yIdx 1, so it sits one m_xGap
            // right and one m_yGap below the sample's world position. Hidden tiles are placed as
            // well.
            if (xIdx == 3) {
                xIdx = 0;
                yIdx++;
            }
            m_guildSearchItemUIList[i].transform.position = m_guildSearchItemUISample.transform.position + (Vector3.right * m_xGap * xIdx);
            m_guildSearchItemUIList[i].transform.position += (Vector3.down * m_yGap * yIdx);
            xIdx++;
        }

        // The scroll length is remeasured only when there are results; with an empty result it
        // keeps its previous value.
        if(ManagerBase<GuildManager>.Instance.m_searchedGuild.Count > 0) {
            m_scrollableArea.ContentLength = m_scrollableArea.MeasureContentLength();
        }
    }

    public void OnClickSearch() {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        int guildNameLength = m_guildSearchField.text.Length;
        // Names of 1 to 3 letters are rejected. Empty text is allowed through and sent as is, the
        // same query the forced search uses.
        if(guildNameLength < 4 && guildNameLength > 0) {
            ManagerBase<StageManagerUI>.Instance.DisplayGuildNotifyPopUp(Language.Get("ui_popup_notify_minletters", "Guild"), null, StageManagerUI.POP_STYLE.Stack);
            return;
		}

        ManagerBase<GuildManager>.Instance.SearchGuild(m_guildSearchField.text, () => {
            DisplayGuildSearchResult();
        });
    }

    public void OnClickCloseAwakenPrompt() {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        m_guildCreatePrompt.SetActive(false);
    }

    public void OnClickClose() {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    public IEnumerator HighlightAwakenButton() {
        TutorialPointer tutorialPointer = ManagerBase<TutorialManager>.Instance.GetPointer();
        tutorialPointer.Point(m_beforeAwakenButton.transform.position, true, TutorialPointer.SPRITE_TYPE.Arrow, true);

        // The arrow stays on the awaken button until the tutorial popup's item is clicked.
        yield return new WaitForClick(ManagerBase<TutorialManager>.Instance.m_tutorialPopUp.m_uiItem);

        tutorialPointer.Deactivate();
    }

    public IEnumerator HighlightGuildAvailableButton() {
        // One pointer for each pooled tile, whether or not that tile is currently shown.
        TutorialPointer[] pointerList = new TutorialPointer[m_guildSearchItemUIList.Count];
        for (int i = 0; i < pointerList.Length; i++) {
            TutorialPointer tutorialPointer = ManagerBase<TutorialManager>.Instance.GetPointer();
            tutorialPointer.Point(m_guildSearchItemUIList[i].m_emblemIcon.transform.position, true, TutorialPointer.SPRITE_TYPE.Arrow, true);
            pointerList[i] = tutorialPointer;
        }

        yield return new WaitForClick(ManagerBase<TutorialManager>.Instance.m_tutorialPopUp.m_uiItem);

        for (int i = 0; i < pointerList.Length; i++) {
            pointerList[i].Deactivate();
        }
    }
}
