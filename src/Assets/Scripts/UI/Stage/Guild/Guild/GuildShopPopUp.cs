/*
 * A tabbed guild shop with material, dress and pet pages. The open page is held as an IGuildShop,
 * so switching tabs closes the previous page before opening the next. Callers choose the starting
 * page with SetPageType before Open. Focus reopens the same page, and Close closes the page and
 * clears it.
 */
using UnityEngine;

public class GuildShopPopUp : PopUpBase {
    public enum PAGE
    {
        Material,
        Dress,
        Pet,
    }

    public MaterialShopPage m_materialShopPage;
    public DressShopPage m_dressShopPage;
    public PetShopPage m_petShopPage;

    public TabButton[] m_tabButtonList;

    private PAGE m_currentPageType;
    private IGuildShop m_currentPage;
    private bool m_isGemObtainTxtAnimating = false;
    private bool m_isLightSeedObtainTxtAnimating = false;

    public override void Init() {
        // Enabled while the pages and tabs initialize, then hidden again until Open.
        gameObject.SetActive(true);
        m_materialShopPage.Init();
        m_dressShopPage.Init();
        m_petShopPage.Init();
        for (int i = 0; i < m_tabButtonList.Length; i++) {
            m_tabButtonList[i].Init();
        }
        gameObject.SetActive(false);
    }

    public void SetPageType(PAGE type) {
        m_currentPageType = type;
    }

    public override void Open() {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);
        // Cleared so that OpenPage does not call Close on the page left over from the last
        // showing.
        m_currentPage = null;
        OpenPage(m_currentPageType);
    }

    public override void Focus() {
        // Closes and reopens the current page when the popup regains focus.
        OpenPage(m_currentPageType);
    }

    public override bool Close() {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        if(m_currentPage != null) {
            m_currentPage.Close();
            m_currentPage = null;
        }
        gameObject.SetActive(false);
        return true;
    }

    public void OpenPage(PAGE type) {
        m_currentPageType = type;
        if (m_currentPage != null) {
            m_currentPage.Close();
        }

        switch (type) {
            case PAGE.Material:
                m_materialShopPage.Open();
                m_currentPage = m_materialShopPage as IGuildShop;
                break;
            case PAGE.Dress:
                m_dressShopPage.Open();
                m_currentPage = m_dressShopPage as IGuildShop;
                break;
            case PAGE.Pet:
                m_petShopPage.Open();
                m_currentPage = m_petShopPage as IGuildShop;
                break;
            default:
                break;
        }

        UpdateButtonState();
    }

    private void UpdateButtonState() {
        // Tab order must match the enum: index 0 is Material, 1 is Dress and 2 is Pet, so the
        // array needs at least three entries.
        switch (m_currentPageType) {
            case PAGE.Material:
                m_tabButtonList[0].EnableButton(true);
                m_tabButtonList[1].EnableButton(false);
                m_tabButtonList[2].EnableButton(false);
                break;
            case PAGE.Dress:
                m_tabButtonList[0].EnableButton(false);
                m_tabButtonList[1].EnableButton(true);
                m_tabButtonList[2].EnableButton(false);
                break;
            case PAGE.Pet:
                m_tabButtonList[0].EnableButton(false);
                m_tabButtonList[1].EnableButton(false);
                m_tabButtonList[2].EnableButton(true);
                break;
            default:
                break;
        }
    }

    public void OnClickMaterialTab() {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.TAB_CHANGE);
        OpenPage(PAGE.Material);
    }

    public void OnClickDressTab() {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.TAB_CHANGE);
        OpenPage(PAGE.Dress);
    }

    public void OnClickPetTab() {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.TAB_CHANGE);
        OpenPage(PAGE.Pet);
    }

    public void OnClickClose() {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }


}
