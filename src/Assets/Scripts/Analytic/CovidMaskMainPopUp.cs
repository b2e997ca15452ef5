/*
 * Shows progress toward two event rewards, a mask and a dress, and lets each be claimed once. When
 * the COVID_19 event is inactive, Init removes the pop-up. Otherwise Init fetches the event's
 * mission, dresses the two Spine previews in the head and body pieces of the event's dress, and
 * starts hidden. Open and Focus redraw progress and claim states from the mission. Each claim
 * handler re-checks the mission, claims, updates the reminder and redraws.
 */
using Spine.Unity;
using UnityEngine;

public class CovidMaskMainPopUp : PopUpBase
{
    [Header("Mask")]
    public SkeletonAnimation m_maskSpine;
    public tk2dTextMesh m_maskProgressTxt;
    public CommonButton m_claimMaskBtn;
    public GameObject m_maskClaimedGO;

    [Header("Dress")]
    public SkeletonAnimation m_dressSpine;
    public tk2dTextMesh m_dressProgressTxt;
    public CommonButton m_claimDressBtn;
    public GameObject m_dressClaimedGO;

    private EvtFightCovid m_eventMission;

    public override void Init()
    {
        if (!MonoSingleton<GameEventManager>.Instance.CheckEventIsActive("COVID_19"))
        {
            // The pop-up is destroyed rather than hidden when the event is off, and the return
            // skips all of the setup below.
            Destroy(gameObject);
            return;
        }

        EventMission mission;
        if (ManagerBase<EventMissionManager>.Instance.GetEventMission(EventMissionManager.EVENT_MISSION_TYPE.EvtFightCovid, out mission))
        {
            // The as cast yields null if the mission found is not an EvtFightCovid.
            m_eventMission = mission as EvtFightCovid;
        }

        m_claimMaskBtn.Init();
        m_claimDressBtn.Init();

        // Both previews use the same DressId; DRESS_TYPE picks the head piece for the mask and the
        // body piece for the dress.
        ManagerBase<AvatarManager>.Instance.SetSkin(m_maskSpine, AvatarSettings.Instance.GetDressById(m_eventMission.DressId, DressData.DRESS_TYPE.Head));
        ManagerBase<AvatarManager>.Instance.SetSkin(m_dressSpine, AvatarSettings.Instance.GetDressById(m_eventMission.DressId, DressData.DRESS_TYPE.Body));

        // Starts hidden; Open is what shows it.
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        gameObject.SetActive(true);
        UpdateContent();
    }

    public override void Focus()
    {
        UpdateContent();
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        gameObject.SetActive(false);
        return true;
    }

    // Each reward unlocks after a number of watched ads (any ad of the game counts)
    void UpdateContent()
    {
        int watched = m_eventMission.WatchedAds;
        string format = "{0}/{1}";

        // The shown count is capped at the requirement. Example: 7 ads watched with 5 required
        // shows 5/5, not 7/5.
        m_maskProgressTxt.text = string.Format(format, Mathf.Min(watched, m_eventMission.ClaimMaskAdWatchCount), m_eventMission.ClaimMaskAdWatchCount);
        m_maskClaimedGO.SetActive(m_eventMission.MaskClaimed);
        // Once the mask is claimed, the button is hidden and the claimed marker shown; before
        // that, the button stays visible but is enabled only when IsMaskClaimable.
        m_claimMaskBtn.gameObject.SetActive(!m_eventMission.MaskClaimed);
        m_claimMaskBtn.EnableButton(m_eventMission.IsMaskClaimable, true);

        m_dressProgressTxt.text = string.Format(format, Mathf.Min(watched, m_eventMission.ClaimDressAdWatchCount), m_eventMission.ClaimDressAdWatchCount);
        m_dressClaimedGO.SetActive(m_eventMission.DressClaimed);
        m_claimDressBtn.gameObject.SetActive(!m_eventMission.DressClaimed);
        m_claimDressBtn.EnableButton(m_eventMission.IsDressClaimable, true);
    }

    public void OnClickClaimMask()
    {
        // Both conditions are checked again, so nothing happens unless the mission itself says the
        // mask is claimable and not yet claimed.
        if (m_eventMission.IsMaskClaimable && !m_eventMission.MaskClaimed)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.UNLOCK);
            m_eventMission.ClaimMask();
            // CheckForReminder runs after the claim, so the reminder sees the new state;
            // UpdateContent then redraws from the mission.
            m_eventMission.CheckForReminder();
            UpdateContent();
        }
    }

    public void OnClickClaimDress()
    {
        // Same sequence as the mask claim, applied to the dress.
        if (m_eventMission.IsDressClaimable && !m_eventMission.DressClaimed)
        {
            ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.UNLOCK);
            m_eventMission.ClaimDress();
            m_eventMission.CheckForReminder();
            UpdateContent();
        }
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }
}
