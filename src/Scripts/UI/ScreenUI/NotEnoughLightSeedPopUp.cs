/*
 * Lists light seed shop entries next to the player's gem total. Init binds the slots to guild shop
 * entries once and hides extra slots. Open subscribes to PlayerManager's gem-obtained event and
 * Close unsubscribes. Gems gained while the pop-up is open refresh the total with a punch
 * animation and update every item.
 */
using UnityEngine;
using DG.Tweening;

public class NotEnoughLightSeedPopUp : PopUpBase 
{
	public ShopLightSeedItemUI[] m_itemUIList;
	public tk2dTextMesh m_gemTxt;

	bool m_isGemObtainTxtAnimating = false;

	public override void Init()
	{
		gameObject.SetActive (false);
		InitializeData ();
	}

	public override void Open ()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
		gameObject.SetActive (true);

		m_isGemObtainTxtAnimating = false;
        // Paired with the removal in Close so updates stop once the pop-up is hidden.
        ManagerBase<PlayerManager>.Instance.m_gemObtained += UpdateGemUsed;

        UpdateGemAvailable();

		for (int i = 0; i < m_itemUIList.Length; ++i) {
			m_itemUIList [i].OnUpdate ();
		}
	}

	public override void Focus()
	{

	}

	public override bool Close()
	{
		ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
		ManagerBase<PlayerManager>.Instance.m_gemObtained -= UpdateGemUsed;
		gameObject.SetActive(false);
        return true;
    }

    void UpdateGemUsed()
    {
       UpdateGemAvailable(true);

        for (int i = 0; i < m_itemUIList.Length; ++i)
        {
            m_itemUIList[i].OnUpdate();
        }
    }

    void UpdateGemAvailable(bool animate = false)
	{
		// The flag prevents overlapping punches: a second gain during the 0.3 second punch only
		// updates the text, and OnComplete clears the flag.
		if (animate && !m_isGemObtainTxtAnimating) {
            m_gemTxt.transform.DOPunchScale (new Vector3 (0.3f, 0.3f, 1f), 0.3f, 0).OnComplete (delegate() {
				m_isGemObtainTxtAnimating = false;
			});
			
			m_isGemObtainTxtAnimating = true;
		}

        // The text is set whether or not the punch plays.
        m_gemTxt.text = ManagerBase<PlayerManager>.Instance.m_displayGem.ToString ();
	}

	void InitializeData()
	{
		GuildShopData[] upgrades = GuildSettings.Instance.m_guildShopDataList;

		for (int i = 0; i < m_itemUIList.Length; ++i) {

			// Example: five slots and three shop entries leave slots 3 and 4 hidden.
			if (i < upgrades.Length) {
				m_itemUIList [i].Init (upgrades [i], OnClickClose);
			} else {
				m_itemUIList [i].gameObject.SetActive (false);
			}
		}
	}

	public void OnClickClose()
	{
        ManagerBase<StageManagerUI>.Instance.ClosePopUp ();
	}
}
