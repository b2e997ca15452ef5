/*
 * One row of the affection-sender list; setting a name also shows the row.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuildAffectionSenderItemUI : MonoBehaviour
{
    public Text m_nameTxt;

    public void SetName(string name)
    {
        SetActive(true);
        m_nameTxt.text = name;
    }

    public void SetActive(bool flag)
    {
        gameObject.SetActive(flag);
    }
}
