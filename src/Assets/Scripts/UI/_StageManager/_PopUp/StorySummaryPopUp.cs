/*
 * Pop-up offering a recap of story comics. Open picks one of two description texts and button
 * groups depending on whether the tutorial's first buff light-up has happened. Close resets the
 * tutorial-disable and seize-attack flags at once. See Story closes the pop-up, switches to the
 * quest map and plays the comic range given to SetComicType, resetting those flags only when the
 * comics finish.
 */
using UnityEngine;

public class StorySummaryPopUp : PopUpBase
{
    public tk2dTextMesh m_descriptionTxt;

    [Header("For before light up player buttons")]
    public GameObject m_beforeLightUpGroup;

    public ButtonBase m_seeStoryButton;

    [Header("For light up player buttons")]
    public GameObject m_afterLightUpGroup;

    public ButtonBase m_yesBtn;

    public ButtonBase m_cancelBtn;

    /// <summary>
    /// Set only by SetComicType. If that is never called, OnClickSeeStory plays from the enum's
    /// default value.
    /// </summary>
    COMIC_TYPE m_startComic;

    COMIC_TYPE m_upTillComic;

    public override void Init()
    {
        gameObject.SetActive(false);

        m_seeStoryButton.Init();

        m_yesBtn.Init();

        m_cancelBtn.Init();
    }

    public override void Open()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_OPEN);

        gameObject.SetActive(true);

        // After the first light-up, the yes/cancel group is shown; before it, only the see-story
        // group is shown.
        if (ManagerBase<TutorialManager>.Instance.m_firstLightUpBuffs)
        {
            m_descriptionTxt.text = Language.Get("ui_popup_storysummary_desc2");

            m_beforeLightUpGroup.SetActive(false);
            m_afterLightUpGroup.SetActive(true);
        }
        else
        {
            m_descriptionTxt.text = Language.Get("ui_popup_storysummary_desc");

            m_beforeLightUpGroup.SetActive(true);
            m_afterLightUpGroup.SetActive(false);
        }
    }

    public override void Focus() { }

    public override bool Close()
    {
        gameObject.SetActive(false);

        return true;
    }

    public void OnClickClose()
    {
        ManagerBase<TutorialManager>.Instance.m_disableTutorial = false;
        ManagerBase<CreatureManager>.Instance.m_seizeAttack = false;
        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
    }

    public void OnClickSeeStory()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.ICON_CLOSE);

        ManagerBase<StageManagerUI>.Instance.ClosePopUp();
        ManagerBase<StageManagerUI>.Instance.DisplayQuestMapUI(StageManagerUI.POP_STYLE.SwitchKeep, QuestMapUI.DISPLAY_STATE.Normal);
        // The flags are reset in the completion callback, so they change only after the comic
        // sequence ends, unlike OnClickClose, which resets them immediately.
        ManagerBase<ComicManager>.Instance.PlaySeqComic(m_startComic, m_upTillComic, false, delegate
        {
            ManagerBase<TutorialManager>.Instance.m_disableTutorial = false;
            ManagerBase<CreatureManager>.Instance.m_seizeAttack = false;
        });
    }

    public void SetComicType(COMIC_TYPE startComic, COMIC_TYPE upTillComic)
    {
        m_startComic = startComic;
        m_upTillComic = upTillComic;
    }
}
