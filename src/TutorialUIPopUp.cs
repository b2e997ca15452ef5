/*
 * A tutorial dialog box that stays hidden until DisplayPopUp shows it with a localized speaker
 * name, the given text, and an optional click arrow and input blocker.
 */
using UnityEngine;

public class TutorialUIPopUp : MonoBehaviour
{
    public enum TEXT_TYPE
    {
        RedFairy,
        Anya,
        Fey,
        MerchantFey,
        ElderFey,
        UmbraBoss,
    }

    public Transform m_parentContent;
    public tk2dUIItem m_uiItem;
    public GameObject m_blocker;
    public GameObject m_clickArrow;
    public tk2dTextMesh m_nameTxt;
    public tk2dTextMesh m_dialogTxt;

    public void Init()
    {
        gameObject.SetActive(false);
    }

    public void DisplayPopUp(TEXT_TYPE type, string text, bool clickArrow, bool enableBlocker)
    {
        gameObject.SetActive(true);

        // The key is built from the lowercased enum name, so MerchantFey looks up
        // "tutorial_speaker_merchantfey" in the "Tutorial" sheet. Renaming an enum member
        // therefore changes its key.
        m_nameTxt.text = Language.Get("tutorial_speaker_" + type.ToString().ToLower(), "Tutorial");
        m_dialogTxt.text = text;
        m_clickArrow.SetActive(clickArrow);
        m_blocker.SetActive(enableBlocker);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
