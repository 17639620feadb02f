/*
 * Sets animation state 10 on the unit on the first Update, because m_fTime starts at 0. After that
 * it sets it again every 5 seconds while the skill lives.
 */
using UnityEngine;

public class CMonsterSkillMotionStopOn : CMonsterSkill
{
	float m_fTime	= 0.0f;

	//====================================================================
	//	초기화
	//====================================================================
	public CMonsterSkillMotionStopOn()
	{
	}

	//====================================================================
	//	시작
	//====================================================================
	public override void Start()
	{
	}

	//====================================================================
	//	갱신
	//====================================================================
	public override void Update()
	{
		if( m_fTime < UnityEngine.Time.time )
		{
			m_fTime	= UnityEngine.Time.time + 5.0f;
			m_pUnit.SetAnimState(10, true);
		}

	}

}
