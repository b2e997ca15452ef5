using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;


public class TimerCooldown
{
	public enum DISPLAY_TYPE
	{
		Second,
		Minute,
		Hour,
	}

	/// <summary>
	/// UTC when server time is used, otherwise local time.
	/// </summary>
	public DateTime m_completeDateTime;

	private double m_duration;
	private float m_timer;
	private Callback m_onUpdateSecond;
	private Callback m_onUpdateComplete;

	private bool m_recalculateOnResume;
	private bool m_isPaused;
	private bool m_countDownStarted;

	private bool m_isUseServerTime;

	private UnityEngine.Coroutine m_timerRoutine;

	private StringBuilder m_strBuilder = new StringBuilder();

	public TimerCooldown(bool isUseServerTime = false, bool recalculateOnResume = true)
	{
		m_isUseServerTime = isUseServerTime;

		m_recalculateOnResume = recalculateOnResume;

		if (m_isUseServerTime)
		{
			// Cached Server time may be outdated
			// Therefore make sure recalculate on re-synced Server Time			
			TimeManager.Instance.OnServerTimeSynced += OnServerTimeSynced;
		}

		if (m_recalculateOnResume)
		{
			// recalculate when app resume, if needed
			TimeManager.Instance.OnApplicationResume += OnApplicationResume;
		}
	}


	public bool IsPaused
	{
		get { return m_isPaused; }
	}

	public bool CountDownStarted
	{
		get { return m_countDownStarted; }
	}

	public bool IsUseServerTime
	{
		get { return m_isUseServerTime; }
	}

	public bool RecalculateOnResume
	{
		get { return m_recalculateOnResume; }
		set { m_recalculateOnResume = value; }
	}

	public bool IsMoreThanOneDay
	{
		// 86400 seconds is one day.
		get { return m_duration > 86400d; }
	}

	// Load timer from saved time
	public void LoadOutTime(DateTime dateTime)
	{
		// Calculate duration using saved time minus current time
		m_completeDateTime = dateTime;
		TimeSpan timeSpan;

		if (m_isUseServerTime)
		{
			// use Server Time
			timeSpan = m_completeDateTime - TimeManager.Instance.ServerUtcTime;
		}
		else
		{
			// use System Time- using local time since datetime is converted to local when writing/reading from file
			timeSpan = m_completeDateTime - DateTime.Now;
		}

		// Whole seconds only; a saved time already in the past loads as zero, i.e. complete. E.g.
		// 90.4 s left gives 90.
		m_duration = Math.Round(timeSpan.TotalSeconds);
		if (m_duration < 0)
			m_duration = 0;
	}

	// Set timer by specifying total seconds from current time
	public void SetOutTime(double addSeconds)
	{
		m_completeDateTime = new DateTime();

		if (m_isUseServerTime)
		{
			// use Server Time
			m_completeDateTime = TimeManager.Instance.ServerUtcTime;
		}
		else
		{
			// use System Time- using local time since datetime is converted to local when writing/reading from file
			m_completeDateTime = DateTime.Now;
		}

		// A negative value puts the completion time in the past, and the duration is then clamped
		// to zero.
		m_completeDateTime = m_completeDateTime.AddSeconds(addSeconds);
		m_duration = Math.Round(addSeconds);

		if (m_duration < 0)
			m_duration = 0;
	}

	// Recalculate using current time and outtime
	public void RecalculateTime()
	{
		// Before the countdown runs, the loaded or set duration is kept as is.
		if (!m_countDownStarted)
			return;

		TimeSpan timeSpan;

		if (m_isUseServerTime)
		{
			// use Server Time
			timeSpan = m_completeDateTime - TimeManager.Instance.ServerUtcTime;
		}
		else
		{
			// use System Time- using local time since datetime is converted to local when writing/reading from file
			timeSpan = m_completeDateTime - DateTime.Now;
		}

		m_duration = Math.Round(timeSpan.TotalSeconds);
		if (m_duration < 0)
			m_duration = 0;
	}

	public void Start()
	{
		if (!m_countDownStarted)
		{
			m_timerRoutine = GameSystem.RunStaticClassCoroutine(TimeUpdate());
		}
		else
		{
			UnityEngine.Debug.LogWarning("Countdown started already!!");
		}
	}

	public void Start(double durationLimit)
	{
		if (!m_countDownStarted)
		{
			if (m_duration > durationLimit)
			{
				// Moves the completion time earlier by the excess so later recalculation agrees
				// with the capped duration; e.g. 7200 s left with a 3600 s limit moves the
				// completion time back 3600 s.
				m_completeDateTime = m_completeDateTime.AddSeconds(durationLimit - m_duration);
				m_duration = durationLimit;
			}

			m_timerRoutine = GameSystem.RunStaticClassCoroutine(TimeUpdate());
		}
		else
		{
			UnityEngine.Debug.LogWarning("Countdown started already!!");
		}
	}

	public void Stop()
	{
		m_countDownStarted = false;
		if (UnityEngine.Object.ReferenceEquals(m_timerRoutine, null) == false)
		{
			GameSystem.StopStaticCoroutine(m_timerRoutine);
			m_timerRoutine = null;
		}
	}

	public void Pause()
	{
		m_isPaused = true;
	}

	public void Resume()
	{
		m_isPaused = false;
	}

	public void Reset()
	{
		Stop();
		m_duration = 0;
		m_timer = 0;
		m_isPaused = false;
	}

	public void Refresh(double newDuration)
	{
		// Start refuses while a countdown is running, so Reset must stop it first.
		Reset();
		SetOutTime(newDuration);
		Start();
	}

