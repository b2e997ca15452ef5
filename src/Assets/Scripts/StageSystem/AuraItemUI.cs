/*
 * One aura slot in the popup: it switches between the stat rows and a maxed state, fills the two
 * stat rows, and scales itself in with an overshoot.
 */
using UnityEngine;
using DG.Tweening;
public class AuraItemUI : MonoBehaviour
{
    public ButtonBase m_buttonBase;
    public GameObject m_statGroup;
    public GameObject m_maxGroup;

    public tk2dSprite m_auraIcon;

    public tk2dSprite m_statIcon1;

    public tk2dTextMesh m_statNameTxt1;

    public tk2dTextMesh m_statValueTxt1;

    public tk2dSprite m_statIcon2;

    public tk2dTextMesh m_statNameTxt2;

    public tk2dTextMesh m_statValueTxt2;

    private Stat m_statInfo2;

    public void Init()
    {
        m_buttonBase.Init();
    }

    public void SetAsMax(bool flag)
    {
        m_statGroup.SetActive(!flag);
        m_maxGroup.SetActive(flag);
    }

    public void SetStat1(PlayerSkillData playerSkillData, CREATURE_TYPE type)
    {
        m_statIcon1.SetSprite(Stat.GetIconType(playerSkillData.m_bonusStat.type));
        m_statNameTxt1.text = Stat.GetShortDescriptionFormat(playerSkillData.m_bonusStat.type);
        m_statValueTxt1.text = playerSkillData.m_bonusStat.GetAmountString();
    }

    public void SetStat2(int id, int tierLvl)
    {
        // The random skill id selects the data that supplies the aura icon and the second stat.
        var data = CreatureSettings.Instance.GetPlayerRandomSkillData(id);
        if (data != null)
        {
            // tierLvl is 1-based, so tier 1 reads m_tierValues[0].
            m_statInfo2 = new Stat(data.m_bonusStatType, data.m_tierValues[tierLvl - 1]); // tier value start at 0
        }
        m_auraIcon.SetSprite(data.m_icon.SpriteName);
        m_statIcon2.SetSprite(Stat.GetIconType(data.m_bonusStatType));
        m_statNameTxt2.text = Stat.GetShortDescriptionFormat(data.m_bonusStatType);
        m_statValueTxt2.text = m_statInfo2.GetAmountString();
    }


    public void AnimateDisplay()
    {
        // Grows from the zero scale that AuraDetailUI sets, over 0.5 s with OutBack overshoot.
        transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
    }
}
