/*
 * Shows one prestige bonus as an icon in a frame colored by its tier. It keeps the bonus and the
 * owning detail UI, so a tap can open that UI's blessing stat popup at this item's anchor point.
 */
using UnityEngine;

public class PlayerSkillDetailBuffItemUI : MonoBehaviour
{
    public tk2dSprite m_buffIcon;
    public tk2dBaseSprite m_tierFrame;
    /// <summary>
    /// World position handed to the detail UI, which places its popup here.
    /// </summary>
    public Transform m_popUpPoint;

    PrestigeBonusData m_data;
    PlayerSkillDetailUI m_playerSkillDetailUI;

    public void Init(PrestigeBonusData data, PlayerSkillDetailUI detailUI)
    {
        m_buffIcon.SetSprite(ManagerBase<PrestigeManager>.Instance.GetPrestigeBonusIcon(data));
        m_tierFrame.color = ManagerBase<PrestigeManager>.Instance.GetTierColor(data.tierIndex);
        m_data = data;
        m_playerSkillDetailUI = detailUI;
        string text = string.Empty;

        if (data.isPercentageType)
        {
            float buffAmount = data.buffAmount;
            //hack
            if (data.prestigeStatType == Stat.Type.PrestigeStartProgress)
            {
                buffAmount = buffAmount / 10f;
            }
            text = string.Format(data.Description, buffAmount);
        }
        else
        {
            text = string.Format(data.Description, 100 + data.buffAmount);
        }

    }

    //Opens Blessing Stat Popup
    public void OnClickBlessing()
    {
        ManagerBase<AudioManager>.Instance.PlaySFX(AudioDefination.MINI_POPUP);
        m_playerSkillDetailUI.OpenBlessingStatPopUp(m_data, m_popUpPoint.position);

    }
}
