/*
 * A monster skill that counts down hits. The count is taken from the skill's fTime at Start. Each
 * MinusCount call takes one off, and the skill destroys itself when the count reaches zero.
 * GetCount and GetMaxCount return the remaining and starting values, and NoneHPBar reports whether
 * strValue parses to 1.
 */
using UnityEngine;

public class CMonsterSkillAllAttackCount : CMonsterSkill
{
	int m_iCount;				// 카운트
	int m_iMaxCount;			// 최대 카운트

	//====================================================================
	//	초기화
	//====================================================================
	public CMonsterSkillAllAttackCount()
	{
	}

	//====================================================================
	//	시작
	//====================================================================
	public override void Start()
	{
		// fTime is truncated to int, so 3.7 gives 3. Both fields start equal.
		m_iMaxCount	= m_iCount = (int)m_sMonsterSkill.fTime;
	}

	//====================================================================
	//	갱신
	//====================================================================
	public override void Update()
	{
	}


	//====================================================================
	//	횟수를 하나 감소
	//====================================================================
	public void MinusCount()
	{
		m_iCount--;
		// Destruction happens only on exactly zero. A count that starts at zero or below just
		// keeps going negative.
		if( m_iCount == 0 )
		{
			OnDestroy();
		}
	}

	//====================================================================
	//	카운트 알람
	//====================================================================
	public int GetCount()
	{
		return m_iCount;
	}

	//====================================================================
	//	카운트 최대량
	//====================================================================
	public int GetMaxCount()
	{
		return m_iMaxCount;
	}

	//	UI 사용하지 않음.
	public bool NoneHPBar()
	{
		if( string.IsNullOrEmpty(m_sMonsterSkill.strValue) == false )
		{
			// int.Parse throws if strValue is non-empty but not an integer.
			if( int.Parse(m_sMonsterSkill.strValue) == 1 ) return true;
		}
		return false;
	}
}
