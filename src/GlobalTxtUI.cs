/*
 * Small wrapper that shows or hides a text object and sets its string.
 */
using UnityEngine;

public class GlobalTxtUI : MonoBehaviour
{
    public tk2dTextMesh m_valueTxt;

    public void Enable(bool flag)
    {
        gameObject.SetActive(flag);
    }

    public void SetText(string text)
    {
        m_valueTxt.text = text;
    }
}
