/*
 * Draws one orb slot: a locked slot hides only its frame, an empty slot hides both gem and frame,
 * and White, Green and Blue slots take their frame and gem sprites from matching array entries.
 */
using UnityEngine;

public class GemSlotUI : MonoBehaviour
{
    public tk2dSpriteData[] m_frameSpriteDatas;
    public tk2dSpriteData[] m_gemSpritesDatas;

    public tk2dSprite m_frameSprite;
    public tk2dSprite m_gemSprite;
    public tk2dSprite m_baseSprite;

    public void SetSlot(OrbSlot slot)
    {
        if (slot.m_lock) {
            m_frameSprite.gameObject.SetActive(false);
        }
        else if (slot.m_orb == null) {
            m_gemSprite.gameObject.SetActive(false);
            m_frameSprite.gameObject.SetActive(false);
        }
        else if (slot.m_type == SLOT_TYPE.White) {
            // White, Green and Blue read indices 0, 1 and 2 of both arrays, so each array needs at
            // least three entries; any other type leaves the sprites unchanged.
            m_frameSprite.SetSprite(m_frameSpriteDatas[0].SpriteName);
            m_gemSprite.SetSprite(m_gemSpritesDatas[0].SpriteName);
        }
        else if (slot.m_type == SLOT_TYPE.Green) {
            m_frameSprite.SetSprite(m_frameSpriteDatas[1].SpriteName);
            m_gemSprite.SetSprite(m_gemSpritesDatas[1].SpriteName);
        }
        else if (slot.m_type == SLOT_TYPE.Blue) {
            m_frameSprite.SetSprite(m_frameSpriteDatas[2].SpriteName);
            m_gemSprite.SetSprite(m_gemSpritesDatas[2].SpriteName);
        }
    }
}
