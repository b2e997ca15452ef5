/*
 * Shows one row of the member ranking: a name and a total damage, with a separate background
 * colour for the user's own row. ClearInfo empties the row and restores the non-user colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class MemberRankingItemUI : MonoBehaviour
{
    public tk2dSlicedSprite m_bgSprite;
    public UnityEngine.UI.Text m_nameTxt;
    public tk2dTextMesh m_totalDmgTxt;
    public GameObject m_dmgLblGO;

    public void Init(string name, int totalDamage, bool isUser = false)
    {
        m_nameTxt.text = name;
        m_totalDmgTxt.text = totalDamage.ToString();
        m_dmgLblGO.SetActive(true);

        if (isUser)
        {
            m_bgSprite.SetColor(58, 102, 137);
        }
        else
        {
            m_bgSprite.SetColor(41, 79, 87);
        }
    }

    public void ClearInfo()
    {
        m_nameTxt.text = string.Empty;
        m_totalDmgTxt.text = string.Empty;
        m_dmgLblGO.SetActive(false);
        m_bgSprite.SetColor(41, 79, 87);
    }
}
