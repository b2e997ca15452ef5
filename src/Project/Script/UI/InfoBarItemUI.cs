/*
 * One info bar row with an icon and a text line. Without a timer it shows the fixed text with a
 * small icon and removes itself through the owning InfoBarUI after 2.5 seconds. With a
 * TimerCooldown it shows a larger icon, and the text follows the timer until the timer's
 * completion callback despawns it. Init must give the owner before SetDisplay runs.
 */
using UnityEngine;
using System.Collections;

public class InfoBarItemUI : MonoBehaviour 
{
	public tk2dSprite m_iconSprite = null;
	public tk2dTextMesh m_infoTxt = null;

	private TimerCooldown m_timerCooldown = null;
	private InfoBarUI m_infoBarUI = null;

	public void Init(InfoBarUI barUI)
	{
		m_infoBarUI = barUI;
	}

	public void SetDisplay(string text, tk2dSpriteData iconSpriteData, TimerCooldown timer)
	{
		m_iconSprite.SetSprite(iconSpriteData);

		if(timer == null)
		{
			m_iconSprite.SetScaleX(0.2f);
			m_iconSprite.SetScaleY(0.2f);

			m_infoTxt.text = text;

			StartCoroutine(TurnOffPanelRoutine());
		}

		else
		{
			m_iconSprite.SetScaleX(0.32f);
			m_iconSprite.SetScaleY(0.32f);

			SetTimer(timer);
		}
	}

	private void SetTimer(TimerCooldown timer)
	{
		m_timerCooldown = timer;
		// Both callbacks stay registered until completion or ForceClose removes them.
		m_timerCooldown.SetUpdateSecondCallback(new Callback(UpdateTimerText));
		m_timerCooldown.SetUpdateCompleteCallback(new Callback(OnEndDuration));
		// Fills the text at once so the row is not blank before the first per-second tick.
		UpdateTimerText();
	}

	private IEnumerator TurnOffPanelRoutine()
	{
		yield return new WaitForSeconds(2.5f);
		m_infoBarUI.Despawn(this);
	}

	private void UpdateTimerText()
	{
		m_infoTxt.text = m_timerCooldown.DisplayMinuteType();
	}

	private void OnEndDuration()
	{
		if(m_timerCooldown != null)
		{
			m_timerCooldown.RemoveUpdateSecondCallback(new Callback(UpdateTimerText));
	        m_timerCooldown.RemoveUpdateCompleteCallback(new Callback(OnEndDuration));
		}

		// Despawn removes this row from the owner's list, destroys it and rearranges the rows that
		// remain.
		m_infoBarUI.Despawn(this);
	}

	/// <summary>
	/// Destroys the row without calling Despawn, so the owner's list is left unchanged here.
	/// InfoBarUI.ForceClose clears that list itself. Destroying the object also ends any pending
	/// TurnOffPanelRoutine.
	/// </summary>
	public void ForceClose()
	{
		if(m_timerCooldown != null)
		{
			m_timerCooldown.RemoveUpdateSecondCallback(new Callback(UpdateTimerText));
        	m_timerCooldown.RemoveUpdateCompleteCallback(new Callback(OnEndDuration));
		}

		GameObject.Destroy(gameObject);
	}
}
