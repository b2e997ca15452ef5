/*
 * Button that swaps its background between the sprite names in its enabled and disabled sprite
 * data, and carries two icon text slots.
 */
using UnityEngine;

public class ComboButton : ButtonBase 
{
	public tk2dSpriteData m_enableSprite;
	public tk2dSpriteData m_disableSprite;

	public tk2dBaseSprite m_bgSprite;
    public IconText m_iconText1;
    public IconText m_iconText2;

	/// <summary>
	/// This overload always turns the collider on, so a button drawn as disabled still receives
	/// clicks.
	/// </summary>
	public void EnableButton(bool flag)
	{
		m_boxCollider.enabled = true;

		if (flag)
		{
			m_bgSprite.SetSprite(m_enableSprite.SpriteName);
		}
		else
		{
			m_bgSprite.SetSprite(m_disableSprite.SpriteName);
		}
	}

	/// <summary>
	/// The collider follows flag only when affectCollider is true; otherwise it keeps its current
	/// state.
	/// </summary>
	public void EnableButton(bool flag, bool affectCollider)
	{
		if(affectCollider)
		{
			m_boxCollider.enabled = flag;
		}

		if (flag)
		{
			m_bgSprite.SetSprite(m_enableSprite.SpriteName);
		}
		else
		{
			m_bgSprite.SetSprite(m_disableSprite.SpriteName);
		}
	}

    public void SetText1(string text)
    {
        m_iconText1.SetText(text, true, false);
    }

    public void SetText2(string text)
    {
        m_iconText2.SetText(text, true, false);
    }
}
