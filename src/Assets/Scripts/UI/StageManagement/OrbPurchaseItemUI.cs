/*
 * Shows an orb's icon and its amount as "x" plus the number, or no amount text when the amount is
 * 0 or less.
 */
using UnityEngine;

public class OrbPurchaseItemUI : MonoBehaviour
{
    public tk2dSprite m_orbSprite;
    public tk2dTextMesh m_amountTxt;

    public void SetOrb(OrbData orbData, int amount)
    {
        m_orbSprite.SetSprite(orbData.m_icon.SpriteName);

        if (amount <= 0)
        {
            m_amountTxt.text = string.Empty;
        }
        else
        {
            m_amountTxt.text = "x" + amount;
        }
    }
}
