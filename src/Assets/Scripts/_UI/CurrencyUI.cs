/*
 * Shows the displayed gold, refreshed on PlayerManager's gold event once Init has subscribed.
 */
using UnityEngine;

public class CurrencyUI : MonoBehaviour
{
    public tk2dTextMesh m_currencyTxt;
    public Transform m_currencyIcon;

    public void Init()
    {
        ManagerBase<PlayerManager>.Instance.m_goldObtained += UpdateGold;
    }

    /// <summary>
    /// Passing true hides the display.
    /// </summary>
    public void Hide(bool flag)
    {
        gameObject.SetActive(!flag);
    }

    private void UpdateGold()
    {
        BigNumber gold = ManagerBase<PlayerManager>.Instance.m_displayGold;
        m_currencyTxt.SetText(CalculationSystem.ValueToString(gold));
    }
}
