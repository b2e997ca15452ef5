/*
 * Builds the localized countdown text for a dress sale ending at m_endTime, measured against the
 * server's UTC clock. It shows an expired message, an hours:minutes:seconds clock or a day count.
 */
using System;
using UnityEngine;

public class SeasonDress {
	public int m_dressId;
	public int m_saleId;
	public DateTime m_endTime;

	public SeasonDress (	) {
		
	}

	public string TimeLeftTxtFormat
	{
	 	get{
	 		TimeSpan diffDate = m_endTime - MonoSingleton<TimeManager>.Instance.ServerUtcTime;
	 		if ( diffDate.TotalSeconds <= 0 )
	 		{
	 			return Language.Get("ui_text_lastchance", "Game");
	 		}

	 		// Under one day, the Days part is zero, so Hours, Minutes and Seconds give the whole
	 		// span. For example, 5h 3m 9s left shows "05:03:09".
	 		if ( diffDate.TotalDays < 1 )
	 		{
	 			return string.Format("{0}: {1}:{2}:{3}", Language.Get("ui_text_timeleft", "Game"), diffDate.Hours.ToString("00"),
	 							diffDate.Minutes.ToString("00"), diffDate.Seconds.ToString("00") );
	 		}
	 		else
	 		{
	 			// Days is whole days only, so 1 day 20 hours left shows 1.
	 			string _text = string.Format(Language.Get("ui_textformat_days", "Game"), diffDate.Days);
	 			return string.Format("{0}: {1}", Language.Get("ui_text_timeleft", "Game"), _text);
	 		}
	 	}
	}
}
