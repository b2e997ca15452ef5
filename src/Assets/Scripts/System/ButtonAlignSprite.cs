/*
 * Positions a sprite against its parent's position based on a chosen alignment. DoAlign runs in
 * Awake and can be called again. It first places the sprite on the parent's position, then shifts
 * it by half its bounds in x and/or y, so the chosen edge or corner ends up at that point.
 */
using UnityEngine;

public class ButtonAlignSprite : MonoBehaviour
{
    public enum ALIGNMENT
    {
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
    }

    public tk2dSprite m_targetSprite;
    public ALIGNMENT m_alignment;

    private void Awake()
    {
        this.DoAlign();
    }

    public void DoAlign()
    {
        // Resetting to the parent's position first makes each call start from the same point, so
        // repeated calls don't add up their offsets.
        this.m_targetSprite.transform.position = base.transform.parent.position;
        // Extents are half the bounds size; a sprite 2 wide and 1 tall has extents (1, 0.5).
        Bounds bounds = this.m_targetSprite.GetBounds();
        Vector3 position = this.m_targetSprite.transform.position;
        // With extents (1, 0.5), TopLeft moves the sprite +1 in x and -0.5 in y, pushing it right
        // and down from the parent point. Left cases add x, right cases subtract x, top cases
        // subtract y and bottom cases add y. MiddleCenter has no branch, so the sprite stays
        // centred on the parent point.
        if (this.m_alignment == ALIGNMENT.TopLeft)
        {
            position.x = this.m_targetSprite.transform.position.x + bounds.extents.x;
            position.y = this.m_targetSprite.transform.position.y - bounds.extents.y;
        }
        else if (this.m_alignment == ALIGNMENT.TopCenter)
        {
            position.y = this.m_targetSprite.transform.position.y - bounds.extents.y;
        }
        else if (this.m_alignment == ALIGNMENT.TopRight)
        {
            position.x = this.m_targetSprite.transform.position.x - bounds.extents.x;
            position.y = this.m_targetSprite.transform.position.y - bounds.extents.y;
        }
        else if (this.m_alignment == ALIGNMENT.MiddleLeft)
        {
            position.x = this.m_targetSprite.transform.position.x + bounds.extents.x;
        }
        else if (this.m_alignment == ALIGNMENT.MiddleRight)
        {
            position.x = this.m_targetSprite.transform.position.x - bounds.extents.x;
        }
        else if (this.m_alignment == ALIGNMENT.BottomLeft)
        {
            position.x = this.m_targetSprite.transform.position.x + bounds.extents.x;
            position.y = this.m_targetSprite.transform.position.y + bounds.extents.y;
        }
        else if (this.m_alignment == ALIGNMENT.BottomCenter)
        {
            position.y = this.m_targetSprite.transform.position.y + bounds.extents.y;
        }
        else if (this.m_alignment == ALIGNMENT.BottomRight)
        {
            position.x = this.m_targetSprite.transform.position.x - bounds.extents.x;
            position.y = this.m_targetSprite.transform.position.y + bounds.extents.y;
        }
        this.m_targetSprite.transform.position = position;
    }
}
