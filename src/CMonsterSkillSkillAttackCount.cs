/*
 * A monster skill that counts skill hits down from fTime, read at Start. Each MinusCount call
 * removes one, and the skill destroys itself on reaching zero. GetCount and GetMaxCount report the
 * remaining and original amounts, and NoneHPBar returns true only when strValue is present and
 * parses to 1.
 */
using UnityEngine;

public class CMonsterSkillSkillAttackCount : CMonsterSkill
{
	int m_iCount;				// 카운트
	int m_iMaxCount;			// 최대 카운트

	//====================================================================
	//	초기화
	//====================================================================
	public CMonsterSkillSkillAttackCount()
	{
	}

	//====================================================================
	//	시작
	//====================================================================
	public override void Start()
	{
		// The cast truncates: fTime 4.5 gives a count of 4. The maximum keeps that starting value.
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
		// The skill ends only when the count hits zero exactly. A start at zero or below never
		// hits it.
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
			// int.Parse throws on a non-empty strValue that is not an integer.
			if( int.Parse(m_sMonsterSkill.strValue) == 1 ) return true;
		}
		return false;
	}
}
