/// <summary>
/// Shop button that swaps its background between enabled and disabled sprites. The one-argument
/// EnableButton always leaves the collider enabled, so a disabled-looking button still takes
/// clicks. The two-argument form ties the collider to the flag when affectCollider is true. SetText
/// shows the icon sprite unless told otherwise.
/// </summary>
public class ShopButton : ButtonBase 
{
	public tk2dSpriteData m_enableSprite;
	public tk2dSpriteData m_disableSprite;
	public IconText m_iconText;
	public tk2dBaseSprite m_iconSprite;
	public tk2dBaseSprite m_bgSprite;

	public void EnableButton( bool flag )
	{
		m_boxCollider.enabled = true;

		if( flag == true )
		{
			m_bgSprite.SetSprite( m_enableSprite.SpriteName );
		}
		else
		{
			m_bgSprite.SetSprite( m_disableSprite.SpriteName );
		}
	}

	public void EnableButton( bool flag, bool affectCollider )
	{
		if( affectCollider == true )
		{
			m_boxCollider.enabled = flag;
		}

		if( flag == true )
		{
			m_bgSprite.SetSprite( m_enableSprite.SpriteName );
		}
		else
		{
			m_bgSprite.SetSprite( m_disableSprite.SpriteName );
		}
	}

	public void SetText( string text, bool icon = true )
	{
		m_iconText.SetText( text );

		if( icon )
		{
			m_iconSprite.gameObject.SetActive( true );
		}
		else
		{
			m_iconSprite.gameObject.SetActive( false );
		}
	}
}
