/*
 * Every fTime seconds, picks a random walk state from the random table for the monster and
 * restarts its walk.
 */
using UnityEngine;

public class CMonsterSkillWalkRunChangeRandom : CMonsterSkill
{
	private float								m_fDoChangeTime;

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
			m_pUnit.pMonsterInfo.eWalkState = (CMonsterInfo.e_WalkState)CSingleton<CRandomTable>.Instance.GetRandom(47, 0, 2);
			m_pUnit.Walk(true);
		}
	}
	#endregion
}
