/*
 * Keeps an icon just left of a tk2d text, using the text's estimated width and its anchor, so the
 * icon follows the text as it changes length. Aligning can be skipped through the last SetText
 * flag.
 */
using UnityEngine;

public class IconText : MonoBehaviour
{
    public Transform icon;
    public tk2dTextMesh text;

    // Distance from the text's left edge to the icon's centre
    public float m_iconOffset = 0.2f;

    public void SetText(string txt, bool tApplyUnit = true, bool displayAone = true)
    {
        text.SetText(txt, tApplyUnit);

        if (displayAone)
        {
            AlignIcon();
        }
    }

    public void ShowIcon()
    {
        icon.gameObject.SetActive(true);
    }

    public void HideIcon()
    {
        icon.gameObject.SetActive(false);
    }

    /// <summary>
    /// Finds the text's left edge from its local x. Left anchors leave it as is, centred anchors
    /// subtract half the scaled width, and right anchors subtract the full width. Example: centred
    /// text 2 wide at x 1 has its left edge at 0, so the icon goes to -0.2.
    /// </summary>
    void AlignIcon()
    {
        float width = text.GetEstimatedMeshBoundsForString(text.text).size.x * text.transform.localScale.x;
        float left = text.transform.localPosition.x;

        switch (text.anchor)
        {
            case TextAnchor.UpperCenter:
            case TextAnchor.MiddleCenter:
            case TextAnchor.LowerCenter:
                left -= width * 0.5f;
                break;
            case TextAnchor.UpperRight:
            case TextAnchor.MiddleRight:
            case TextAnchor.LowerRight:
                left -= width;
                break;
        }

        icon.SetLocalPositionX(left - m_iconOffset);
    }
}
