/*
 * Displays one event dress with its spine skin and either a cost label or an owned marker, and
 * passes its dress data to a click callback. Init resolves the dress data from the configured id
 * and type, so it must run before UpdateContent or OnClick. UpdateContent checks ownership,
 * records the cost and lets SetState pick what is visible.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Spine.Unity;
using UnityEngine;

public class EventDressItemUI : MonoBehaviour {

    public enum STATE { Obtainable, Owned}

    // Settings
    [Header("Settings")]
    public ObscuredInt m_dressId;
    public DressData.DRESS_TYPE m_dressType;

    // General
    [Header("General")]
    public SkeletonAnimation m_spine;
    public tk2dTextMesh m_dressNameTxt;
    public GameObject m_ownedGO;
    public IconText m_costIconTxt;
    public ButtonBase m_panelButton;

    // Private callback
    private Callback<DressData> m_onClick;

    private int m_dressCost;

    private DressData m_dressData;

    public void Init(Callback<DressData> onClick)
    {
        m_dressData = AvatarManager.Instance.GetDress(m_dressId, m_dressType).m_dressData;
        m_onClick = onClick;
        AvatarManager.Instance.SetSkin(m_spine, m_dressData);
        m_panelButton.Init();
    }

    public void UpdateContent(int dressCost)
    {
        bool isOwned = AvatarManager.Instance.IsOwnedDress(m_dressId, m_dressType);

        m_dressCost = dressCost;

        // unowned
        if (!isOwned)
        {
            SetState(STATE.Obtainable);
        }
        // owned
        else
        {
            SetState(STATE.Owned);
        }
    }

    public void SetState(STATE state)
    {
        switch (state)
        {
            case STATE.Obtainable:
                m_ownedGO.SetActive(false);                
                m_costIconTxt.gameObject.SetActive(true);
                // Uses the cost stored by UpdateContent, so calling SetState directly before that
                // shows 0.
                m_costIconTxt.SetText(m_dressCost.ToString(), true, false);
                break;
            case STATE.Owned:
                m_ownedGO.SetActive(true);
                // Owned hides the cost label entirely instead of showing a price.
                m_costIconTxt.gameObject.SetActive(false);
                break;
        }
    }

    public void OnClick()
    {
        // Nothing happens when Init was given a null callback.
        if(m_onClick != null)
        {
            m_onClick(m_dressData);
        }
    }
}
