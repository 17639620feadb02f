/*
 * A monster skill that tracks a remaining number of hits. The number is taken from fTime when
 * Start runs. Callers lower it with MinusCount, and the skill destroys itself when it reaches
 * zero. GetCount and GetMaxCount give the current and starting values, and NoneHPBar is true only
 * when strValue parses to 1.
 */
using UnityEngine;

public class CMonsterSkillNormalAttackCount : CMonsterSkill
{
	int m_iCount;				// 카운트
	int m_iMaxCount;			// 최대 카운트

	//====================================================================
	//	초기화
	//====================================================================
	public CMonsterSkillNormalAttackCount()
	{
	}

	//====================================================================
	//	시작
	//====================================================================
	public override void Start()
	{
		// fTime is cast to int, dropping any fraction: 2.9 becomes 2.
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
		// Only an exact zero ends the skill. Starting from zero or below, the count just goes
		// negative.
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
			// A non-numeric strValue makes int.Parse throw.
			if( int.Parse(m_sMonsterSkill.strValue) == 1 ) return true;
		}
		return false;
	}
}
