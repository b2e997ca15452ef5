/*
 * Popup that shows the local guild's members in a fixed grid of 20 slots, along with affection
 * points, the light seed balance and an affection refill timer. Init builds the slots once from a
 * sample object. Open subscribes to three GuildManager update events and Close unsubscribes, so
 * manager events refresh the text only while the popup is open. Open also starts a per-frame timer
 * coroutine and fills the slots, moving the local member into the first one. Two coroutines drive
 * tutorial steps that point at the close button or at the first slot's level text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class GuildAffectionPopUp : PopUpBase
{
    [Header("TopPanel")]
    public tk2dTextMesh m_affectionTxt;
    public tk2dTextMesh m_lightSeedTxt;
    public Transform m_lightSeedIcon;
    public tk2dTextMesh m_affectionTimerTxt;
    public tk2dUIItem m_closeButton;

    [Header("ItemUI")]
    public GameObject m_guildAffectionItemUISample;
    public Transform m_container;
    public ParticleSystem m_affectionParticle;

    bool m_isAnimatingLightSeedTxt;
    Coroutine m_notEnoughLightSeedRoutine;
    Coroutine m_affectionTimerRoutine;
    /// <summary>
    /// PopulateItemUI fills this once with 20 slots, and PopulateInfo indexes the guild member list
    /// with the same indices.
    /// </summary>
    List<GuildAffectionItemUI> m_guildAffectionItemUIList = new List<GuildAffectionItemUI>();

    public float m_yGap = 1f;
    public float m_xGap = 1f;

    public override void Init()
    {
        PopulateItemUI();
        gameObject.SetActive(false);
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);
        ManagerBase<GuildManager>.Instance.m_onUpdateMemberInfoUI += PopulateInfo;
        ManagerBase<GuildManager>.Instance.m_onUpdateAffectionUI += UpdateAffectionInfo;
        ManagerBase<GuildManager>.Instance.m_onUpdateLightSeedUI += UpdateLightseedInfo;
        gameObject.SetActive(true);
        // The timer coroutine is restarted on each Open, because Unity stops coroutines when Close
        // deactivates the object.
        StartCoroutine(AffectionTimerRoutine());
        PopulateInfo();
    }

    public override void Focus()
    {
        PopulateInfo();
    }

    public override bool Close()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);
        ManagerBase<GuildManager>.Instance.m_onUpdateMemberInfoUI -= PopulateInfo;
        ManagerBase<GuildManager>.Instance.m_onUpdateAffectionUI -= UpdateAffectionInfo;
        ManagerBase<GuildManager>.Instance.m_onUpdateLightSeedUI -= UpdateLightseedInfo;
        gameObject.SetActive(false);
        return true;
    }

    void UpdateLightseedInfo()
    {
        UpdateLightSeedContent(true);
    }

    void UpdateAffectionInfo()
    {
        m_affectionTxt.text = ManagerBase<GuildManager>.Instance.CurrAffectionPointFormat;
    }

    public void PlayAffectionParticle(GuildAffectionItemUI itemUI)
    {
        m_affectionParticle.transform.position = itemUI.m_particleEffectPoint.position;
        m_affectionParticle.Play();
    }

    void UpdateLightSeedContent(bool animate = false)
    {
        // The flag stops a second punch from starting while one is playing; the text is updated
        // either way. Setting the flag after creating the tween works because OnComplete only
        // fires later.
        if (animate && !m_isAnimatingLightSeedTxt)
        {
            m_lightSeedTxt.transform.DOPunchScale(new Vector3(0.3f, 0.3f, 1f), 0.3f, 0, 1f)
                .OnComplete(() =>
            {
                m_isAnimatingLightSeedTxt = false;
            });
            m_isAnimatingLightSeedTxt = true;
        }

        m_lightSeedTxt.text = ManagerBase<GuildManager>.Instance.m_displayLightSeed.ToString();
    }

    public void WarnNotEnoughAffection()
    {
        // A non-null handle means a warning is already flashing, so repeated calls do not overlap.
        if (m_notEnoughLightSeedRoutine == null)
        {
            m_notEnoughLightSeedRoutine = StartCoroutine(WarnNotEnoughAffectionRoutine());
        }
    }

    IEnumerator WarnNotEnoughAffectionRoutine()
    {
        m_affectionTxt.transform.DOPunchPosition(new Vector3(0f, 0.2f), 0.25f, 5, 0.5f, false);

        // Six red/white flashes at 0.02 s per colour, about 0.24 s in all, run alongside the 0.25
        // s punch.
        for (int i = 0; i < 6; ++i)
        {
            m_affectionTxt.color = Color.red;
            yield return new WaitForSeconds(0.02f);
            m_affectionTxt.color = Color.white;
            yield return new WaitForSeconds(0.02f);
        }

        m_affectionTxt.color = Color.white;
        // Clearing the handle lets the next WarnNotEnoughAffection call start a new flash.
        m_notEnoughLightSeedRoutine = null;
    }

    void PopulateInfo()
    {
        UpdateLightSeedContent(false);
        UpdateAffectionInfo();

        List<GuildMember> memberList = ManagerBase<GuildManager>.Instance.MyGuild.m_guildMemberList;

        // Slot i normally shows member i. When member i (with i > 0) is the local member, that
        // member goes into slot 0, and slot 0's member, set at i = 0, moves to slot i. For
        // example, with the player at index 3 the slots show members 3, 1, 2, 0, 4 and onward.
        for (int i = 0; i < m_guildAffectionItemUIList.Count; ++i)
        {
            if (ManagerBase<GuildManager>.Instance.MyMember == memberList[i] && i > 0)
            {
                GuildMember firstMember = m_guildAffectionItemUIList[0].m_member;
                m_guildAffectionItemUIList[0].SetData(memberList[i]);
                m_guildAffectionItemUIList[i].SetData(firstMember);
            }
            else
            {
                m_guildAffectionItemUIList[i].SetData(memberList[i]);
            }
        }
    }

    void PopulateItemUI()
    {
        m_guildAffectionItemUISample.SetActive(true);

        int row = 0;
        int column = 0;

        // The grid has two columns of 10. Indices 0 to 9 fill column 0 downward; at i = 10 the row
        // resets and the column advances. For example, i = 13 lands 3 × m_yGap down and 1 × m_xGap
        // right of the sample.
        for (int i = 0; i < 20; ++i)
        {
            if (i == 10)
            {
                row = 0;
                column++;
            }

            GameObject itemGO = Instantiate(m_guildAffectionItemUISample, m_container);
            itemGO.transform.position = m_guildAffectionItemUISample.transform.position
                + row * (Vector3.down * m_yGap)
                + column * (Vector3.right * m_xGap);

            GuildAffectionItemUI itemUI = itemGO.GetComponent<GuildAffectionItemUI>();
            itemUI.Init();
            m_guildAffectionItemUIList.Add(itemUI);

            row++;
        }

        // The sample is active only while being cloned, so the copies start active and the
        // template stays hidden.
        m_guildAffectionItemUISample.SetActive(false);
    }

    public void OnClickClose()
    {
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    IEnumerator AffectionTimerRoutine()
    {
        // The timer text is shown only while affection is below its maximum. The loop below
        // re-checks this every frame and updates the text.
        if (!ManagerBase<GuildManager>.Instance.IsAffectionMax)
        {
            m_affectionTimerTxt.gameObject.SetActive(true);
        }
        else
        {
            m_affectionTimerTxt.gameObject.SetActive(false);
        }

        while (true)
        {
            if (!ManagerBase<GuildManager>.Instance.IsAffectionMax)
            {
                if (!m_affectionTimerTxt.gameObject.activeSelf)
                {
                    m_affectionTimerTxt.gameObject.SetActive(true);
                }

                m_affectionTimerTxt.text = ManagerBase<GuildManager>.Instance.AffectionTimerFormatTxt;
            }
            else if (m_affectionTimerTxt.gameObject.activeSelf)
            {
                m_affectionTimerTxt.gameObject.SetActive(false);
            }

            yield return null;
        }
    }

    public IEnumerator HighlightCloseButton()
    {
        TutorialPointer pointer = ManagerBase<TutorialManager>.Instance.GetPointer();
        Vector3 oldPos = m_closeButton.transform.position;
        // The button is moved to a highlight position for the pointer and restored after it is
        // clicked.
        m_closeButton.transform.position = ManagerBase<TutorialManager>.Instance.GetPosForHighlight(oldPos);
        pointer.Point(m_closeButton.transform.position, true, true);
        yield return new WaitForClick(m_closeButton);
        m_closeButton.transform.position = oldPos;
        pointer.Deactivate();
    }

    public IEnumerator PointAllInformation()
    {
        TutorialPointer pointer = ManagerBase<TutorialManager>.Instance.GetPointer();
        pointer.Point(m_guildAffectionItemUIList[0].m_affectionPanelUI.m_levelTxt.transform.position, true, TutorialPointer.SPRITE_TYPE.Arrow, true);
        // This waits for a click on the tutorial popup, not on the item being pointed at.
        yield return new WaitForClick(ManagerBase<TutorialManager>.Instance.m_tutorialPopUp.m_uiItem);
        pointer.Deactivate();
    }
}