	public void ForceComplete()
	{
		// Reset runs before the callback, so the callback sees a stopped, zeroed timer and may
		// restart it.
		Reset();
		if (m_onUpdateComplete != null)
			m_onUpdateComplete();
	}

	public bool IsComplete()
	{
		return m_duration <= 0;
	}

	public double GetDuration()
	{
		return m_duration;
	}

	public void DecreaseDuration(float amount)
	{
		if (m_countDownStarted)
		{
			// Shifting the completion time, not the duration, makes the reduction survive later
			// recalculations from the clock. Does nothing unless the countdown is running.
			m_completeDateTime = m_completeDateTime.AddSeconds(-amount);
			RecalculateTime();
		}
	}

	public void SetUpdateSecondCallback(Callback callback)
	{
		// Callbacks accumulate; adding the same one twice makes it fire twice.
		m_onUpdateSecond += callback;
	}

	public void RemoveUpdateSecondCallback(Callback callback)
	{
		m_onUpdateSecond -= callback;
	}

	public void SetUpdateCompleteCallback(Callback callback)
	{
		m_onUpdateComplete += callback;
	}

	public void RemoveUpdateCompleteCallback(Callback callback)
	{
		m_onUpdateComplete -= callback;
	}

	public string DisplaySecondType()
	{
		// display normal type, using all seconds	
		return ((int)m_duration).ToString();
	}

	public string DisplayMinuteType()
	{
		// display normal type, does not include hour
		int minutes = (int)(m_duration / 60);
		// 125 s gives "02:05"; minutes are not capped, so 3725 s gives "62:05".
		int seconds = (int)(m_duration - minutes * 60);

		m_strBuilder.Length = 0;

		if (minutes < 10)
		{
			m_strBuilder.Append("0" + minutes);
		}
		else
			m_strBuilder.Append(minutes);

		m_strBuilder.Append(":");

		if (seconds < 10)
		{
			m_strBuilder.Append("0" + seconds);
		}
		else
			m_strBuilder.Append(seconds);

		return m_strBuilder.ToString();
	}

	public string DisplayHourType()
	{
		// display time type
		int hours = (int)(m_duration / 3600);
		// 3725 s gives 1 h, 2 min, 5 s, shown as "01:02:05".
		int minutes = (int)((m_duration - hours * 3600) / 60);
		int seconds = (int)(m_duration - hours * 3600 - minutes * 60);

		m_strBuilder.Length = 0;

		if (hours < 10)
		{
			m_strBuilder.Append("0" + hours);
		}
		else
			m_strBuilder.Append(hours);

		m_strBuilder.Append(":");

		if (minutes < 10)
		{
			m_strBuilder.Append("0" + minutes);
		}
		else
			m_strBuilder.Append(minutes);

		m_strBuilder.Append(":");

		if (seconds < 10)
		{
			m_strBuilder.Append("0" + seconds);
		}
		else
			m_strBuilder.Append(seconds);

		return m_strBuilder.ToString();
	}

	public string DisplayDayType()
	{
		// display timer with days, HH:mm:ss format if less than 1 day
		int days = (int)(m_duration / 86400d);

		m_strBuilder.Length = 0;

		// From one full day upward, only the day count is shown, through the localized format.
		if (days > 0)
		{
			m_strBuilder.Append(string.Format(Language.Get("ui_textformat_days", "Game"), days));
		}
		else
		{
			int hours = (int)(m_duration / 3600);
			int minutes = (int)((m_duration - hours * 3600) / 60);
			int seconds = (int)(m_duration - hours * 3600 - minutes * 60);

			if (hours < 10)
			{
				m_strBuilder.Append("0" + hours);
			}
			else
				m_strBuilder.Append(hours);

			m_strBuilder.Append(":");

			if (minutes < 10)
			{
				m_strBuilder.Append("0" + minutes);
			}
			else
				m_strBuilder.Append(minutes);

			m_strBuilder.Append(":");

			if (seconds < 10)
			{
				m_strBuilder.Append("0" + seconds);
			}
			else
				m_strBuilder.Append(seconds);
		}

		return m_strBuilder.ToString();
	}

	private IEnumerator TimeUpdate()
	{
		// Set inside the routine, not in Start, and checked every frame, so Stop clearing it ends
		// the loop on its next step.
		m_countDownStarted = true;

		while (true)
		{
			if (!m_countDownStarted)
				break;

			if (!m_isPaused)
			{
				// subtract from duration
				m_duration -= UnityEngine.Time.deltaTime;
				m_timer += UnityEngine.Time.deltaTime;

				if (m_timer > 1f)
				{
					if (m_onUpdateSecond != null)
						m_onUpdateSecond();

					// Reset to zero instead of subtracting one, so the fraction beyond a second is
					// dropped and the callback fires slightly less than once per second.
					m_timer = 0;
				}

				if (m_duration < 0)
				{
					m_countDownStarted = false;
					if (m_onUpdateComplete != null)
					{
						m_duration = 0;
						m_onUpdateComplete();
					}
					break;
				}
			}

			yield return null;
		}
	}

	void OnApplicationResume()
	{
		if (m_recalculateOnResume)
		{
			RecalculateTime();
		}
	}

	void OnServerTimeSynced()
	{
		// Cached Server time may be outdated
		// Therefore when new Server time is available make sure to recalculate timer
		// for more accurate timer updates
		if (m_isUseServerTime)
		{
			RecalculateTime();
		}
	}
}
