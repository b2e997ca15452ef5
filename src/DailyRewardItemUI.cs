/*
 * Shows a reward's icon, set either from sprite data or by sprite name, with its count written as
 * x and the number, such as x5.
 */
using UnityEngine;

public class DailyRewardItemUI : MonoBehaviour
{
    public tk2dSprite m_spriteIcon;
    public tk2dTextMesh m_countTxt;

    public void SetData(tk2dSpriteData spriteData, int count)
    {
        m_spriteIcon.SetSprite(spriteData);
        m_countTxt.text = "x" + count;
    }

    public void SetData(string spriteName, int count)
    {
        m_spriteIcon.SetSprite(spriteName);
        m_countTxt.text = "x" + count;
    }
}
