/*
 * Shows a lock label with a localized two-line unlock message holding the stage number, and can
 * toggle itself.
 */
using UnityEngine;

public class DimLockUI : MonoBehaviour
{
    public tk2dTextMesh m_unlockTxt;
	
    public void SetStage(int stage)
    {
        m_unlockTxt.text = string.Format(Language.Get("ui_textformat_unlockbyprogress_2lines"), stage);
    }

    public void SetActive(bool flag)
    {
	    gameObject.SetActive(flag);
    }
}
