using UnityEngine;

/// <summary>
/// Lets an owner work only once per period: IsNowUpdateTime is true at most once per
/// iUpdatePeriod seconds of game time (every call when the period is 0).
/// </summary>
public class CPeriodUpdate
{
	float m_fUpdatePeriod;
	float m_fNextUpdateTime;

	public CPeriodUpdate(float fUpdatePeriod)
	{
		m_fUpdatePeriod = fUpdatePeriod;
	}

	public float iUpdatePeriod
	{
		get { return m_fUpdatePeriod; }
		set { m_fUpdatePeriod = value; m_fNextUpdateTime = 0f; }
	}

	public bool IsNowUpdateTime()
	{
		return IsNowUpdateTime(Time.time);
	}

	public bool IsNowUpdateTime(float fTime)
	{
		if (fTime < m_fNextUpdateTime)
			return false;
		m_fNextUpdateTime = fTime + m_fUpdatePeriod;
		return true;
	}
}
