/*
 * Shop entry button. A click opens the shop UI, the reminder badge lights when ChestManager or
 * DailyGemManager has something ready to claim, and EnableButton toggles only the collider.
 * ShowWithGlow sets a flag that the next SetActive(true) reads.
 */
using System.Collections;
using UnityEngine;

public class ShopButtonUI : ButtonBase 
{
	public ReminderUIScript m_reminder;
	public tk2dSprite m_buttonSprite;
	public ParticleSystem m_glowParticle;

	bool m_showWithGlow = false;

	public override void Init()
	{
		base.Init();

		m_reminder.gameObject.SetActive( false );
	}

	public void EnableButton( bool flag )
	{
		m_boxCollider.enabled = flag;
	}

	public void CheckReminder()
	{
		bool active = false;

		if( ManagerBase<ChestManager>.Instance.IsReadyToClaim() )
		{
			active = true;
		}

		if( ManagerBase<DailyGemManager>.Instance.IsReadyToClaim() )
		{
			active = true;	
		}

		if( active == true )
		{
			m_reminder.ActivateReminder();
		}
		else
		{
			m_reminder.DeactivateReminder();
		}
	}

	public void SetActive( bool flag )
	{
		gameObject.SetActive( flag );

		if( flag == true )
		{
			if( m_showWithGlow == true )
			{
				m_buttonSprite.gameObject.SetActive( false );

				StartCoroutine( PlayGlowParticle() );
			}
			else
			{
				m_buttonSprite.gameObject.SetActive( true );
			}
		}
	}

	public void ShowWithGlow( bool flag )
	{
		m_showWithGlow = flag;
	}

	public void OnClick()
	{
		ManagerBase<StageManagerUI>.Instance.DisplayShopUI();
	}

	/// <summary>
	/// After Play, checks isEmitting once per frame and reveals the button sprite only when the
	/// particle system stops emitting, so the glow plays over a hidden button.
	/// </summary>
	IEnumerator PlayGlowParticle()
	{
		m_glowParticle.Play();

		while( true )
		{
			if( !m_glowParticle.isEmitting )
			{
				break;
			}

			yield return null;
		}

		m_buttonSprite.gameObject.SetActive( true );
	}
}
