/*
 * Every fTime seconds, switches the monster between walking and running and then restarts its
 * walk.
 */
using UnityEngine;

public class CMonsterSkillWalkRunChange : CMonsterSkill
{
	private float								m_fDoChangeTime;
	private CMonsterInfo.e_WalkState			m_eWalkState;
	
	#region -----Function-----

	/**
	 * @brief 몬스터 스킬 Start
	 */
	public override void Start()
	{

	}

	/**
	 * @brief 몬스터 스킬 Update
	 */
	public override void Update()
	{
		m_fDoChangeTime += Time.deltaTime;
		if(m_sMonsterSkill.fTime < m_fDoChangeTime)
		{
			m_fDoChangeTime = 0;
			// Only walk and run are toggled; any other stored state stays unchanged, but Walk is
			// still called.
			switch(m_eWalkState)
			{
			case CMonsterInfo.e_WalkState.walk:			m_pUnit.pMonsterInfo.eWalkState = m_eWalkState = CMonsterInfo.e_WalkState.run;		break;
			case CMonsterInfo.e_WalkState.run:			m_pUnit.pMonsterInfo.eWalkState = m_eWalkState = CMonsterInfo.e_WalkState.walk;		break;
			}
			m_pUnit.Walk(true);
		}
	}
	#endregion
}
