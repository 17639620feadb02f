/*
 * Measures whole seconds elapsed since the first ProcessTime call and formats the current local
 * time as a bracketed log prefix.
 */
using System;
using UnityEngine;

public class CClock
{
	private long m_lTime;
	private long m_lStartTick;
	public CClock()
	{
		return;
	}
	private void Start()
	{
		return;
	}
	public void Update()
	{
		return;
	}

	public	long ProcessTime()
	{
		// The first call records the start tick, so it returns 0.
		if (m_lStartTick == 0)
		{
			m_lStartTick = DateTime.Now.Ticks;  // 시작한 시간을 기억해둡니다.
		}

		long lTime = DateTime.Now.Ticks - m_lStartTick;
		// Yields whole seconds: 25,000,000 ticks gives 2.
		return (lTime / TimeSpan.TicksPerSecond) + (long)((lTime % TimeSpan.TicksPerSecond) * 0.0000001);  // 경과시간 계산
	}

	public string GetTimeString()
	{
		DateTime sTime = System.DateTime.Now;

		string sHour = sTime.Hour.ToString();
		string sMinute = sTime.Minute.ToString();
		string sSecond = sTime.Second.ToString();

		// Pads single digits, so 9:05:07 becomes "[09:05:07] ".
		if(sHour.Length == 1)
		{
			sHour = '0' + sHour;
		}
		if(sMinute.Length == 1)
		{
			sMinute = '0' + sMinute;
		}
		if(sSecond.Length == 1)
		{
			sSecond = '0' + sSecond;
		}

		return "[" + sHour + ":" + sMinute + ":" + sSecond +"] ";
	}
}
