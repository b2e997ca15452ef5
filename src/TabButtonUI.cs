/*
 * Tab button whose Init converts its sliced sprite's pixel size into world units. It then centers
 * the icon horizontally on the sprite and sizes and places the collider to match. An optional
 * reminder badge starts hidden and can be shown or hidden later.
 */
using UnityEngine;



public class TabButtonUI : ButtonBase
{
	public MENU_TYPE m_type;

	public tk2dSlicedSprite m_tabBtnSprite;
	public tk2dSprite m_iconSprite;
	
	public GameObject m_dim;

	public ReminderUIScript m_reminder;

	public override void Init()
	{
		base.Init();

		var pixelPerMeter = MainCameraSystem.PixelPerMeter;
		// Pixel dimensions become world units, e.g. a 200-pixel-wide sprite at 100 pixels per
		// meter is 2 units wide.
		var btnSpriteWidth = m_tabBtnSprite.dimensions.x / pixelPerMeter;
		var btnSpriteHeight = m_tabBtnSprite.dimensions.y / pixelPerMeter;
		
		//이 버튼은 오른쪽에서 자라나기 때문에 부모 기준 0 이라는게 0~width 의 좌표값을 의미한다.

		Vector3 currPos = m_iconSprite.transform.position;
		// Because the sprite spans 0 to width from its own position, its middle is at half the
		// width.
		currPos.x = m_tabBtnSprite.transform.position.x + (btnSpriteWidth * 0.5f);
		m_iconSprite.transform.position = currPos;

		//버튼 콜라이더 활성화 및 localPosition 설정
		SetBoxColliderCenter(btnSpriteWidth * 0.5f, -0.1f);
		SetBoxColliderSize( btnSpriteWidth, btnSpriteHeight );

		// The reminder is optional, so each use checks for null.
		if(m_reminder != null)
		{
			m_reminder.DeactivateReminder();
		}
	}

	public void SetTabActive(bool flag)
	{
		if(flag)
		{
			m_dim.SetActive(false);
		}
		else
		{
			m_dim.SetActive(true);
		}
	}

	public void ShowReminder()
	{
		if(m_reminder == null)
			return;

		m_reminder.ActivateReminder();
	}
	
	public void HideReminder()
	{
		if(m_reminder == null)
			return;

		m_reminder.DeactivateReminder();
	}
}
