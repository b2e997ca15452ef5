/*
 * Fills one reward entry with a staff's full icon and an "x"-prefixed amount.
 */
using UnityEngine;

public class StaffPurchaseItemUI : MonoBehaviour {

    //==========Properties==========
    public tk2dSprite m_staffSprite;
    public tk2dTextMesh m_amountTxt;

    //==========Methods==========
    public void SetStaff(StaffData staffData, int amount) {
        m_staffSprite.SetSprite(staffData.m_fullIcon.SpriteName);

        // An amount of zero or less shows no text, leaving only the icon.
        if (amount <= 0) {
            m_amountTxt.text = string.Empty;
        } else {
            m_amountTxt.text = "x" + amount;
        }
    }
}
