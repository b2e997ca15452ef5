/*
 * One dress set in an event shop, obtained by collecting enough points or, before that, by paying
 * diamonds. UpdateContent stores the point and cost figures and picks a state, and SetState shows
 * the matching button and progress. Both click handlers only play a sound and pass the dress id to
 * the callback given to Init, with true for buy-now and false for claim; that callback does the
 * actual purchase.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class EventDressSetItemUI : MonoBehaviour
{
    public enum STATE { Purchaseable, Claimable, Purchased }

    [Header("Settings")]
    public ObscuredInt m_dressId;

    [Header("General")]
    public AvatarCustomController m_spine;
    public tk2dTextMesh m_dressSetNameTxt;
    public IconText m_progressIconTxt;
    public IconText m_statIconTxt;
    public tk2dSprite m_statSprite;
    public ButtonBase m_claimButton;
    public ComboButton m_buyNowButton;
    public GameObject m_purchasedGO;

    private int m_collectedPoints;
    private int m_dressSetCost;
    private ObscuredInt m_diamondCost;
    private Callback<bool, int> m_onClickPurchased;

    private bool m_buyNowConfirmation;
    public bool BuyNowConfirmation
    {
        get { return m_buyNowConfirmation; }
        // Setting the flag also passes it to the buy-now button's EnableButton, so the button
        // state and the flag never differ.
        set
        {
            m_buyNowConfirmation = value;
            m_buyNowButton.EnableButton(m_buyNowConfirmation);
        }
    }

    public void Init(Callback<bool, int> onClickPurchased)
    {
        m_onClickPurchased = onClickPurchased;
        m_claimButton.Init();
        m_buyNowButton.Init();

        m_dressSetNameTxt.text = Language.Get("dressset_name_" + m_dressId, "Avatar");
        m_spine.Init(m_dressId);

        DressData headData = ManagerBase<AvatarManager>.Instance.GetDress(m_dressId, DressData.DRESS_TYPE.Head).m_dressData;
        DressData bodyData = ManagerBase<AvatarManager>.Instance.GetDress(m_dressId, DressData.DRESS_TYPE.Body).m_dressData;
        // The shown bonus adds the first stat of the head and the body but takes its type from the
        // body: +5% and +3% show as +8%.
        Stat.Type type = bodyData.m_statList[0].type;
        int amount = bodyData.m_statList[0].amount + headData.m_statList[0].amount;
        m_statSprite.SetSprite(Stat.GetIconType(type));
        m_statIconTxt.SetText(string.Format("+{0}% {1}", amount, Stat.GetShortDescriptionFormat(type)), true, false);

        BuyNowConfirmation = false;
    }

    public void UpdateContent(int points, int diamondCost, int dressSetCost)
    {
        // Any pending buy-now confirmation is dropped on every refresh.
        BuyNowConfirmation = false;

        m_collectedPoints = points;
        m_diamondCost = diamondCost;
        m_dressSetCost = dressSetCost;

        // Owning both parts wins over having enough points, so an owned set never shows as
        // claimable. For example, 120 points against a cost of 100 lead to a claim only if a part
        // is missing.
        if (ManagerBase<AvatarManager>.Instance.IsOwnedDress(m_dressId, DressData.DRESS_TYPE.Head) && ManagerBase<AvatarManager>.Instance.IsOwnedDress(m_dressId, DressData.DRESS_TYPE.Body))
        {
            SetState(STATE.Purchased);
        }
        else if (points >= dressSetCost)
        {
            SetState(STATE.Claimable);
        }
        else
        {
            SetState(STATE.Purchaseable);
        }
    }

    public void SetState(STATE state)
    {
        m_purchasedGO.SetActive(state == STATE.Purchased);
        m_claimButton.gameObject.SetActive(state == STATE.Claimable);
        m_buyNowButton.gameObject.SetActive(state == STATE.Purchaseable);
        // The points/cost progress, e.g. 40/100, shows in both unowned states.
        m_progressIconTxt.gameObject.SetActive(state != STATE.Purchased);

        if (state != STATE.Purchased)
        {
            m_progressIconTxt.SetText(string.Format("{0}/{1}", m_collectedPoints, m_dressSetCost), true, false);
        }
        if (state == STATE.Purchaseable)
        {
            m_buyNowButton.SetText1(m_collectedPoints.ToString());
            m_buyNowButton.SetText2(m_diamondCost.ToString());
        }
    }

    public void OnClickBuyNow()
    {
        // The first click only arms the confirmation; a second click is needed to spend diamonds.
        if (!m_buyNowConfirmation)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);
            BuyNowConfirmation = true;
            return;
        }

        if (ManagerBase<PlayerManager>.Instance.m_gem < m_diamondCost)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.BUY_X1);
            // GetGemNeeded receives the full diamond cost, and the pop-up shows its result. No
            // diamonds are taken here.
            ManagerBase<StageManagerUI>.Instance.DisplayNotEnoughGemPopUp(ManagerBase<PlayerManager>.Instance.GetGemNeeded(m_diamondCost), StageManagerUI.POP_STYLE.Stack);
            return;
        }

        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_VENDORITEMS);
        if (m_onClickPurchased != null)
        {
            m_onClickPurchased(true, m_dressId);
        }
    }

    public void OnClickClaim()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.PURCHASE_VENDORITEMS);
        if (m_onClickPurchased != null)
        {
            m_onClickPurchased(false, m_dressId);
        }
    }
}
